/*
 * Holds one calibration outcome. It carries fixed-point incident and reflectance tables with their
 * scale factors for the DSP, the maximum error used for acceptance, and per-point error curves. It
 * also holds the corrected impedance, both as complex values and split into real and imaginary
 * parts. The intermediate complex matrices are kept private and used only by the ToString methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    public class WidebandCalibrationResult : Common.GeneralHardware.Impedance.Calibration.IWBCalibrationResult
    {
        public short[] Incident { get;  }
        public float IncidentScale { get; }
        public short[] Reflectance { get; }
        public float ReflectanceScale { get; }
        public IEnumerable<double> Z_Corr_Real { get; }
        public IEnumerable<double> Z_Corr_Imag { get; }
        public IEnumerable<IEnumerable<Common.GeneralHardware.Impedance.Calibration.Point2D>> Errors { get; }
        public float MaxError { get; }

        private IEnumerable<Complex> Z_corr { get; }
        private IEnumerable<IEnumerable<Complex>> Zx { get; }
        private IEnumerable<IEnumerable<Complex>> Zi { get; }
        private IEnumerable<IEnumerable<Complex>> Ri { get; }
        private IEnumerable<IEnumerable<Complex>> Error { get; }


        public WidebandCalibrationResult(short[] incident, float incidentScale, short[] reflectance, float reflectanceScale, float maxError,
            IEnumerable<Complex> zCorr, IEnumerable<IEnumerable<Common.GeneralHardware.Impedance.Calibration.Point2D>> errors, IEnumerable<IEnumerable<Complex>> zx, IEnumerable<IEnumerable<Complex>> zi, IEnumerable<IEnumerable<Complex>> ri, IEnumerable<IEnumerable<Complex>> error)
        {
            Incident = incident;
            IncidentScale = incidentScale;
            Reflectance = reflectance;
            ReflectanceScale = reflectanceScale;
            Errors = errors;
            MaxError = maxError;
            Zx = zx;
            Zi = zi;
            Ri = ri;
            Error = error;
            Z_corr = zCorr;
            // Z_corr is turned into a list once, so the two projections read that list rather than
            // enumerating the source again; the Select views themselves stay lazy.
            var za = Z_corr.ToList();
            Z_Corr_Real = za.Select(x => x.Real);
            Z_Corr_Imag = za.Select(x => x.Imaginary);
        }

        /// <summary>
        /// Each matrix or vector becomes its own "name = [...];" line in MATLAB syntax.
        /// </summary>
        public override string ToString()
	    {
	        return Zx.ToString("Zx") + System.Environment.NewLine
	               + Zi.ToString("Zi") + System.Environment.NewLine
	               + Ri.ToString("Ri") + System.Environment.NewLine
	               + Error.ToString("error") + System.Environment.NewLine
	               + Z_corr.ToString("Z_corr") + System.Environment.NewLine;
	    }

	    /// <summary>
	    /// Same output as the parameterless ToString, with the prefix and a dot before each name;
	    /// for example, the prefix "adult" yields "adult.Zx = [...];".
	    /// </summary>
	    public string ToString(string prefix)
	    {
	        return Zx.ToString(prefix + ".Zx") + System.Environment.NewLine
	               + Zi.ToString(prefix + ".Zi") + System.Environment.NewLine
	               + Ri.ToString(prefix + ".Ri") + System.Environment.NewLine
	               + Error.ToString(prefix + ".error") + System.Environment.NewLine
	               + Z_corr.ToString(prefix + ".Z_corr") + System.Environment.NewLine;


	    }
    }
}
