/*
 * Checks the wideband calibration against synthetic probe signals built from a known source
 * impedance and known corrections, which the analyzer must recover. ProbeBlocks makes one time
 * block per tube with an inverse FFT. The first test feeds the blocks straight to
 * WidebandCalibrationAnalyzer. The others drive WidebandCalibration2 through a low-level
 * measurement whose Send raises NewData and which records what is started and written. The
 * calibration pauses before each tube, and each Continue is followed by an infant reading and then
 * an adult reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using MathNet.Numerics.IntegralTransforms;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Impedance;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration;

namespace SpiritHardware.Tests
{
    public class WidebandCalibrationTests
    {
        /// <summary>
        /// The same temperature is used to make the signals and to analyse them, so the tube model
        /// agrees on both sides.
        /// </summary>
        private const double Temperature = 23;

        /// <summary>
        /// One time block per tube of the standard probe, made so that its spectrum follows the probe model
        /// ri = r0 * zi / (z0 + zi) with source pressure r0 = 1 and the source impedance given: zi is the
        /// closed tube's impedance (the analyzer's tube model, at sea level) plus the analyzer's starting
        /// corrections.
        /// </summary>
        private static double[][] ProbeBlocks(Func<double, Complex> sourceImpedance)
        {
            // Uses the analyzer's own parameters, so block length, sample rate and tube lengths
            // match.
            var parameters = WidebandCalibrationParameters.GetSpiritParameters();
            var n = parameters.NumberOfBlocks;
            // Frequency of each bin below Nyquist: bin k is k times the sample frequency divided
            // by n.
            var frequencies = Enumerable.Range(0, n / 2).Select(k => k * (double)parameters.SampleFrequency / n).ToArray();
            // The tube model is a private static method, reached by reflection so the test uses
            // exactly the analyzer's model; if it were renamed this would be null.
            var tubeModel = typeof(WidebandCalibrationAnalyzer).GetMethod("Caltubeimp", BindingFlags.NonPublic | BindingFlags.Static);
            // Per-tube real corrections scaled by the square root of f, and one imaginary
            // correction scaled by f; the first test expects the analyzer to return exactly these.
            var zReCorr = new[] { -2000.0, -2000.0, -1000.0, -500.0 };
            const double zImCorr = -425;
            var blocks = new double[parameters.NumberOfTubes][];
            for (var tube = 0; tube < blocks.Length; tube++)
            {
                var tubeImpedance = ((Tuple<Complex[], double, double>)tubeModel.Invoke(null,
                    new object[] { parameters.WaveGuideRadius, parameters.WaveGuideLengths[tube], frequencies, Temperature, 101325.0 })).Item1;
                var spectrum = new Complex[n];
                // The DC bin is set directly because the loop below starts at bin 1.
                spectrum[0] = 1;
                for (var k = 1; k < n / 2; k++)
                {
                    var f = frequencies[k];
                    // For bin k, the real part gets zReCorr times sqrt(f) added and the imaginary
                    // part gets zImCorr times f added.
                    var zi = tubeImpedance[k] + zReCorr[tube] * Math.Sqrt(f) + new Complex(0, zImCorr * f);
                    // With r0 = 1 the reflectance is zi / (z0 + zi). For example, when zi equals
                    // z0 the bin is 0.5.
                    spectrum[k] = zi / (sourceImpedance(f) + zi);
                    // Mirroring the conjugate into the upper half keeps the time signal real; the
                    // Nyquist bin n/2 stays 0.
                    spectrum[n - k] = Complex.Conjugate(spectrum[k]);
                }
                Fourier.Inverse(spectrum);
                // Only the real parts are kept; because of the conjugate symmetry, the imaginary
                // parts are zero up to rounding.
                blocks[tube] = spectrum.Select(c => c.Real / Math.Sqrt(n)).ToArray();
            }
            return blocks;
        }

        private static Complex At(short[] table, float scale, int bin)
        {
            // Tables interleave real and imaginary parts as shorts, so bin b sits at indices 2b
            // and 2b+1, each multiplied by the table's scale.
            return new Complex(table[2 * bin] * scale, table[2 * bin + 1] * scale);
        }

        [Fact]
        public void TheAnalyzerFindsTheProbeThatMadeTheSignal()
        {
            // A fixed real part and an imaginary part that grows linearly with frequency.
            var blocks = ProbeBlocks(f => new Complex(3e7, 2000 * f));

            var result = (WidebandCalibrationResult)new WidebandCalibrationAnalyzer(WidebandCalibrationParameters.GetSpiritParameters())
                .DoCalibration(blocks, Temperature, 0, true);

            // A maximum error near zero shows that the fitted model reproduces the synthetic
            // spectra.
            Assert.True(result.MaxError < 1e-6, "MaxError " + result.MaxError);
            Assert.Equal(new[] { -2000.0, -2000.0, -1000.0, -500.0 }, result.Z_Corr_Real);
            Assert.Equal(new[] { -425.0, -425.0, -425.0, -425.0 }, result.Z_Corr_Imag);
            // With r0 = 1 and a flat microphone gain, the incident pressure at the tip is (1 - reflectance) / 2.
            var tolerance = 2 * (result.IncidentScale + result.ReflectanceScale);
            foreach (var bin in new[] { 20, 150, 300, 500 })
            {
                var expected = (1 - At(result.Reflectance, result.ReflectanceScale, bin)) / 2;
                var incident = At(result.Incident, result.IncidentScale, bin);
                Assert.True((incident - expected).Magnitude < tolerance, $"bin {bin}: {incident} != {expected}");
            }
        }

        private class LowLevel : IWidebandCalibrationLowLevel
        {
            /// <summary>
            /// The isAdult flag of each StartSingle call, in call order.
            /// </summary>
            public readonly List<bool> Started = new List<bool>();
            /// <summary>
            /// One entry per reflectance write: the size flag, the incident table sent just before
            /// it, and the reflectance table.
            /// </summary>
            public readonly List<Tuple<bool, short[], short[]>> Written = new List<Tuple<bool, short[], short[]>>();
            private short[] incident;

            public int MeasurementId => 1;
            public Type GetInterfaceType => typeof(IWidebandCalibrationLowLevel);
            public bool Running { get; private set; }
            public void Start() => Running = true;
            public void Stop() => Running = false;
            public void StartSingle(bool isAdult) => Started.Add(isAdult);
            public void SendIncidentDataToDsp(bool largeDiameter, short[] data, float scale) => incident = data;
            /// <summary>
            /// Pairs each reflectance with the most recent incident table, so the recorded pair is
            /// right only when the incident table is sent first.
            /// </summary>
            public void SendReflectanceDataToDsp(bool largeDiameter, short[] data, float scale) => Written.Add(Tuple.Create(largeDiameter, incident, data));
            /// <summary>
            /// Encodes the block as 32-bit floats in BitConverter byte order and raises NewData,
            /// the way a device reading would arrive.
            /// </summary>
            public void Send(double[] block) => NewData(block.SelectMany(x => BitConverter.GetBytes((float)x)).ToArray());
            /// <summary>
            /// Starts as an empty delegate, so raising the event needs no null check.
            /// </summary>
            public event Action<byte[]> NewData = delegate { };
            public event EndMeasurementDelegate EndMeasurement = delegate { };
        }

        private class Hardware : IGeneralHardware
        {
            public LowLevel LowLevel { get; } = new LowLevel();
            public long Serial => 1;
            public bool Connected => true;
            public string ProductName => "probe";
            public IMeasurement RunningMeasurement => null;
            public bool Connect(long serialnumber) => true;
            public void Disconnect() { }
            /// <summary>
            /// Every created measurement is the same LowLevel, so the test both drives it and
            /// inspects what the calibration did.
            /// </summary>
            public T CreateMeasurement<T>() => (T)(object)LowLevel;
            public T GetInterface<T>() => default(T);
            /// <summary>
            /// Only the wideband impedance feature is reported as supported.
            /// </summary>
            public bool GetFeatureSupported(string name) => name == "WidebandImpedance";
            public event ConnectionLostDelegate ConnectionLost;
        }

        [Fact]
        public void TheCalibrationPromptsForEachTubeMeasuresBothSizesAndWritesBothTables()
        {
            var hardware = new Hardware();
            var calibration = (WidebandCalibration2)WidebandCalibration2.Create(hardware);
            var paused = 0;
            var endCode = -1;
            calibration.CalibrationPaused += () => paused++;
            calibration.EndMeasurement += code => endCode = code;
            // The same source impedance as in the analyzer test, so the readings fit the probe.
            var blocks = ProbeBlocks(f => new Complex(3e7, 2000 * f));

            calibration.Start();
            for (var tube = 0; tube < 4; tube++)
            {
                // Before each Continue the pause count equals the tube number plus one, so the
                // first pause comes straight after Start.
                Assert.Equal(tube + 1, paused);
                calibration.Continue();
                // Two sends per tube, the infant reading first and then the adult, matching the
                // alternating Started flags.
                hardware.LowLevel.Send(blocks[tube]);
                hardware.LowLevel.Send(blocks[tube]);
            }

            Assert.Equal(new[] { false, true, false, true, false, true, false, true }, hardware.LowLevel.Started);
            Assert.Equal((int)ErrorCode.MEASUREMENT_OK, endCode);
            Assert.True(calibration.IsSuccess);
            Assert.False(calibration.Running);
            // The infant tables are written first and the adult tables second.
            Assert.Equal(new[] { false, true }, hardware.LowLevel.Written.Select(w => w.Item1));
            Assert.Equal(calibration.InfantResult.Incident, hardware.LowLevel.Written[0].Item2);
            Assert.Equal(calibration.AdultResult.Reflectance, hardware.LowLevel.Written[1].Item3);
        }

        [Fact]
        public void ReadingsThatFitNoProbeAreRejectedAndNothingIsWritten()
        {
            var hardware = new Hardware();
            var calibration = (WidebandCalibration2)WidebandCalibration2.Create(hardware);
            var endCode = -1;
            calibration.EndMeasurement += code => endCode = code;
            var blocks = ProbeBlocks(f => new Complex(3e7, 2000 * f));

            calibration.Start();
            for (var tube = 0; tube < 4; tube++)
            {
                calibration.Continue();
                hardware.LowLevel.Send(blocks[tube]);
                // The adult readings come from the tubes in reverse order.
                hardware.LowLevel.Send(blocks[3 - tube]);
            }

            // Adult readings taken from the wrong tubes fit no probe, so the run ends with
            // INVALID_CALIBRATION and neither size gets a table.
            Assert.Equal((int)ErrorCode.INVALID_CALIBRATION, endCode);
            Assert.False(calibration.IsSuccess);
            Assert.Empty(hardware.LowLevel.Written);
        }
    }
}
