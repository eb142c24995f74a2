using System;
using System.Globalization;

using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain
{
    /// <summary>
    /// Display formatting for tympanometry results, plus unit choice by probe tone and per-device
    /// pressure offsets.
    /// </summary>
    public static class Util
    {
        /// <summary>	Returns a string that represents the current ear canal volume. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the current ear canal volume. </returns>
        public static string FormatEarCanalVolume(this double value)
        {
            return value.ToString("0.0");
        }

        /// <summary>	Returns a string that represents the current pressure. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the current pressure. </returns>
        public static string FormatPressure(this Pressure value)
        {
            return value?.Value.ToString("0");
        }

        /// <summary>	Returns a string that represents the current Tympanometry Peak Pressure. </summary>
        ///
        /// <param name="diagnosticLine">	The diagnostic line. </param>
        /// <param name="probeTone"> 		The ProbeTone </param>
        ///
        /// <returns>	A string that represents the current Tympanometry Peak Pressure. </returns>
        public static string FormatTympanometryPeakPressure(
            this DiagnosticLine diagnosticLine,
            ProbeTone probeTone)
        {
            // At 226 Hz, an admittance result with no peak pressure is shown as NP (no peak)
            // instead of being left blank.
            if (ProbeTone.Hz226 == probeTone && diagnosticLine != null && diagnosticLine.AdmittanceStatus == AdmittanceStatus.Y && diagnosticLine.PeakPressure == null)
            {
                return "NP";
            }

            if (diagnosticLine?.PeakPressure != null)
            {
                // Rounds the peak pressure and writes it back into the line, so the caller's
                // object is changed and keeps the rounded value. For example, -12.6 is stored as
                // -13.
                diagnosticLine.PeakPressure = new Pressure((int)Math.Round((double)diagnosticLine.PeakPressure.Value));
            }

            // Returns null when the line or its peak pressure is null.
            return diagnosticLine?.PeakPressure.FormatPressure();
        }

        /// <summary>	Returns a string that represents the gradient value. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the gradient value. </returns>
        public static string FormatGradient(this int? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return value.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>	Returns a string that represents the current reflex threshold intensity. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the current reflex threshold intensity. </returns>
        public static string FormatReflexThresholdIntensity(this Trace value)
        {
            return FormatReflexThresholdIntensity(value, null);
        }

        /// <summary>	Returns a string that represents the current reflex threshold intensity. </summary>
        ///
        /// <param name="value">   	The value. </param>
        /// <param name="traceType">	Identifies a TraceType. </param>
        ///
        /// <returns>	A string that represents the current reflex threshold intensity. </returns>
        public static string FormatReflexThresholdIntensity(this Trace value, TraceType traceType)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (traceType == null || !traceType.IsThresholdSeek())
            {
                // Plain whole-number intensity; with no trace type, the output is the same as a
                // trace type that is not a threshold seek.
                return value.Intensity.Value.ToString("0");
            }

            // Threshold-seek results get a trailing '#', e.g. 85 becomes "85#".
            return string.Format("{0:0}#", value.Intensity.Value);
        }

        /// <summary>	Returns a string that represents the current Tympanometry Peak Compliance. </summary>
        ///
        /// <param name="diagnosticLine">	The diagnostic line model entity. </param>
        /// <param name="probeTone"> 		The ProbeTone </param>
        ///
        /// <returns>	A string that represents the current Tympanometry Peak Compliance. </returns>
        public static string FormatTympanometryPeakCompliance(
            this DiagnosticLine diagnosticLine,
            ProbeTone probeTone)
        {
            // Uses the same NP rule as the peak pressure: it checks PeakPressure, not
            // PeakCompliance.
            if (ProbeTone.Hz226 == probeTone && diagnosticLine != null && diagnosticLine.AdmittanceStatus == AdmittanceStatus.Y && diagnosticLine.PeakPressure == null)
            {
                return "NP";
            }

            return diagnosticLine?.PeakCompliance?.ToString("0.0");
        }

        /// <summary>	Returns a string that represents the current reflex threshold amplitude. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the current reflex threshold amplitude. </returns>
        public static string FormatReflexThresholdAmplitude(this double? value)
        {
            // A missing value gives null (blank), while NaN gives "NR" (no response); the two are
            // kept apart on purpose.
            if (!value.HasValue)
            {
                return null;
            }

            if (!double.IsNaN(value.Value))
            {
                return value.Value.ToString("0.00");
            }

            return "NR";
        }
        
        /// <summary>	Formats the 50%Decay Time. </summary>
        ///
        /// <param name="value">	The value. </param>
        ///
        /// <returns>	A string that represents the current 50% Decay Time. </returns>
        public static string FormatFiftyPercentDecayTime(this Millisecond value)
        {
            if (value == null)
            {
                return "NA";
            }

            // int.MinValue marks a decay with no 50% point, which is shown as "NO"; a null value
            // is shown as "NA".
            if (value.Value != int.MinValue)
            {
                // Prints the Seconds property, not the millisecond value, with no decimal places.
                return value.Seconds.ToString("0");
            }

            return "NO";
        }

        /// <summary>
        /// Returns a string that represents the amplitude label of an amplitude parameter, either Compliance, Admittance, or Decay, depending on the test conditions in use.
        /// </summary>
        ///
        /// <param name="type">   	The type of the trace results. </param>
        /// <param name="probeTone">	The probe tone. </param>
        ///
        /// <returns>
        /// A string that represents the amplitude label of an amplitude parameter, either Compliance, Admittance, or Decay, depending on the test conditions in use.
        /// </returns>
        public static string GetAmplitudeLabel(Type type, ProbeTone probeTone)
        {
            // Decay results always take the Decay label, whatever the probe tone.
            if (typeof(DecayTympanometry).Equals(type))
            {
                return Resources.Decay;
            }

            return GetUnit(probeTone).ToString();
        }

        /// <summary>	Gets the unit. </summary>
        ///
        /// <param name="probeTone">	The probe tone. </param>
        ///
        /// <returns>	The unit. </returns>
        public static Unit GetUnit(ProbeTone probeTone)
        {
            // Only 226 Hz uses mL; every other probe tone uses mmho.
            return ProbeTone.Hz226 == probeTone ? Unit.Ml : Unit.Mmho;
        }

        /// <summary>	Gets the tympanometry pressure offset. </summary>
        ///
        /// <param name="deviceType">			Type of the device. </param>
        /// <param name="pressureRate">			The pressure rate. </param>
        /// <param name="sweepDirection">   	Direction of the sweep. </param>
        ///
        /// <returns>	The tympanometry pressure offset. </returns>
        public static double GetTympPressureOffset(TympanometerTypes deviceType, PressureRate pressureRate, SweepDirection sweepDirection)
        {
            double returnValue = 0;
            // Only TympStar devices get an offset; every other device returns 0.
            if (!deviceType.Equals(TympanometerTypes.TympStar))
            {
                return returnValue;
            }
            // A rate not listed here keeps an offset of 0.
            if (pressureRate.Equals(PressureRate._12Point5DaPaSec))
            {
                returnValue = 1;
            }
            else if (pressureRate.Equals(PressureRate._50DaPaSec) || pressureRate.Equals(PressureRate._200DaPaSec))
            {
                returnValue = 5;
            }
            else if (pressureRate.Equals(PressureRate._600DaPaSec))
            {
                returnValue = 25;
            }
            // The sign flips for a negative-to-positive sweep, e.g. 600 daPa/s gives +25 going the
            // other way and -25 going negative to positive.
            if (sweepDirection.Equals(SweepDirection.NegativeToPositive))
            {
                returnValue = -returnValue;
            }

            return returnValue;
        }
    }
}
