/*
 * Builds the ipsilateral and contralateral rows of a reflex summary table for one ear and probe
 * tone from a session's tests. The rows are either threshold reflexes taken from reflex growth
 * tests or decay tests, depending on the generic type argument. The constructor wires the
 * configuration and the notifying properties, then calls UpdateData once. UpdateData clears both
 * row lists, picks the matching reflexes, routes them by stimulus ear status, sorts them and pads
 * each list with empty stimulus rows. It then raises change events and recomputes the amplitude
 * label and legend. The Ear, probeTone and isTympstarPro fields are shared between UpdateData, the
 * test-matching predicates and UpdateAmplitudeLabel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
	public class ReflexTympanometrySummaryViewModel<TReflexTympanometry> : ViewModel
		where TReflexTympanometry : ReflexTympanometry
	{
		public static readonly string AmplitudeLabelPropertyName = GetPropertyName(x => x.AmplitudeLabel);
		public static readonly string IsCheckedPropertyName = GetPropertyName(x => x.IsChecked);
		public static readonly string IsReportPropertyName = GetPropertyName(x => x.IsReport);
		public static readonly string ShowAllRowsPropertyName = GetPropertyName(x => x.ShowAllRows);
		public static readonly string IpsilateralDataPropertyName = GetPropertyName(x => x.IpsilateralData);
		public static readonly string ContralateralDataPropertyName = GetPropertyName(x => x.ContralateralData);
		public static readonly string ShowLegendPropertyName = GetPropertyName(x => x.ShowLegend);
		public static readonly string DisplayRowZeroHeadingPropertyName = GetPropertyName(x => x.DisplayRowZeroHeading);
		public static readonly string DisplayThresholdSeekRowPropertyName = GetPropertyName(x => x.DisplayThresholdSeekRow);
		public static readonly string RowZeroHeadingTextPropertyName = GetPropertyName(x => x.RowZeroHeadingText);

		/// <summary>
		/// Wraps the table configuration; a change to its Layout raises a change notification for
		/// Ear, while other property changes reach PrincipalOnPropertyChanged.
		/// </summary>
		private readonly PrincipalHolder<ReflexTableConfiguration> configurationHolder;
		private readonly Property<List<ReflexSummaryData>> ipsilateralDataProperty;
		private readonly Property<List<ReflexSummaryData>> contralateralDataProperty;
		private readonly Property<string> amplitudeLabelProperty;
		private readonly Property<bool> isChecked;
		private readonly Property<bool> isReportProperty;
		private readonly Property<bool> showAllRowsProperty;
		private readonly Property<bool> showLegendProperty;
		private readonly Property<bool> displayRowZeroHeadingProperty;
		private readonly Property<bool> displayThresholdSeekRowProperty;
		private readonly Property<string> rowZeroHeadingTextProperty;
		/// <summary>
		/// Set once in the constructor; any type argument other than exactly DecayTympanometry or
		/// ReflexTympanometry keeps the enum default, Threshold.
		/// </summary>
		private readonly ReflexType reflexType;
		private ProbeTone probeTone;
		/// <summary>
		/// Reset to true at the start of every UpdateData and overwritten by each processed test,
		/// so it ends up describing the last matching test, or stays true when none match.
		/// </summary>
		private bool isTympstarPro;
		private bool isAllegro;
		private readonly PropertyFactory<ReflexTympanometrySummaryViewModel<TReflexTympanometry>> propertyFactory;

		public ReflexTympanometrySummaryViewModel(ReflexTableConfiguration configuration, IDataProvider dataProvider)
		{
			configurationHolder = new PrincipalHolder<ReflexTableConfiguration>(configuration);
			// Only the notification is raised here; the Ear property itself is assigned in the
			// constructor and in UpdateData.
			configurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
			configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;
			Ear = configurationHolder.Principal.Layout;

			// Exact type comparison, so subclasses of these two types are not matched.
			if (typeof (TReflexTympanometry) == typeof (DecayTympanometry))
				reflexType = ReflexType.Decay;

			if (typeof (TReflexTympanometry) == typeof (ReflexTympanometry))
				reflexType = ReflexType.Threshold;

			propertyFactory = new PropertyFactory<ReflexTympanometrySummaryViewModel<TReflexTympanometry>>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(IsCheckedPropertyName, out isChecked, true);
			propertyFactory.CreateProperty(IsReportPropertyName, out isReportProperty, false);
			// Initial value only; PrincipalOnPropertyChanged recomputes it on every later
			// configuration change.
			propertyFactory.CreateProperty(ShowAllRowsPropertyName, out showAllRowsProperty, Equals(configurationHolder.Principal.ReflexTableRows, ReflexTableRows.ShowAll));

			propertyFactory.CreateProperty(IpsilateralDataPropertyName, out ipsilateralDataProperty, new List<ReflexSummaryData>());
			propertyFactory.CreateProperty(ContralateralDataPropertyName, out contralateralDataProperty, new List<ReflexSummaryData>());

			propertyFactory.CreateProperty(AmplitudeLabelPropertyName, out amplitudeLabelProperty);
			propertyFactory.CreateProperty(ShowLegendPropertyName, out showLegendProperty, false);

			propertyFactory.CreateProperty(DisplayRowZeroHeadingPropertyName, out displayRowZeroHeadingProperty, true);
			propertyFactory.CreateProperty(DisplayThresholdSeekRowPropertyName, out displayThresholdSeekRowProperty, true);
			propertyFactory.CreateProperty(RowZeroHeadingTextPropertyName, out rowZeroHeadingTextProperty);

			isAllegro = false;

			// Must run after every property has been created, because UpdateData reads and fills
			// their values.
			UpdateData(dataProvider.Session, configurationHolder.Principal.ProbeTone);

			// The view model starts disabled; nothing in this class enables it again.
			IsEnabled = false;
		}

		/// <summary>
		/// Any configuration change recomputes ShowAllRows. A probe tone change refreshes only the
		/// amplitude label and does not rebuild the rows; that needs another UpdateData call.
		/// </summary>
		private void PrincipalOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			showAllRowsProperty.Value = Equals(configurationHolder.Principal.ReflexTableRows, ReflexTableRows.ShowAll);
			if (e.PropertyName == ReflexTableConfiguration.ReflexProbeTonePropertyName)
			{
				probeTone = configurationHolder.Principal.ProbeTone;
				UpdateAmplitudeLabel();
			}
		}

		public Ear Ear { get; set; }

		public bool IsChecked
		{
			get{ return isChecked.Value; }
			set{ isChecked.Value = value; }
		}

		public bool IsReport 
		{
			get{ return isReportProperty.Value; }
			set{ isReportProperty.Value = value; }
		}

		public string ReflexTypeName
		{
			get
			{
				return reflexType == ReflexType.Decay ? Resources.DecayPhrase : Resources.ThresholdPhrase;
			}
		}

		public List<ReflexSummaryData> IpsilateralData
		{
			get { return ipsilateralDataProperty.Value; }
		}

		public List<ReflexSummaryData> ContralateralData
		{
			get { return contralateralDataProperty.Value; }
		}

		public string AmplitudeLabel
		{
			get { return amplitudeLabelProperty.Value; }
		}

		public bool ShowAllRows
		{
			get { return showAllRowsProperty.Value; }
		}
		public bool ShowLegend
		{
			get { return showLegendProperty.Value; }
			private set{ showLegendProperty.Value = value; }
		}

		public bool DisplayTimingRow { get; set; }

		public bool DisplayIntensityRow { get; set; }

		public bool DisplaymmhoRow { get; set; }

		public bool DisplaydaPaRow { get; set; }

		public bool DisplayRowZeroHeading
		{
			get { return displayRowZeroHeadingProperty.Value; }
			set{ displayRowZeroHeadingProperty.Value = value; }
		}

		public string RowZeroHeadingText
		{
			get{ return rowZeroHeadingTextProperty.Value; }
			set{ rowZeroHeadingTextProperty.Value = value; }
		}

		public System.Windows.FontWeight RowZeroFontWeight{ get; set; }

		public System.Windows.Media.SolidColorBrush RowZeroForegroundColor{ get; set; }

		public bool DisplayThresholdSeekRow
		{
			get{ return displayThresholdSeekRowProperty.Value; }
			set{ displayThresholdSeekRowProperty.Value = value; }
		}

		public int FontSize { get; set; }

		public double IntensityRowMinHeight { get; set; }

		public double DecayTimeRowMinHeight { get; set; }

		public System.Windows.Thickness DecayTimingRowBorderThickness { get; set; }

		public System.Windows.Thickness DecayTimingRowEndCellBorderThickness { get; set; }

		public System.Windows.Thickness DecayIntensityRowBorderThickness { get; set; }

		public System.Windows.Thickness DecayIntensityRowEndCellBorderThickness { get; set; }

		public System.Windows.Thickness DecaymmhoRowBorderThickness { get; set; }

		public System.Windows.Thickness DecaymmhoRowEndCellBorderThickness { get; set; }

		public System.Windows.Thickness DecaydaPaRowBorderThickness { get; set; }

		public System.Windows.Thickness DecaydaPaRowEndCellBorderThickness { get; set; }

		public DisplayViewType DisplayView { get; set; }

		/// <summary>
		/// Dummy property change call.
		/// </summary>
		public void RefreshDisplay()
		{
			RaisePropertyChangedEvent("Dummy");
		}

		private void UpdateAmplitudeLabel()
		{
			// A TympStar Pro always shows mmho; other devices show ml only for the 226 Hz probe
			// tone. For example, a non-Pro test at 226 Hz gives ml, and at any other tone gives
			// mmho.
			if (isTympstarPro)
				amplitudeLabelProperty.Value = Unit.Mmho.ToString();
			else
				amplitudeLabelProperty.Value = Equals(ProbeTone.Hz226, probeTone) ? Unit.Ml.ToString() : Unit.Mmho.ToString();
		}

		/// <summary>
		/// Writing Layout also raises the Ear notification through the holder. Ear is updated
		/// before the data is rebuilt because the test-matching predicates filter on it.
		/// </summary>
		public void UpdateData(Session session, ProbeTone probe, Ear ear)
		{
			if (!ear.Equals(Ear))
			{
				configurationHolder.Principal.Layout = ear;
				Ear = ear;
			}

			UpdateData(session, probe);
		}

		public void UpdateData(Session session, ProbeTone probe)
		{
			var reflexTests = new List<TReflexTympanometry>();
			isTympstarPro = true;

			probeTone = probe;
			// The lists are cleared in place, so the same instances stay bound and the change
			// events below announce the new contents.
			ipsilateralDataProperty.Value.Clear();
			contralateralDataProperty.Value.Clear();

			if (session != null)
			{
				// Without a diagnostic or wideband tympanometry test in the session, the build
				// loop below adds nothing, and only placeholder rows appear.
				bool containsDiag = session.Tests.Any(x => x is DiagnosticTympanometry) ||
				                    session.Tests.Any(x => x is WideBandTympanometry);

				var refType = reflexType;
				if (refType.Equals(ReflexType.Threshold))
				{
					var testsToProcess = session.FindTests<ReflexGrowthTympanometry>(IsMatchingReflexGrowthTest);
					foreach (var test in testsToProcess)
					{
						isTympstarPro = Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) ||
						                Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2);
						isAllegro = Equals(test.OriginatingDevice, TympanometerTypes.Allegro);
						// A marked reflex of the requested type wins. Otherwise reflexes that have
						// traces come first, ordered by the intensity of their first trace,
						// highest first. The cast yields null when the chosen reflex is not a
						// TReflexTympanometry.
						var reflex = test.Reflexes.FirstOrDefault(x => x.Marked && x as TReflexTympanometry != null) as TReflexTympanometry;
						if (reflex == null)
							reflex = test.Reflexes.OrderByDescending(g => g.Traces.Any()).ThenByDescending(y=>y.Traces.Select(t => t.Intensity).FirstOrDefault()).FirstOrDefault() as TReflexTympanometry;
						// For non-Pro devices, a reflex is skipped when one already kept has the
						// same activator and stimulus ear status, or when both activators are
						// null. For a Pro device, every found reflex is added.
						if (reflex != null && (!isTympstarPro && !reflexTests.Any(r => (r.Activator == null && reflex.Activator == null) || (r.Activator != null && r.Activator.Equals(reflex.Activator) && r.StimulusEarStatus.Equals(reflex.StimulusEarStatus)))))
							reflexTests.Add(reflex);
						else if (reflex != null && isTympstarPro)
							reflexTests.Add(reflex);
					}
				} 
				else
				{
					 var testsToProcess = session.FindTests<DecayTympanometry>(IsMatchingDecayTest);
					foreach (var test in testsToProcess)
					{
						isTympstarPro = Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) ||
						                Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2);
						isAllegro = Equals(test.OriginatingDevice, TympanometerTypes.Allegro);
						// Allegro decay tests hide the row-zero heading; the last processed test
						// decides.
						DisplayRowZeroHeading = !isAllegro;
						// The cast can give null; such entries are filtered out in the build loop.
						reflexTests.Add(test as TReflexTympanometry);
					}
				}

				foreach (var testToBuild in reflexTests.Where(g => g != null && containsDiag))
				{
					var summaryData = Equals(reflexType, ReflexType.Threshold) ?
						new ReflexSummaryData(testToBuild as ReflexThresholdTympanometry) :
						new ReflexSummaryData(testToBuild as DecayTympanometry);

					// Uses isTympstarPro as left after the selection loop, that is from the last
					// processed test, for every row.
					summaryData.TympanometerType = isTympstarPro ?
						TympanometerTypes.TympStarPro :
						TympanometerTypes.TympStar;
					// IpsilateralNone rows go to the ipsilateral table and ContralateralNone rows
					// to the contralateral one; a status outside both sets is not shown.
					if (testToBuild.StimulusEarStatus.EqualsOneOf(StimulusEarStatus.Ipsilateral, StimulusEarStatus.IpsilateralNone, StimulusEarStatus.PulsedIpsilateral, StimulusEarStatus.SteadyIpsilateral))
						ipsilateralDataProperty.Value.Add(summaryData);
					if (testToBuild.StimulusEarStatus.EqualsOneOf(StimulusEarStatus.ContralateralNone, StimulusEarStatus.PulsedContralateral, StimulusEarStatus.SteadyContralateral))
						contralateralDataProperty.Value.Add(summaryData);
				}
			}
			// Sorting uses ReflexSummaryData's own ordering, and it happens before padding, so
			// placeholder rows stay after the real ones in rank order.
			SortIpsi();
			SortContra();

			var type = reflexType;
			List<Stimulus> stimulusIterator;
			if (type.Equals(ReflexType.Decay))
			{
				stimulusIterator = new List<Stimulus>(Stimulus.DecayValuesInRankOrder);
				// Decay tables drop one stimulus: 250 Hz with a 226 Hz probe, otherwise 500 Hz.
				stimulusIterator.Remove(Equals(probeTone, ProbeTone.Hz226) ? Stimulus.Tone250Hz : Stimulus.Tone500Hz);
			}
			else
			{
				stimulusIterator = new List<Stimulus>(Stimulus.ThresholdValuesInRankOrder);
			}

			foreach (var stimulus in stimulusIterator)
			{
				var stimulusToAdd = stimulus;
				// Each list is padded to at most five rows with empty rows for stimuli not yet
				// present. For example, with real rows for two stimuli, the first three missing
				// stimuli in rank order are added. A list that already has five or more rows is
				// left unchanged.
				if (IpsilateralData.Count < 5 && !IpsilateralData.Any(x => x.Stimulus.Equals(stimulusToAdd)))
					IpsilateralData.Add(new ReflexSummaryData { Stimulus = stimulusToAdd });

				if (ContralateralData.Count < 5 && !ContralateralData.Any(x => x.Stimulus.Equals(stimulusToAdd)))
					ContralateralData.Add(new ReflexSummaryData { Stimulus = stimulusToAdd });
			}

			RaisePropertyChangedEvent(IpsilateralDataPropertyName);
			RaisePropertyChangedEvent(ContralateralDataPropertyName);

			UpdateAmplitudeLabel();

			// The legend shows only outside report mode and only when some row is a threshold
			// seek; IsReport is read here, so changing it later has no effect until the next
			// update.
			ShowLegend = !IsReport && (IpsilateralData.Any(x => x.IsThresholdSeek) || ContralateralData.Any(x => x.IsThresholdSeek));
		}

		/// <summary>
		/// Turns a lambda such as x =&gt; x.IsChecked into its property name, which feeds the
		/// static name fields and the change notifications.
		/// </summary>
		private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexTympanometrySummaryViewModel<TReflexTympanometry>, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		private void SortIpsi()
		{
			ipsilateralDataProperty.Value.Sort();
		}

		private void SortContra()
		{
			contralateralDataProperty.Value.Sort();
		}

		/// <summary>
		/// The handler is detached before the holder is disposed, so later configuration changes no
		/// longer reach this instance.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			propertyFactory.Dispose();
			configurationHolder.Principal.PropertyChanged -= PrincipalOnPropertyChanged;
			configurationHolder.Dispose();
			IpsilateralData.Clear();
			ContralateralData.Clear();
		}

		private enum ReflexType
		{
			Threshold,
			Decay
		}

		/// <summary>
		/// Reads the Ear and probeTone fields, so UpdateData sets both before calling FindTests.
		/// </summary>
		private bool IsMatchingReflexGrowthTest(ReflexGrowthTympanometry x)
		{
			return Equals(x.Ear, Ear) && Equals(x.ProbeTone, probeTone);
		}

		/// <summary>
		/// Uses the same ear and probe tone rule as the reflex growth match.
		/// </summary>
		private bool IsMatchingDecayTest(DecayTympanometry x)
		{
			return Equals(x.Ear, Ear) && Equals(x.ProbeTone, probeTone);
		}
	}
}
