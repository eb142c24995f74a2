/*
 * Calibrates a wideband acoustic probe against a set of calibration tubes modelled with a closed
 * end. Each tube's averaged recording becomes a spectrum and is compared with a lossy-tube
 * impedance model. The probe's source pressure and source impedance are then solved per frequency
 * bin by least squares across all tubes. Before that solve, a grid search finds a per-tube
 * impedance correction, imaginary coefficient first and real second, each minimising the mean
 * relative model error near that tube's spectral minimum. DoCalibration runs the whole flow and
 * fills the spectrum fields that the solve and error routines read, so those routines only work
 * after it has set them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Spirit.SpiritHardware.Properties;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    /// <summary>
    /// Keeps per-call state in fields: riMatrix rows, the flattened spectra and both correction
    /// arrays are replaced on every DoCalibration call.
    /// </summary>
    internal class WidebandCalibrationAnalyzer
    {
        private readonly WidebandCalibrationParameters calibrationParameters;
        private readonly int numberOfTubes;

        private readonly double[] lengths;
        private readonly double freqRegLowerbound;
        private readonly double freqRegUpperbound;

        /// <summary>
        /// Per-tube acceptance threshold for the grid search: a candidate correction is kept only
        /// if its mean relative error is below this (0.3).
        /// </summary>
        private readonly double[] initialErrorComp;
        /// <summary>
        /// One spectrum per tube, indexed [tube][bin]; its rows are reassigned by each
        /// DoCalibration call.
        /// </summary>
        private readonly Complex[][] riMatrix;

        /// <summary>
        /// riFlat, riFlatSquared and sumAbsRiSquared are derived from riMatrix in DoCalibration and
        /// then read by GetZxR0Z0 on every error evaluation.
        /// </summary>
        private Complex[] riFlat;
        private double[] riFlatSquared;
        private double[] sumAbsRiSquared;

        const double ZImStep = 5;
        const double ZReStep = 50;
        const double ErrorInit = 0.3;

        /// <summary>
        /// Coarse first-pass grid: floor(1200 / 5) + 1 = 241 values from -1000 to 200.
        /// </summary>
        private readonly double[] startZImCorrVec = GetArray(-1000, ZImStep, 200);
        /// <summary>
        /// Coarse first-pass grid: floor(3500 / 50) + 1 = 71 values from -3000 to 500.
        /// </summary>
        private readonly double[] startZReCorrVec = GetArray(-3000, ZReStep, 500);
        /// <summary>
        /// Default corrections, one entry per tube index; DoCalibration resets them before
        /// searching, so each call starts from these values.
        /// </summary>
        private double[] zImCorr = { -425, -425, -425, -425 };
        private double[] zReCorr = { -2000, -2000, -1000, -500 };

        /// <summary>
        /// Principal root of -i, about 0.7071 - 0.7071i, used as the Bessel argument factor.
        /// </summary>
        private static readonly Complex SqrtMinusI = new Complex(0, -1).SquareRoot();

        public WidebandCalibrationAnalyzer(WidebandCalibrationParameters calibrationParameters)
        {
            this.calibrationParameters = calibrationParameters;
            numberOfTubes = calibrationParameters.NumberOfTubes;
            var numberOfBlocks = this.calibrationParameters.NumberOfBlocks;
            // Gives numberOfBlocks / 2 bins, which must equal half the length of each mean block
            // so that spectra and model impedances line up bin for bin.
            Frequencies = GetFrequencies(this.calibrationParameters.SampleFrequency, numberOfBlocks);

            lengths = this.calibrationParameters.WaveGuideLengths;

            // Example with tubes 0.03 m to 0.1 m long: lower bound 343/0.4 - 1000 = -142.5 Hz and
            // upper bound 343/0.12 + 1000 ≈ 3858 Hz. A negative lower bound matches no bin, so the
            // search starts at bin 0.
            freqRegLowerbound = 343.0d / (4 * lengths.Max()) - 1000;
            freqRegUpperbound = 343.0d / (4 * lengths.Min()) + 1000;

            initialErrorComp = Enumerable.Repeat(ErrorInit, numberOfTubes).ToArray();
            riMatrix = new Complex[numberOfTubes][];
        }

        private double[] Frequencies { get; }

        public IWBCalibrationResult DoCalibration(double[][] meanBlocks, double temperature, double altitude, bool isAdult)
        {
            // Set default for zImCorr and zReCorr
            zImCorr = new[] { -425.0d, -425.0d, -425.0d, -425.0d };
            zReCorr = new[] { -2000.0d, -2000.0d, -1000.0d, -500.0d };

            var pressure = GetPressure(altitude);
            var zi = new Complex[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                // Measured spectrum and modelled tube impedance are built per tube over the same
                // Frequencies grid.
                riMatrix[i] = GetFft(meanBlocks[i]);
                zi[i] = Caltubeimp(calibrationParameters.WaveGuideRadius, lengths[i], Frequencies, temperature, pressure).Item1;
            }

            riFlat = riMatrix.Flatten().ToArray();
            riFlatSquared = riFlat.Select(r => r.MagnitudeSquared()).ToArray();
            sumAbsRiSquared = riFlatSquared.Sum(numberOfTubes);

            var freqList = Frequencies.ToList();
            // Bin indices from the last one at or below the lower bound (or the first bin if none
            // is) to the first one at or
            // above the upper bound. The bounds are the quarter-wave resonance of the longest and
            // shortest tube, widened by 1000 Hz. If no bin reaches the upper bound, FindIndex
            // gives -1 and the range is built from the absolute difference.
            var errorMin = GetIntArray(Math.Max(0, freqList.FindLastIndex(x => x <= freqRegLowerbound)), freqList.FindIndex(x => x >= freqRegUpperbound));

            var errorMinLocal = new int[numberOfTubes];
            var errorMinLocalRange = new int[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                var minResult = double.MaxValue;
                var minCurrent = -1;

                // Finds the bin of smallest spectrum magnitude for this tube inside the global
                // range; a tie keeps the earlier bin. The result stays -1 only if the range yields
                // no comparable value.
                foreach (var index in errorMin)
                {
                    var min = Math.Min(minResult, riMatrix[i][index].Magnitude);
                    if (min < minResult)
                    {
                        minResult = min;
                        minCurrent = index;
                    }
                }

                errorMinLocal[i] = minCurrent;
                // Error window of 41 bin indices centred on the minimum. Indices outside the
                // spectrum never match in GetMeanError and are simply ignored.
                errorMinLocalRange[i] = GetIntArray(errorMinLocal[i] - 20, errorMinLocal[i] + 20);
            }

            // Working copy, because the search methods lower entries as better candidates appear
            // and reset them from initialErrorComp after each pass.
            var errorComp = initialErrorComp.ToArray();

            // The imaginary search runs first and writes zImCorr in place. The real search then
            // evaluates its candidates with those imaginary corrections already applied.
            zImCorr = AdjustImaginaryImpedence(ZImStep, zi, errorMinLocalRange, errorComp);
            zReCorr = AdjustRealImpedence(ZReStep, zi, errorMinLocalRange, errorComp);

            var adjustedZi = GetZi(zi, zReCorr, zImCorr);

            // Contains the final Z0 estimate which is used to estimate the impedance
            var zx = GetZxR0Z0(adjustedZi);
            // Item2 holds the per-bin source pressure and Item3 the per-bin source impedance, as
            // produced by GetZxR0Z0.
            var zxMatrix = zx.Item1;
            var r0Value = zx.Item2;
            var z0Value = zx.Item3;

            var errors = GetError(adjustedZi, zxMatrix);
            // Keeps only bins strictly between 226 Hz and 8000 Hz, as (frequency, error magnitude)
            // points per tube.
            var cleanErrors = errors.Select(errArr => errArr.Zip(Frequencies, (e, f) => new Tuple<Complex, double>(e, f))
                                                      .Where(x => x.Item2 > 226 && x.Item2 < 8000)
                                                      .Select(x => new Point2D(x.Item2, x.Item1.Magnitude)));
            // Largest relative error magnitude over all tubes within the same 226–8000 Hz band.
            var abErr = errors.SelectMany(err => err.Zip(Frequencies, (e, f) => new Tuple<Complex, double>(e, f))
                                                      .Where(x => x.Item2 > 226 && x.Item2 < 8000)).Max(x => x.Item1.Magnitude);
            
            var speedOfSound = GetSpeedOfSound(temperature);
            var rho = GetRho(temperature, pressure);
            var diameterMeter = isAdult ? 7.5e-3 : 4.7e-3;

            // Characteristic impedance of the probe tip. Example at 20 °C, sea level: rho ≈ 1.204,
            // c ≈ 343.3, adult area π·(3.75e-3)² ≈ 4.418e-5 m², giving about 9.35e6.
            var z0Char = rho * speedOfSound / (Math.Pow(diameterMeter / 2, 2) * Math.PI);
            // Pressure the fitted source would deliver into a load equal to z0Char, through the
            // divider Zc / (Zc + Zs).
            var p0 = r0Value.Zip(z0Value, (r, z) => r * z0Char / (z0Char + z));
            // Reflection coefficient of the fitted source impedance relative to z0Char; 0 when
            // they are equal.
            var reflection0 = z0Value.Select(z => (z - z0Char) / (z + z0Char)).ToList();
            var micGain = GetMicGain();

            // Zip stops at the shorter sequence, so the output has as many bins as the fewer of
            // fitted bins and mic-gain entries.
            var tipPressure = p0.Zip(micGain, (p0Value, mic) => p0Value * mic).ToList();

            // One scale per spectrum, so its largest real or imaginary component maps to ±32767.
            var tipPressureScale = GetInt16Scale(tipPressure);
            var scaledTipData = GetScaledValues(tipPressure, tipPressureScale);

            var reflectionScale = GetInt16Scale(reflection0);
            var reflection = GetScaledValues(reflection0, reflectionScale);

            var zCorrectionValue = zReCorr.Zip(zImCorr, (real, imag) => new Complex(real, imag));

            return new WidebandCalibrationResult(scaledTipData, (float)tipPressureScale, reflection, (float)reflectionScale, (float)abErr, zCorrectionValue, cleanErrors, zxMatrix, adjustedZi, riMatrix, errors);
        }

        private static double[] GetFrequencies(int frequency, int numOfBlocks) {
            // Bin k has frequency k·fs/N. Example: N = 1024 at 44100 Hz gives bins 0..511 spaced
            // about 43.07 Hz, with no bin at Nyquist.
            return Array.ConvertAll(GetArray(0, numOfBlocks / 2 - 1), x => x * frequency / numOfBlocks);
        }
        
        private static double GetPressure(double altitude) {
            // Standard-atmosphere pressure in pascals from altitude in metres. 0 m gives 101325
            // Pa; 1000 m gives about 89.9 kPa.
            return 101325 * Math.Pow(1 - altitude / 44307.69396, 5.255302600323726);
        }

        private static Complex[] GetFft(double[] input) {
            var value = input.Select(x => new Complex(x, 0)).ToArray();
            Fourier.Forward(value);

            var length = input.Length;
            var sqrtLength = Math.Sqrt(length);
            // MathNet's default forward transform scales by 1/√N, so multiplying by √N gives the
            // plain DFT sum. Only the first N/2 bins are kept.
            return value.Take(length / 2).Select(x => (x * sqrtLength)).ToArray();
        }

        /// <summary>
        /// Output interleaves real and imaginary parts, so it is twice as long as the input. NaN
        /// parts become 0, and Math.Round rounds halves to even.
        /// </summary>
        private static short[] GetScaledValues(IEnumerable<Complex> values, double scale) {
            var list = new List<short>();
            foreach (var complex in values) {
                var real = double.IsNaN(complex.Real) ? 0 : complex.Real;
                var imaginary = double.IsNaN(complex.Imaginary) ? 0 : complex.Imaginary;
                list.Add(Convert.ToInt16(Math.Round(real / scale)));
                list.Add(Convert.ToInt16(Math.Round(imaginary / scale)));
            }

            return list.ToArray();
        }

        private static double GetInt16Scale(IEnumerable<Complex> incident) {
            // Example: a largest component of 0.5 gives a scale of 0.5 / 32767 ≈ 1.526e-5, and a
            // value of 0.25 then becomes 16384 after rounding.
            return incident.Select(x => Math.Max(Math.Abs(x.Real), Math.Abs(x.Imaginary))).Max() / (Math.Pow(2, 15) - 1);
        }

        private static Complex[] GetMicGain() {
            // Each non-empty line of the resource holds one number; blank lines from CRLF pairs
            // are dropped by RemoveEmptyEntries.
            var split = Resources.WideBandMicGain.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var microphoneValues = new List<double>(split.Select(ReadItem));

            // Lines alternate real and imaginary parts. With an odd line count, Zip drops the
            // unpaired last value.
            var even = microphoneValues.Where((x, index) => index % 2 == 0).ToArray();
            var odd = microphoneValues.Where((x, index) => index % 2 == 1).ToArray();

            var complex = even.Zip(odd, (r, i) => new Complex(r, i));
            return complex.ToArray();
        }

        private static double ReadItem(string line) {
            // Commas are stripped before parsing, and parsing goes through float, so values keep
            // only single precision.
            line = line.Trim().Replace(",", "");
            return Convert.ToDouble(float.Parse(line, CultureInfo.InvariantCulture));
        }

        private static Complex[] Zcorr(double zReCorr, double zImCorr, double zIm2Corr, double[] freq) {
            // Real term grows with √f and imaginary term with f. Example at f = 1000 Hz with -2000
            // and -425: about -63246 real and -425000 imaginary.
            return freq.Select(f => zReCorr * Math.Sqrt(f) + new Complex(0, 1) * zImCorr * f + new Complex(0, 1) * zIm2Corr * Math.Pow(f, 2)).ToArray();
        }

        /// <summary>
        /// Recomputes the full joint fit; used by GetMeanError during the search.
        /// </summary>
        private Complex[][] GetZx(Complex[][] zi) {
            return GetZxR0Z0(zi).Item1;
        }

        /// <summary>
        /// Per bin, solves the normal equations of ri·Zs − zi·P = −ri·zi across tubes, which is the
        /// model ri = P·zi / (zi + Zs), with the Sum4 and Sum(numberOfTubes) results used as
        /// per-bin sums over tubes. Requires riFlat, riFlatSquared, sumAbsRiSquared and riMatrix to
        /// have been set by DoCalibration.
        /// </summary>
        private Tuple<Complex[][], Complex[], Complex[]> GetZxR0Z0(Complex[][] ziMatrix)
        {
            var ziValue = ziMatrix.Flatten().ToArray();
            var ziRe2Sum = ziValue.Select(z => z.MagnitudeSquared()).ToArray();
            var ziRe2Sum4 = ziRe2Sum.Sum(numberOfTubes);
            var riRi = riFlat.Zip(ziValue, (r, z) => r.Conjugate() * z).Sum4().ToArray();
            var zir = ziValue.Zip(riFlat, (z, r) => z.Conjugate() * r).Sum4().ToArray();
            var zr = ziRe2Sum.Zip(riFlat, (z, r) => z * r).Sum4().ToArray();
            var zRi = riFlatSquared.Zip(ziValue, (r, z) => r * z).Sum4().ToArray();
            var ziri2Sum4 = ziRe2Sum4.Zip(sumAbsRiSquared, (a, b) => a * b);
            var zRiRi = riRi.Zip(zir, (a, b) => a * b);

            // Determinant of the 2×2 system: Σ|zi|²·Σ|ri|² − (Σri*·zi)(Σzi*·ri).
            var zxZ0Lq = ziri2Sum4.Zip(zRiRi, (a, b) => a - b).ToArray();

            var zxRho = sumAbsRiSquared.Zip(zr, (a, b) => a * b);

            var zxR0Lq = zir.Zip(zRi, (a, b) => a * b);

            // This solution, stored under the name z0, is the source pressure P.
            var z0 = WbCalibrationExtensions.ZipThree(zxZ0Lq, zxRho, zxR0Lq, (d, a, b) => 1.0 / d * (a - b)).ToArray();

            var zxRho2 = riRi.Zip(zr, (a, b) => a * b);

            var zxR0Lq2 = ziRe2Sum4.Zip(zRi, (a, b) => a * b);

            // This solution, stored under the name r0, is the source impedance Zs.
            var r0 = WbCalibrationExtensions.ZipThree(zxZ0Lq, zxRho2, zxR0Lq2, (d, a, b) => 1.0 / d * (a - b)).ToArray();

            var zOut = new Complex[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                // Lambda parameters bind as ri, z = Zs (r0 array), r0Item = P (z0 array), giving
                // zx = Zs / (P/ri − 1), the load impedance implied by each measured bin.
                zOut[i] = WbCalibrationExtensions.ZipThree(riMatrix[i], r0, z0, (ri, z, r0Item) => z / (r0Item / ri - 1)).ToArray();
            }

            return Tuple.Create(zOut, z0, r0);
        }

        private Complex[][] GetError(Complex[][] ziMatrix, Complex[][] zxMatrix) {
            var error = new Complex[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                // Relative deviation of the fitted load from the modelled tube impedance; 0 when
                // they agree.
                error[i] = ziMatrix[i].Zip(zxMatrix[i], (zi, zx) => (zi - zx) / zi).ToArray();
            }

            return error;
        }

        /// <summary>
        /// Although only tube nTube is scored, the fit underneath pools every tube, so a correction
        /// on one tube changes the error of the others.
        /// </summary>
        private double GetMeanError(Complex[][] ziMatrix, int[][] errorMin, int nTube) {
            var zxMatrix = GetZx(ziMatrix);
            var error = new Complex[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                error[i] = ziMatrix[i].Zip(zxMatrix[i], (zi, zx) => 1 - zx / zi).ToArray();
            }

            // Mean magnitude of 1 − zx/zi over the tube's window bins that exist in the spectrum.
            return error[nTube].Where((x, i) => errorMin[nTube].Contains(i))
                               .Select(x => x.Magnitude)
                               .Average(x => x);
        }

        private Complex[][] GetZi(Complex[][] ziPlane, double[] zReCorrList, double[] zImCorrList)
        {
            var zi = new Complex[numberOfTubes][];
            for (var i = 0; i < numberOfTubes; i++)
            {
                // Adds the Zcorr term, with no f² part, to each tube's model impedance.
                zi[i] = ziPlane[i].Zip(Zcorr(zReCorrList[i], zImCorrList[i], 0, Frequencies), (x, y) => x + y).ToArray();
            }

            return zi;
        }

        /// <summary>
        /// Two passes of coordinate search. Pass 0 tries the 241 coarse values for each tube in
        /// turn; pass 1 refines around each tube's current value. Tubes are updated one after
        /// another, so later tubes are searched with earlier tubes' new values.
        /// </summary>
        private double[] AdjustImaginaryImpedence(double zImStep, Complex[][] ziPlane, int[][] errorMin, double[] errorComp)
        {
            var zImCorrVector = startZImCorrVec;

            for(var j = 0; j < 2; j++)
            {
                for(var nTube = 0; nTube < numberOfTubes; nTube++)
                {
                    if(j == 1)
                    {
                        // Fine grid from value−25 to value+25 in steps of 0.5: 101 candidates that
                        // include the current value.
                        zImCorrVector = GetArray(zImCorr[nTube] - 5 * zImStep, zImStep / 10, zImCorr[nTube] + 5 * zImStep);
                    }

                    foreach(var zImCorrVar in zImCorrVector)
                    {
                        // Varies only this tube's coefficient and keeps the current values for the
                        // others.
                        var zImCorrLocalList = zImCorr.Select((x, i) => i == nTube ? zImCorrVar : x).ToArray();
                        var zi = GetZi(ziPlane, zReCorr, zImCorrLocalList);

                        var error = GetMeanError(zi, errorMin, nTube);

                        // Strictly lower error is required, so ties keep the earlier candidate. If
                        // nothing falls below 0.3, the default stays.
                        if(error < errorComp[nTube])
                        {
                            zImCorr[nTube] = zImCorrVar;
                            errorComp[nTube] = error;
                        }
                    }
                }

                // Reset errorComp
                Array.Copy(initialErrorComp, errorComp, numberOfTubes);
            }
            return zImCorr;
        }

        /// <summary>
        /// Same search as AdjustImaginaryImpedence on the real coefficient, using the zImCorr
        /// values already chosen.
        /// </summary>
        private double[] AdjustRealImpedence(double zReStep, Complex[][] ziPlane, int[][] errorMin, double[] errorComp) {
            var zReCorrVector = startZReCorrVec;

            for (var j = 0; j < 2; j++)
            {
                for (var nTube = 0; nTube < numberOfTubes; nTube++)
                {
                    if (j == 1)
                    {
                        // Fine grid from value−250 to value+250 in steps of 5: 101 candidates.
                        zReCorrVector = GetArray(zReCorr[nTube] - (5 * zReStep), zReStep / 10, zReCorr[nTube] + (5 * zReStep));
                    }

                    foreach (var zReCorrVar in zReCorrVector)
                    {
                        var zReCorrLocalList = zReCorr.Select((x, i) => i == nTube ? zReCorrVar : x).ToArray();
                        var zi = GetZi(ziPlane, zReCorrLocalList, zImCorr);
                        var error = GetMeanError(zi, errorMin, nTube);

                        if (error < errorComp[nTube])
                        {
                            zReCorr[nTube] = zReCorrVar;
                            errorComp[nTube] = error;
                        }
                    }
                }

                // Reset errorComp
                Array.Copy(initialErrorComp, errorComp, numberOfTubes);
            }

            return zReCorr;
        }

        /// <summary>
        /// Viscous loss function 2·J1(x√−i) / (x√−i·J0(x√−i)) per element of rv.
        /// </summary>
        private static IEnumerable<Complex> GetBesselRv(double[] rv) {
            var bessel1 = rv.Select(x => BesselJSqrtMinusI(1, x)).ToArray();
            var bessel0 = rv.Select(x => BesselJSqrtMinusI(0, x)).ToArray();
            return WbCalibrationExtensions.ZipThree(rv, bessel1, bessel0, (d, c1, c2) => 2 / (d * new Complex(0, -1).SquareRoot()) * c1 / c2);
        }

        /// <summary>
        /// Same expression applied to the thermal argument rt.
        /// </summary>
        private static IEnumerable<Complex> GetBesselRt(double[] rt) {
            var bessel1 = rt.Select(x => BesselJSqrtMinusI(1, x)).ToArray();
            var bessel0 = rt.Select(x => BesselJSqrtMinusI(0, x)).ToArray();
            return WbCalibrationExtensions.ZipThree(rt, bessel1, bessel0, (d, c1, c2) => 2 / (d * new Complex(0, -1).SquareRoot()) * c1 / c2);
        }

        private static Complex BesselJSqrtMinusI(int nu, double x) {
            return Bessel.BesselJ(nu, x * SqrtMinusI);
        }

        private static double GetSpeedOfSound(double temp) {
            // Linear fit around 26.85 °C, where it gives 347.23 m/s; at 20 °C it gives about 343.3
            // m/s.
            return 347.23 * (1 + 0.00166 * (temp - 26.85));
        }

        private static double GetRho(double temp, double pressure) {
            // Density linear in temperature around 26.85 °C, scaled by the ratio of pressure to
            // 101325 Pa.
            return 1.1769 * (1 - 0.00335 * (temp - 26.85)) * pressure / 101325;
        }

        /// <summary>
        /// Input impedance Zc·coth(Γ·l) of a lossy tube of radius a and length l. Only Item1 is
        /// used by DoCalibration.
        /// </summary>
        private static Tuple<Complex[], double, double> Caltubeimp(double a, double l, double[] freq, double temp, double pressure) {
            // Convert freq to angular freq
            var r = freq.Select(x => x * 2 * Math.PI).ToArray();

            var c = GetSpeedOfSound(temp);
            var rho = GetRho(temp, pressure);
            var gamma = 1.4017 * (1 - 0.00002 * (temp - 26.85));
            var eta = 1.846e-5 * (1 + 0.0025 * (temp - 26.85));
            var nu = 0.841 * (1 - 0.0002 * (temp - 26.85));

            // Lossless characteristic impedance ρc / (πa²).
            var r0 = rho * c / (Math.PI * Math.Pow(a, 2));

            // Viscous boundary-layer argument a·√(ρω/η); the thermal argument rt is this scaled by
            // nu.
            var rv = r.Select(x => a * Math.Sqrt(rho * x / eta)).ToArray();
            var rt = rv.Select(x => x * nu).ToArray();

            var complexes = GetBesselRv(rv);
            var besselRt = GetBesselRt(rt);

            // Series impedance per unit length with viscous loss.
            var numerator = r.Zip(complexes, (d, complex) => new Complex(0, d) / c * r0 / (1 - complex)).ToArray();
            // Shunt admittance per unit length with thermal loss weighted by γ − 1.
            var denominator = r.Zip(besselRt, (x, complex) => new Complex(0, x) / (c * r0) * (1 + (gamma - 1) * complex)).ToArray();

            // Characteristic impedance √(Z/Y) and propagation constant √(Z·Y).
            var result = numerator.Zip(denominator, (complex, complex1) => (complex / complex1).SquareRoot()).ToArray();
            var result2 = numerator.Zip(denominator, (complex, complex1) => (complex * complex1).SquareRoot()).ToArray();
            return new Tuple<Complex[], double, double>(result.Zip(result2, (z, g) => z * (Trig.Cosh(g * l) / Trig.Sinh(g * l))).ToArray(), rho, c);
        }

        private static double[] GetArray(double startValue, double endValue) {
            // Step of 1, so the end value is included.
            return GetArray(startValue, 1, endValue);
        }

        private static int[] GetIntArray(int startValue, int endValue) {
            return GetIntArray(startValue, 1, endValue);
        }

        private static double[] GetArray(double startValue, double step, double endValue) {
            // Filled through ConvertInPlaceFromPrevious, starting from startValue and using the
            // step-adding lambda.
            var destination = new double[GetArrayLength(startValue, step, endValue)];
            destination.ConvertInPlaceFromPrevious(startValue, prev => prev + step);
            return destination;
        }

        private static int[] GetIntArray(int startValue, int step, int endValue) {
            var destination = new int[GetArrayLength(startValue, step, endValue)];
            destination.ConvertInPlaceFromPrevious(startValue, prev => prev + step);
            return destination;
        }

        private static int GetArrayLength(double startValue, double step, double endValue) {
            // Inclusive count: floor(|end − start| / step) + 1. Example: -1000 to 200 in steps of
            // 5 gives 241.
            return (int)Math.Floor(Math.Abs((endValue - startValue) / step)) + 1;
        }
    }
}
