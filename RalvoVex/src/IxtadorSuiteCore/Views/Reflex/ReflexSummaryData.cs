using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Properties;
using System;
using System.Text;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
	/// <summary>
	/// The object whose fields populate a row in the GRID
	/// </summary>
	public class ReflexSummaryData : IComparable {

		/// <summary>
		/// Initializes a new instance of the <see cref="ReflexSummaryData"/> class.
		/// </summary>
		public ReflexSummaryData() {
			Stimulus = Enumeration<Stimulus>.DefaultValue;

			Intensity               = string.Empty;
			Amplitude               = string.Empty;
			Pressure                = string.Empty;

			IsThresholdSeek          = false;
			Foreground          = Brushes.Black;
			FiftyPercentDecayTime   = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReflexSummaryData" /> class.
		/// </summary>
		/// <param name="reflex">The reflex.</param>
		public ReflexSummaryData(ReflexThresholdTympanometry reflex) : this() {
			if (reflex == null) {
				return;
			}

			Stimulus = reflex.Activator;
			double intensity = double.NaN;
			double amplitude = double.NaN;

			if (reflex.SelectedTrace != null) {
				intensity = reflex.SelectedTrace.Intensity.Value;
				amplitude = reflex.SelectedAmplitude == null || double.IsNaN(reflex.SelectedAmplitude.Value) ? reflex.SelectedTrace.Amplitude : reflex.SelectedAmplitude.Value;
			}

			// Result priority is the selected trace's own result, then the reflex-level result,
			// then NR inferred from an NR trace type. Anything else counts as a found reflex.
			var reflexTestResults = ReflexTestResults.Yes;

			// Setting the Reflex Threshold results.
			if (reflex.SelectedTrace?.ReflexResult != null) {
				reflexTestResults = reflex.SelectedTrace.ReflexResult;
			}
			else if (reflex.ReflexResult != null) {
				reflexTestResults = reflex.ReflexResult;
			}
			else if (reflex.TraceType != null && reflex.TraceType.EqualsOneOf(TraceType.Nr, TraceType.NrTs)) {
				// If while scanning, the reflex goes asterisk with the fine search, collected no data, just shows up for NR traces
				reflexTestResults = ReflexTestResults.NR;
			}

			// Setting the intensity.
			if (intensity.Equals(double.MinValue) || intensity.Equals(double.NaN)) {
				// double.Equals, unlike ==, treats NaN as equal to NaN, so the test above catches
				// a row with no selected trace as well as the MinValue marker.
				Intensity = string.Empty;
			}
			else {
				var intensityTraceType = reflex.TraceType;
				// Rows from a very old database have no trace type, so one is derived from the
				// result and the threshold-seek setting.
				if (intensityTraceType == null) {
					// If there is no TraceType set (very old database) the sweep again trace type will default to the NR trace type or the asterisk.
					// Asterisk TraceTypes are only used when the intensity percentage is used for the pass or fail condition.
					if (reflexTestResults.Equals(ReflexTestResults.NR)) {
						intensityTraceType = reflex.ThresholdSeek.Equals(OnOff.On) ? TraceType.NrTs : TraceType.Nr;
					}
					else {
						intensityTraceType = reflex.ThresholdSeek.Equals(OnOff.On) ? TraceType.AsteriskTs : TraceType.Asterisk;
					}
				}
				Intensity = global::ValbeLia.IxtadorTympanometry.Domain.Util.FormatReflexThresholdIntensity(reflex.SelectedTrace, intensityTraceType);
				if (!reflexTestResults.Equals(ReflexTestResults.Yes)) {
					// A non-Yes result prefixes the formatted intensity with its moniker, in the
					// form "NR: <intensity>".
					Intensity = $"{reflexTestResults.Moniker}: {Intensity}";
				}
			}

			// Setting the amplitude
			if (!reflexTestResults.ReflexFound()) {
				if (reflexTestResults.Equals(ReflexTestResults.ERROR)) {
					// ERROR is shown to the user with the NT moniker, never its own.
					Amplitude = ReflexTestResults.NT.Moniker;
				}
				else if (double.IsNaN(amplitude) || amplitude.Equals(double.MinValue)) {
					Amplitude = reflexTestResults.Moniker;
				}
				else {
					Amplitude = $"{reflexTestResults.Moniker}: {amplitude}";
				}
			}
			else {
				Amplitude = AmplitudeUtil.GetAmplitudeString(amplitude);
			}


			// Setting the Pressure
			Pressure = reflex.Pressure?.ToString();
			// A null pressure interpolates as empty text, leaving only the moniker and colon, such
			// as "NR: ".
			if (!reflexTestResults.ReflexFound()) {
				Pressure = reflexTestResults.Equals(ReflexTestResults.ERROR) ?
					$"{ReflexTestResults.NT.Moniker}: {Pressure}" :
					$"{reflexTestResults.Moniker}: {Pressure}";
			}

			// object.Equals keeps a null ThresholdSeek from throwing and reads it as off.
			IsThresholdSeek = object.Equals(reflex.ThresholdSeek, OnOff.On);
			Foreground = GetForegroundBrush(reflex);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ReflexSummaryData" /> class.
		/// </summary>
		/// <param name="decay">The decay.</param>
		public ReflexSummaryData(DecayTympanometry decay) {
			// This constructor does not chain to the default one, so with a null decay every
			// property keeps its type default, including null strings and a null brush.
			if (decay == null) {
				return;
			}

			Stimulus = decay.Activator;
			double intensity = double.NaN;
			// Unlike the threshold row, a missing or NaN amplitude stays 0 here, so it is
			// formatted as a zero amplitude rather than left blank.
			double amplitude  = 0;
			ReflexTestResults reflexResult = ReflexTestResults.Yes;

			if (decay.SelectedTrace != null) {
				if (decay.SelectedTrace.ReflexResult != null) {
					reflexResult = decay.SelectedTrace.ReflexResult;
				}
				intensity = decay.SelectedTrace.Intensity.Value;
			}

			// Here the order is reversed: a decay-level result overrides the selected trace's
			// result.
			if (decay.ReflexResult != null) {
				reflexResult = decay.ReflexResult;
			}

			// Sets the amplitude.
			if (decay.SelectedAmplitude != null) {
				if (!double.IsNaN(decay.SelectedAmplitude.Value)) {
					amplitude = decay.SelectedAmplitude.Value;
				}
			}

			FiftyPercentDecayTime = FiftyPercentDecayTimeUtil.GetFiftyPercentDecayTime(decay);

			// Yes and NS fall through to normal formatting. Any other result replaces intensity,
			// amplitude and pressure with a single moniker and skips the formatting below.
			if (!reflexResult.EqualsOneOf(ReflexTestResults.Yes, ReflexTestResults.NS)) {
				if (reflexResult.EqualsOneOf(ReflexTestResults.ERROR, ReflexTestResults.NT, ReflexTestResults.CNTITH, ReflexTestResults.CNTTNF)) {
					Intensity = ReflexTestResults.NT.Moniker;
					Amplitude = ReflexTestResults.NT.Moniker;
					Pressure = ReflexTestResults.NT.Moniker;
				}
				else {
					Intensity = reflexResult.Moniker;
					Amplitude = reflexResult.Moniker;
					Pressure = reflexResult.Moniker;
				}

				Foreground = GetForegroundBrush(decay);
				return;
			}

			// Invariant culture keeps the decimal separator fixed regardless of the machine
			// locale.
			Intensity = intensity.Equals(double.MinValue) || double.IsNaN(intensity) ? string.Empty : intensity.ToString(System.Globalization.CultureInfo.InvariantCulture);
			Amplitude = AmplitudeUtil.GetAmplitudeString(amplitude);
			Pressure  = decay.Pressure.ToString();

			Foreground = GetForegroundBrush(decay);
		}

		#region Properties


		/// <summary>
		/// Gets the intensity.  
		/// </summary>
		public string Intensity { get; set; }


		/// <summary>
		/// Gets the amplitude.  
		/// </summary>
		public string Amplitude { get; set; }


		/// <summary>
		/// Gets the pressure.  
		/// </summary>
		public string Pressure { get; set; }


		/// <summary>
		/// Gets or sets the stimulus.  
		/// </summary>
		public Stimulus Stimulus { get; set; }


		/// <summary>
		/// Gets the display string for the stimulus, using the short phrase for non-acoustic
		/// </summary>
		public string StimulusString {
			get {
				if (Stimulus.Equals(Stimulus.NonAcoustic)) {
					return Resources.NonAcousticShortPhrase;
				}
				return Stimulus.LinguaFranca;
			}
		}

		public string FiftyPercentDecayTime { get; set; }

		#endregion Properties

		/// <summary>
		/// indicates whether the reflex was done during a threshold seek or not
		/// </summary>
		public bool IsThresholdSeek { get; set; }

		/// <summary>
		/// The sort foreground brush used to represent the row
		/// </summary>
		public System.Windows.Media.SolidColorBrush Foreground { get; set; }

		/// <summary>
		/// Gets or sets the type of the tympanometer.
		/// </summary>
		/// <value>
		/// The type of the tympanometer.
		/// </value>
		public TympanometerTypes TympanometerType { get; set; }

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(object other) {
			// Non-row objects and rows with no stimulus compare as equal, so the sort leaves them
			// unordered.
			if (!(other is ReflexSummaryData substate) || Stimulus == null) {
				return 0;
			}

			return Stimulus.CompareTo(substate.Stimulus);
		}

		private SolidColorBrush GetForegroundBrush(ReflexTympanometry reflex) {
			var converter = new EarColorContralateralConverter();
			// Falls back to black when the converter yields nothing or a brush that is not solid.
			return converter.Convert(reflex.Ear, null, reflex.ContralateralEarSide, null) as SolidColorBrush ?? Brushes.Black;
		}
	}
}
