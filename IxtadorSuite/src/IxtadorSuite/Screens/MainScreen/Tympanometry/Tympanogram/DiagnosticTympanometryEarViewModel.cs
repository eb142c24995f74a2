/*
 * Keeps one ear's tympanogram view state in step with the current session. For that ear it finds
 * the matching DiagnosticTympanometry, either directly by ear and probe tone or, in wide-band
 * mode, as the standard tympanogram stored inside a WideBandTympanometry. It then pushes that test
 * into a chart view model, a detail view model and two reflex summary view models. Changes from
 * the graph-configuration holders, the data provider's session holder, the MainOffice singleton,
 * the admittance selector and this object's own Baseline property all end in UpdateData. The
 * inProviderChanged flag makes the selector and baseline handlers ignore writes made by code, and
 * inUpdateData stops UpdateData from re-entering itself. When only one ear has a test, the four
 * events ask the opposite ear's view model to share its Y axis or detail table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
	public class DiagnosticTympanometryEarViewModel : IxtadorCore.Framework.ViewModel
	{
		/// <summary>
		/// The names are taken from member expressions through TypeUtil, so the strings passed to
		/// PropertyFactory, RaisePropertyChangedEvent and OnMyPropertyChanged match the real
		/// property names.
		/// </summary>
		public static readonly string EarPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.Ear);
		public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.ProbeTone);
		public static readonly string IsCheckedPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.IsChecked);
		public static readonly string ImmittanceSelectorPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.ImmittanceSelector);
		public static readonly string BaselinePropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.Baseline);
		public static readonly string SweepRatePropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.SweepRate);
		public static readonly string SweepRateValuePropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.SweepRateValue);
		public static readonly string ViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.ViewControlsEnabled);
		public static readonly string AdmittanceViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.AdmittanceViewControlsEnabled);
		private static readonly string LegendVisibilityPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.LegendVisibility);
		private static readonly string ReflexGroupBoxHeaderTextPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.ReflexGroupBoxHeaderText);
		private static readonly string IsFromWideBandPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.IsFromWideBand);
		private static readonly string DisplayWideBandPeakIndicatorPropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.DisplayWideBandPeakIndicator);
		public static readonly string WideBandSelectedProbeTonePropertyName = TypeUtil.GetPropertyName<DiagnosticTympanometryEarViewModel>(x => x.WideBandSelectedProbeTone);
		/// <summary>
		/// Every Property&lt;T&gt; field is created in the constructor through propertyFactory,
		/// which reports each value change through OnPropertyChangedEvent.
		/// </summary>
		private readonly Property<bool> isChecked;
		private readonly Property<EnabledItemSelector<AdmittanceStatus>> immittanceStatusSelectorProperty;
		private readonly Property<bool> baselineProperty;
		private readonly Property<PressureRate> sweepRateProperty;
		private readonly Property<double?> sweepRateValueProperty;
		private readonly Property<bool> viewControlsEnabledProperty;
		private readonly Property<bool> admittanceViewControlsEnabledProperty;
		private readonly Property<Visibility> legendVisibilityProperty;
		private readonly Property<string> reflexGroupBoxHeaderTextProperty;
		private readonly Property<bool> isFromWideBandProperty;
		private readonly Property<bool> displayWideBandPeakIndicatorProperty;
		/// <summary>
		/// Holds the probe tone whose standard tympanogram is taken from a wide-band test, and
		/// FindTestForTheEar reads it to pick StandardTympanometry226, 678, 800 or 1000.
		/// </summary>
		private Property<ProbeTone> widebandSelectedProbeToneProperty;
		private readonly TympanometryChartViewModel tympanometryChartViewModel;
		private readonly TympanometryDetailViewModel earDetailViewModel;
		private readonly ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry> reflexThresholdSummaryViewModel;
		private readonly ReflexTympanometrySummaryViewModel<DecayTympanometry> reflexDecaySummaryViewModel;
		private readonly PrincipalHolder<TympanometryGraphConfiguration> graphConfigurationHolder;
		private PrincipalHolder<Option> normativeCurveHolder;
		/// <summary>
		/// Set while code, not the user, writes the selector, baseline or probe tone. While it is
		/// set, OnMyPropertyChanged and OnAdmittanceStatusSelectorChanged return at once, so those
		/// writes never run the force paths that copy control values into the test.
		/// </summary>
		private bool inProviderChanged;
		/// <summary>
		/// Guards UpdateData against re-entry. Writes inside UpdateData, such as setting
		/// baselineProperty or calling SelectItem, raise change handlers that call UpdateData
		/// again, and those nested calls return at once.
		/// </summary>
		private bool inUpdateData;
		private readonly PrincipalHolder<ReflexTableConfiguration> reflexConfigurationHolder;
		private readonly PrincipalHolder<ReflexTableConfiguration> reflexDecayConfigurationHolder;
		private PropertyFactory<DiagnosticTympanometryEarViewModel> propertyFactory;
		/// <summary>
		/// This same instance is stored as the value of immittanceStatusSelectorProperty, so
		/// ImmittanceSelector and the sender seen by OnAdmittanceStatusSelectorChanged are normally
		/// one object.
		/// </summary>
		private EnabledItemSelector<AdmittanceStatus> admittanceStatusSelector;
		private readonly IDataProvider dataProvider;
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Occurs when [update opposite ear test y axis].
		/// </summary>
		public event Action UpdateOtherEarTestYAxis;

		/// <summary>
		/// Occurs when [update current ear test y axis].
		/// </summary>
		public event Action UpdateCurrentEarWithOtherEarYAxis;

		/// <summary>
		/// Occurs when [update opposite ear test detail table].
		/// </summary>
		public event Action UpdateOtherEarDetailTable;

		/// <summary>
		/// Occurs when [update current ear test detail table].
		/// </summary>
		public event Action UpdateCurrentEarWithOtherEarDetailTable;

		/// <summary>
		/// The order of steps matters here. The properties read by FindTestForTheEar and UpdateData
		/// must exist, the sub view models must be built, and dataProvider must be assigned before
		/// the final UpdateData call.
		/// </summary>
		public DiagnosticTympanometryEarViewModel(
			TympanometryGraphConfiguration tympanometryGraphConfiguration,
			ReflexTableConfiguration reflexConfiguration, 
			IDataProvider dataProvider,
			bool isFromWideBand = false)
		{
			// The factory must exist before any CreateProperty call, and the wide-band properties
			// are created first because later steps in this constructor read them.
			propertyFactory = new PropertyFactory<DiagnosticTympanometryEarViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(IsFromWideBandPropertyName, out isFromWideBandProperty, isFromWideBand);
			// The isFromWideBand argument only seeds the property. It is overwritten right away,
			// so the graph configuration's IsWideBand decides the mode.
			isFromWideBandProperty.Value = tympanometryGraphConfiguration.IsWideBand;
			propertyFactory.CreateProperty(WideBandSelectedProbeTonePropertyName, out widebandSelectedProbeToneProperty);
			propertyFactory.CreateProperty(DisplayWideBandPeakIndicatorPropertyName, out displayWideBandPeakIndicatorProperty);
			// Outside wide-band mode the peak indicator starts off. In wide-band mode it keeps its
			// default until a session load sets it.
			if (!isFromWideBandProperty.Value)
			{
				displayWideBandPeakIndicatorProperty.Value = false;
			}

			// graph configuration
			this.graphConfigurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(tympanometryGraphConfiguration);
			// Seeds the wide-band tone from the configuration, so a wide-band lookup has a tone to
			// match before any session data arrives.
			widebandSelectedProbeToneProperty.Value = this.graphConfigurationHolder.Principal.ProbeTone;
			
			// A layout change means the ear shown has changed. Ear is copied first because
			// UpdateData, FindTestForTheEar and the summary tables all read Ear.
			graphConfigurationHolder.Add(p => p.Layout, (a, c) =>
			{
				Ear = graphConfigurationHolder.Principal.Layout;
				RaisePropertyChangedEvent(EarPropertyName);
				UpdateData();
			});
			// ProbeTone reads straight from the configuration, so a notification and a refresh are
			// all this handler needs.
			graphConfigurationHolder.Add(p => p.ProbeTone, (a, c) =>
			{
				RaisePropertyChangedEvent(ProbeTonePropertyName);
				UpdateData();
			});
			// NormativeCurve sits in the nested TympanometryGraphOptions object, so a separate
			// holder is needed to observe its IsSelected flag.
			normativeCurveHolder = new PrincipalHolder<Option>(
				graphConfigurationHolder.Principal.TympanometryGraphOptions.NormativeCurve);
			normativeCurveHolder.Add(p => p.IsSelected, (a, c) => { UpdateData(); });

			this.graphConfigurationHolder.Add(p => p.GradientStatus, (a, c) => { UpdateData(); });
			// Ear is set without a notification. The UpdateData call at the end of the constructor
			// is the first code that uses it.
			Ear = this.graphConfigurationHolder.Principal.Layout;

			// reflex configuration
			this.reflexConfigurationHolder = new PrincipalHolder<ReflexTableConfiguration>(reflexConfiguration);
			// Changes to the reflex table configuration's Layout raise the Ear notification and
			// refresh the data.
			reflexConfigurationHolder.Add(p => p.Layout, (a, c) =>
			{
				RaisePropertyChangedEvent(EarPropertyName);
				UpdateData();
			});
			// A second handler on the same Layout property raises the ProbeTone notification and
			// refreshes again. Each Layout change therefore calls UpdateData once per handler, one
			// after the other.
			reflexConfigurationHolder.Add(p => p.Layout, (a, c) =>
			{
				RaisePropertyChangedEvent(ProbeTonePropertyName);
				UpdateData();
			});
			this.ReflexDecayGroupBoxHeaderText = Properties.Resources.ReflexDecayPhrase;

			// Ear detail view model
			earDetailViewModel = new TympanometryDetailViewModel(tympanometryGraphConfiguration, dataProvider);

			// graph view model
			tympanometryChartViewModel = new TympanometryChartViewModel(tympanometryGraphConfiguration);

			// summary view model
			this.reflexThresholdSummaryViewModel = new ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry>(reflexConfiguration, dataProvider)
			{
				FontSize = 9,
				IntensityRowMinHeight = 1,
				DecayTimeRowMinHeight = 1
			};
			// The setup must run after the view model is assigned, because the method does nothing
			// while the field is still null.
			this.SetupReflexSummaryTableDisplaySetting();

			this.reflexDecaySummaryViewModel = new ReflexTympanometrySummaryViewModel<DecayTympanometry>(reflexConfiguration, dataProvider)
			{
				FontSize = 9,
				IntensityRowMinHeight = 1,
				DecayTimeRowMinHeight = 1
			};
			// The same rule applies to the decay table, which needs its field assigned before its
			// display setup runs.
			this.SetupDecaySummaryTableDisplaySettings();

			// immittance selector view model
			admittanceStatusSelector = new EnabledItemSelector<AdmittanceStatus>(new List<AdmittanceStatus>(Enumeration<AdmittanceStatus>.Values));
			admittanceStatusSelector.SelectItem(AdmittanceStatus.Y);
			admittanceStatusSelector.PropertyChanged += OnAdmittanceStatusSelectorChanged;

			// IsChecked and Baseline start true, both enabled flags start false, and the legend
			// starts hidden until UpdateData decides from the test.
			propertyFactory.CreateProperty(IsCheckedPropertyName, out isChecked, true);
			propertyFactory.CreateProperty(SweepRatePropertyName, out sweepRateProperty);
			propertyFactory.CreateProperty(SweepRateValuePropertyName, out sweepRateValueProperty);
			propertyFactory.CreateProperty(BaselinePropertyName, out baselineProperty, true);
			propertyFactory.CreateProperty(ImmittanceSelectorPropertyName, out immittanceStatusSelectorProperty, admittanceStatusSelector);
			propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out viewControlsEnabledProperty, false);
			propertyFactory.CreateProperty(AdmittanceViewControlsEnabledPropertyName, out admittanceViewControlsEnabledProperty, false);
			propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisibilityProperty, Visibility.Hidden);
			propertyFactory.CreateProperty(ReflexGroupBoxHeaderTextPropertyName, out reflexGroupBoxHeaderTextProperty, Properties.Resources.ReflexThresholdRowHeadingPhrase);

			// The field is assigned before the final UpdateData call, which reads
			// dataProvider.SessionHolder.Principal.
			this.dataProvider = dataProvider;
			// Both outside subscriptions are removed in Dispose. Without that, the long-lived
			// session holder and the MainOffice singleton would keep calling this instance.
			this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
			Domain.ModelEntities.MainOffice.Instance.PropertyChanged += MainOfficeOnPropertyChanged;
			// Only Baseline is acted on by OnMyPropertyChanged, and the other property names are
			// ignored there.
			MyPropertyChanged += OnMyPropertyChanged;
			// The initial fill runs with both force flags off, so controls are read from any
			// existing test rather than written into it.
			UpdateData();
		}

		/// <summary>
		/// The stored value can be set here, but FindTestForTheEar overwrites it from the
		/// configuration's IsWideBand on each lookup.
		/// </summary>
		public bool IsFromWideBand
		{
			get { return isFromWideBandProperty.Value; }
			set { isFromWideBandProperty.Value = value; }
		}

		public ProbeTone WideBandSelectedProbeTone
		{
			get
			{
				return widebandSelectedProbeToneProperty.Value;
			}
			set
			{
				// Null and equal values are ignored. A set can therefore never clear the tone, and
				// setting the same tone raises no change.
				if (value != null && !Equals(widebandSelectedProbeToneProperty.Value, value))
				{
					widebandSelectedProbeToneProperty.Value = value;
				}
			}
		}

		public bool DisplayWideBandPeakIndicator
		{
			get { return displayWideBandPeakIndicatorProperty.Value; }
			set { displayWideBandPeakIndicatorProperty.Value = value; }
		}

		public string ReflexGroupBoxHeaderText
		{
			get { return reflexGroupBoxHeaderTextProperty.Value; }
			set { reflexGroupBoxHeaderTextProperty.Value = value; }
		}

		public string ReflexDecayGroupBoxHeaderText { get; set; }

		public Ear Ear { get; set; }

		/// <summary>
		/// The value lives on the shared graph configuration. Setting it changes what the chart and
		/// detail view models see and fires the holder's ProbeTone callback.
		/// </summary>
		public ProbeTone ProbeTone
		{
			get { return this.graphConfigurationHolder.Principal.ProbeTone; }
			private set { this.graphConfigurationHolder.Principal.ProbeTone = value; }
		}

		public bool IsChecked
		{
			get { return isChecked.Value; }
			set { isChecked.Value = value; }
		}

		/// <summary>
		/// Selection changes are made through SelectItem on this instance, and the instance itself
		/// is never replaced after construction.
		/// </summary>
		public EnabledItemSelector<AdmittanceStatus> ImmittanceSelector => immittanceStatusSelectorProperty.Value;

		public bool Baseline
		{
			get { return baselineProperty.Value; }
			set { baselineProperty.Value = value; }
		}

		public bool ViewControlsEnabled => viewControlsEnabledProperty.Value;

		public bool AdmittanceViewControlsEnabled => admittanceViewControlsEnabledProperty.Value;

		public PressureRate SweepRate => sweepRateProperty.Value;

		public double? SweepRateValue => sweepRateValueProperty.Value;

		public TympanometryChartViewModel GraphViewModel => tympanometryChartViewModel;

		public TympanometryDetailViewModel EarDetailViewModel => earDetailViewModel;

		public ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry> ReflexThresholdSummaryViewModel => reflexThresholdSummaryViewModel;

		public ReflexTympanometrySummaryViewModel<DecayTympanometry> ReflexDecaySummaryViewModel => reflexDecaySummaryViewModel;

		public Visibility LegendVisibility => legendVisibilityProperty.Value;

		/// <summary>
		/// Setups the reflex summary table display setting.
		/// </summary>
		private void SetupReflexSummaryTableDisplaySetting()
		{
			if (this.reflexThresholdSummaryViewModel != null)
			{
				// Table Settings for Threshold
				this.reflexThresholdSummaryViewModel.DisplayView = DisplayViewType.ReflexThreshold;
				this.reflexThresholdSummaryViewModel.DisplayTimingRow = false;
				this.reflexThresholdSummaryViewModel.DecayTimingRowBorderThickness = new Thickness(1, 1, 0, 0);
				this.reflexThresholdSummaryViewModel.DecayTimingRowEndCellBorderThickness = new Thickness(1, 1, 1, 0);
				this.reflexThresholdSummaryViewModel.DisplayIntensityRow = true;
				this.reflexThresholdSummaryViewModel.DecayIntensityRowBorderThickness = new Thickness(1, 1, 0, 1);
				this.reflexThresholdSummaryViewModel.DecayIntensityRowEndCellBorderThickness = new Thickness(1, 1, 1, 1);
				this.reflexThresholdSummaryViewModel.DisplaymmhoRow = true;
				this.reflexThresholdSummaryViewModel.DecaymmhoRowBorderThickness = new Thickness(1, 0, 0, 1);
				this.reflexThresholdSummaryViewModel.DecaymmhoRowEndCellBorderThickness = new Thickness(1, 0, 1, 1);
				this.reflexThresholdSummaryViewModel.DisplaydaPaRow = true;
				this.reflexThresholdSummaryViewModel.DecaydaPaRowBorderThickness = new Thickness(1, 0, 0, 1);
				this.reflexThresholdSummaryViewModel.DecaydaPaRowEndCellBorderThickness = new Thickness(1, 0, 1, 1);
				// Row zero shows the threshold-seek heading in gray at normal weight.
				// OnDataProviderChanged and UpdateData later hide it for tests whose
				// OriginatingDevice is TympanometerTypes.Allegro.
				this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = true;
				this.reflexThresholdSummaryViewModel.DisplayThresholdSeekRow = false;
				this.reflexThresholdSummaryViewModel.RowZeroHeadingText = Properties.Resources.ThresholdSeekRowHeadingPhrase;
				this.reflexThresholdSummaryViewModel.RowZeroFontWeight = FontWeights.Normal;
				this.reflexThresholdSummaryViewModel.RowZeroForegroundColor = Brushes.Gray;
			}
		}

		/// <summary>
		/// Setups the decay summary table display settings.
		/// </summary>
		private void SetupDecaySummaryTableDisplaySettings()
		{
			if (this.reflexDecaySummaryViewModel != null)
			{
				// Table Settings for Decay
				this.reflexDecaySummaryViewModel.DisplayView = DisplayViewType.ReflexThreshold;
				this.reflexDecaySummaryViewModel.DisplayTimingRow = true;
				this.reflexDecaySummaryViewModel.DecayTimingRowBorderThickness = new Thickness(1, 1, 0, 1);
				this.reflexDecaySummaryViewModel.DecayTimingRowEndCellBorderThickness = new Thickness(1, 1, 1, 1);
				this.reflexDecaySummaryViewModel.DisplayIntensityRow = true;
				this.reflexDecaySummaryViewModel.DecayIntensityRowBorderThickness = new Thickness(1, 0, 0, 1);
				this.reflexDecaySummaryViewModel.DecayIntensityRowEndCellBorderThickness = new Thickness(1, 0, 1, 1);
				this.reflexDecaySummaryViewModel.DisplaymmhoRow = true;
				this.reflexDecaySummaryViewModel.DecaymmhoRowBorderThickness = new Thickness(1, 0, 0, 1);
				this.reflexDecaySummaryViewModel.DecaymmhoRowEndCellBorderThickness = new Thickness(1, 0, 1, 1);
				this.reflexDecaySummaryViewModel.DisplaydaPaRow = true;
				this.reflexDecaySummaryViewModel.DecaydaPaRowBorderThickness = new Thickness(1, 0, 0, 1);
				this.reflexDecaySummaryViewModel.DecaydaPaRowEndCellBorderThickness = new Thickness(1, 0, 1, 1);
				this.reflexDecaySummaryViewModel.DisplayRowZeroHeading = false;
				this.reflexDecaySummaryViewModel.DisplayThresholdSeekRow = false;
				this.reflexDecaySummaryViewModel.RowZeroFontWeight = FontWeights.Normal;
				this.reflexDecaySummaryViewModel.RowZeroForegroundColor = Brushes.Gray;
			}
		}

		/// <summary>
		/// Called when [my property changed].
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		private void OnMyPropertyChanged(string propertyName)
		{
			// SetBaselineStatus, OnDataProviderChanged and the MainOffice handler set this flag
			// around their own Baseline writes, so those writes are not pushed into the test.
			if (inProviderChanged)
			{
				return;
			}

			if (propertyName == BaselinePropertyName)
			{
				UpdateData(false, true);
			}
		}

		/// <summary>
		/// Called when [admittance status selector changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="propertyChangedEventArgs">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void OnAdmittanceStatusSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (inProviderChanged)
			{
				return;
			}

			var selector = sender as EnabledItemSelector<AdmittanceStatus>;
			if (selector != null)
			{
				// The sender is normally ImmittanceSelector itself, so the values are equal and no
				// second selection is made. The check matters only if another selector instance
				// raises the event.
				if (!Equals(this.ImmittanceSelector.SelectedItem?.Value, selector.SelectedItem?.Value))
				{
					this.ImmittanceSelector.SelectItem(selector.SelectedItem?.Value);
				}
			}

			// For example, if the user picks Bg, the test's AdmittanceStatus becomes Bg,
			// hasAdmittanceStatusChanges turns true, and the legend becomes visible.
			UpdateData(true);
		}

		/// <summary>
		/// Despite being a lookup, this method has side effects. It refreshes IsFromWideBand, can
		/// clear DisplayWideBandPeakIndicator, and, when isFromDataProvider is true, sets ProbeTone
		/// and WideBandSelectedProbeTone. It returns null for a null session or when no matching
		/// test exists.
		/// </summary>
		private DiagnosticTympanometry FindTestForTheEar(
			Session session, 
			Ear ear, bool isFromDataProvider = false)
		{
			if (session == null)
			{
				return null;
			}

			// The mode is re-read on every lookup, so a change of IsWideBand on the configuration
			// takes effect on the next refresh.
			isFromWideBandProperty.Value = this.graphConfigurationHolder.Principal.IsWideBand;
			
			if (this.isFromWideBandProperty.Value == false)
			{
				// In standard mode the test must match both the ear and the currently configured
				// probe tone, and the peak indicator is switched off.
				var newData = session.FindTest<DiagnosticTympanometry>(
					x => Equals(x.Ear, ear) &&
					     Equals(x.ProbeTone, this.ProbeTone));
				DisplayWideBandPeakIndicator = false;
				return newData;
			}

			var wideBandTynapometry = session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, ear));
			// The opposite ear's wide-band test is used only to help choose the probe tone. The
			// method always returns data from the current ear's test.
			var oppositeWideBandTynapometry = session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear,  ear.GetOtherEar()));

			// Only a session load chooses the probe tone from the stored wide-band selection.
			// Ordinary refreshes keep the current WideBandSelectedProbeTone.
			if (isFromDataProvider)
			{
				// display Peak search if current ear test is done in WB mode with peak search
				DisplayWideBandPeakIndicator = wideBandTynapometry != null && wideBandTynapometry.DisplayPeaks;

				// If test is done from session, select the same probe tone being selected in WB mode
				int selectedProbeToneCode = 0;
				bool hasSameProbeTone = true;
				if (wideBandTynapometry != null)
				{
					selectedProbeToneCode = wideBandTynapometry.SelectedStandardTympProbeTone;
					// hasSameProbeTone is false only when both ears have wide-band tests with
					// different selected tones.
					hasSameProbeTone = oppositeWideBandTynapometry == null || Equals(
						            wideBandTynapometry.SelectedStandardTympProbeTone,
						            oppositeWideBandTynapometry.SelectedStandardTympProbeTone);
				}
				else
				{
					hasSameProbeTone = true;
					// When only the opposite ear has a wide-band test, its tone is adopted, and
					// the later return yields null because this ear has no test.
					if (oppositeWideBandTynapometry != null)
					{
						selectedProbeToneCode = oppositeWideBandTynapometry.SelectedStandardTympProbeTone;
					}
				}

				// A code of 226 always gives Hz226. Codes of 678, 800 or 1000 are kept only if the
				// ears agree, and otherwise fall back to Hz226; any other code also gives Hz226.
				// For example, this ear at 1000 and the other at 1000 gives Hz1000, while this ear
				// at 1000 and the other at 800 gives Hz226.
				if (Equals(selectedProbeToneCode, 226))
				{
					ProbeTone = ProbeTone.Hz226;
					WideBandSelectedProbeTone = ProbeTone.Hz226;
				}
				else if (Equals(selectedProbeToneCode, 678))
				{
					if (hasSameProbeTone)
					{
						ProbeTone = ProbeTone.Hz678;
						WideBandSelectedProbeTone = ProbeTone.Hz678;
					}
					else
					{
						ProbeTone = ProbeTone.Hz226;
						WideBandSelectedProbeTone = ProbeTone.Hz226;
					}
				}
				else if (Equals(selectedProbeToneCode, 800))
				{
					if (hasSameProbeTone)
					{
						ProbeTone = ProbeTone.Hz800;
						WideBandSelectedProbeTone = ProbeTone.Hz800;
					}
					else
					{
						ProbeTone = ProbeTone.Hz226;
						WideBandSelectedProbeTone = ProbeTone.Hz226;
					}
				}
				else if (Equals(selectedProbeToneCode, 1000))
				{
					if (hasSameProbeTone)
					{
						ProbeTone = ProbeTone.Hz1000;
						WideBandSelectedProbeTone = ProbeTone.Hz1000;
					}
					else
					{
						ProbeTone = ProbeTone.Hz226;
						WideBandSelectedProbeTone = ProbeTone.Hz226;
					}
				}
				else
				{
					ProbeTone = ProbeTone.Hz226;
					WideBandSelectedProbeTone = ProbeTone.Hz226;
				}
			}

			// If test is done form wide band, select the probe tone currently being selected in WB mode output
			if (Equals(WideBandSelectedProbeTone, ProbeTone.Hz226))
			{
				return wideBandTynapometry?.StandardTympanometry226;
			}

			if (Equals(WideBandSelectedProbeTone, ProbeTone.Hz678))
			{
				return wideBandTynapometry?.StandardTympanometry678;
			}

			if (Equals(WideBandSelectedProbeTone, ProbeTone.Hz800))
			{
				return wideBandTynapometry?.StandardTympanometry800;
			}

			if (Equals(WideBandSelectedProbeTone, ProbeTone.Hz1000))
			{
				return wideBandTynapometry?.StandardTympanometry1000;
			}

			// If the selected tone matches none of the four, the 226 Hz sub-test is used as the
			// default and an error is logged.
			Logger.Error($"DiagnosticTympanometryEarViewModel, FindTestForCurrentEar: Invalid probe tone value: {ProbeTone} for standard tympanometry from Wide Band. Set 226Hz as default");
			return wideBandTynapometry?.StandardTympanometry226;
		}

		/// <summary>
		/// Called when [data provider changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
		{
			inProviderChanged = true;
			immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
			baselineProperty.Value = true;
			var session = dataProvider.SessionHolder.Principal;
			if (session != null)
			{
				var test = FindTestForTheEar(session, Ear, true); 
				// The controls are copied from the found test before UpdateData(true, true) runs.
				// Its force paths then compare equal values and leave the test unchanged, unless
				// dual-graph view marks changes anyway.
				if (test != null)
				{
					// reflex summary controls
					this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = !Equals(test.OriginatingDevice, TympanometerTypes.Allegro);
					ReflexGroupBoxHeaderText = Equals(test.OriginatingDevice, TympanometerTypes.Allegro) ? Properties.Resources.ReflexRowHeadingPhrase : Properties.Resources.ReflexThresholdRowHeadingPhrase;
					immittanceStatusSelectorProperty.Value.SelectItem(test.AdmittanceStatus);
					baselineProperty.Value = Equals(test.BaselineStatus, OnOff.On);
					UpdateData(true, true);
					// Both exit paths clear the flag, so the handlers react to user changes again
					// after this method returns.
					inProviderChanged = false;
					return;
				}
			}

			UpdateData();
			inProviderChanged = false;
		}

		/// <summary>
		/// Mains the office on property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// display table if other ear has test
			if (Equals(propertyChangedEventArgs.PropertyName, Domain.ModelEntities.MainOffice.CurrentSelectedTestPropertyName))
			{
				inProviderChanged = true;
				var test = Domain.ModelEntities.MainOffice.Instance.CurrentSelectedTest as DiagnosticTympanometry;
				var etfTest = Domain.ModelEntities.MainOffice.Instance.CurrentSelectedTest as EtfIntactTympanometry;
				var widebandTest =
					Domain.ModelEntities.MainOffice.Instance.CurrentSelectedTest as WideBandTympanometry;
				if (Domain.ModelEntities.MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.Tympanometry))
				{
					// test ear is the opposite ear of current selected test, or current selected test is opposite ear of test ear
					if (test != null)
					{
						// The probe tone follows the selected diagnostic or ETF test. Setting it
						// writes the shared configuration, which can refresh through the ProbeTone
						// holder callback.
						ProbeTone = test.ProbeTone;
					}
					else if (etfTest != null)
					{
						ProbeTone = etfTest.ProbeTone;
					}
					// If the opposite ear has no diagnostic test at this probe tone, the paired
					// view model is asked to align its Y axis.
					if (test != null && dataProvider.SessionHolder
						    .Principal
						    ?.FindTest<DiagnosticTympanometry>(x => Equals(x.Ear, Ear.GetOtherEar()) && Equals(x.ProbeTone, ProbeTone)) == null)
					{
						UpdateOtherEarTestYAxis?.Invoke();
					}
				
					if (test != null)
					{
						ReflexGroupBoxHeaderText = Equals(test.OriginatingDevice, TympanometerTypes.Allegro) ? Properties.Resources.ReflexRowHeadingPhrase : Properties.Resources.ReflexThresholdRowHeadingPhrase;
					}
				}
				else if (Domain.ModelEntities.MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.WideBand))
				{
					// The stored flag is set here, but the next FindTestForTheEar call re-reads
					// IsWideBand from the configuration.
					IsFromWideBand = true;
					if (widebandTest != null)
					{

						// These are independent checks on a single value, so at most one of them
						// matches. Unlike FindTestForTheEar, an unknown code here leaves ProbeTone
						// unchanged rather than falling back to Hz226.
						if (Equals(widebandTest.SelectedStandardTympProbeTone, 226))
						{
							ProbeTone = ProbeTone.Hz226;
						}

						if (Equals(widebandTest.SelectedStandardTympProbeTone, 678))
						{
							ProbeTone = ProbeTone.Hz678;
						}

						if (Equals(widebandTest.SelectedStandardTympProbeTone, 800))
						{
							ProbeTone = ProbeTone.Hz800;
						}

						if (Equals(widebandTest.SelectedStandardTympProbeTone, 1000))
						{
							ProbeTone = ProbeTone.Hz1000;
						}
					}

					if (widebandTest != null)
					{
						// As in the tympanometry branch, the paired view model aligns its Y axis
						// when the opposite ear has no wide-band test.
						if (dataProvider.SessionHolder
							    .Principal
							    ?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, Ear.GetOtherEar())) == null)
						{
							UpdateOtherEarTestYAxis?.Invoke();
						}

						ReflexGroupBoxHeaderText = Properties.Resources.ReflexThresholdRowHeadingPhrase;
					}
				}

				inProviderChanged = false;
			}

			if (Equals(propertyChangedEventArgs.PropertyName, Domain.ModelEntities.MainOffice.SessionPropertyName))
			{
				inProviderChanged = true;
				// reset reflex table display
				if (Domain.ModelEntities.MainOffice.Instance.Session?.Tests.ToList().Count == 0)
				{
					ProbeTone = ProbeTone.Hz226;
					baselineProperty.Value = true;
					ReflexGroupBoxHeaderText = Properties.Resources.ReflexThresholdRowHeadingPhrase;
				}

				inProviderChanged = false;
			}
		}

		/// <summary>
		/// Updates the display test data.
		/// </summary>
		/// <param name="forceAdmittanceStatusChanges">if set to <c>true</c> [force admittance status changes].</param>
		/// <param name="forceBaselineChanges">if set to <c>true</c> [force baseline changes].</param>
		public void UpdateDisplayTestData(bool forceAdmittanceStatusChanges, bool forceBaselineChanges)
		{
			UpdateData(forceAdmittanceStatusChanges, forceBaselineChanges);
		}

		/// <summary>
		/// Updates the data.
		/// </summary>
		/// <param name="forceAdmittanceStatusChanges">if set to <c>true</c> [force admittance status changes].</param>
		/// <param name="forceBaselineChanges">if set to <c>true</c> [force baseline changes].</param>
		private void UpdateData(bool forceAdmittanceStatusChanges = false, bool forceBaselineChanges = false)
		{
			if (inUpdateData)
			{
				return;
			}
			inUpdateData = true;
			bool hasChanges = false;
			bool hasAdmittanceStatusChanges = false;
			// In dual-graph view both change flags start true, so the chart always receives a
			// redraw flag of true.
			if (Domain.ModelEntities.MainOffice.Instance.IsTympanogramDualGraphView)
			{
				hasChanges = true;
				hasAdmittanceStatusChanges = true;
			}
			var session = dataProvider.SessionHolder.Principal;
			// The opposite ear's test supplies defaults when this ear has none and decides which
			// sync events are raised.
			var test = FindTestForTheEar(session, Ear);
			var otherEarTest = FindTestForTheEar(session, Ear.GetOtherEar());

			// The heading is reset to shown, then each branch below decides it again from
			// whichever test is present.
			this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = true;
			if (test != null)
			{
				// reflex summary controls
				this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = !Equals(test.OriginatingDevice, TympanometerTypes.Allegro);
				ReflexGroupBoxHeaderText = Equals(test.OriginatingDevice, TympanometerTypes.Allegro) ? Properties.Resources.ReflexRowHeadingPhrase : Properties.Resources.ReflexThresholdRowHeadingPhrase;

				// immitance status change when switch from opposite ear where immittance is grey status
				if (forceAdmittanceStatusChanges)
				{
					// For example, if the selector holds Bg and the test holds Y, the test is
					// changed to Bg and the chart is told the admittance changed.
					if (!Equals(test.AdmittanceStatus, this.immittanceStatusSelectorProperty.Value.SelectedItem.Value))
					{
						test.AdmittanceStatus = this.immittanceStatusSelectorProperty.Value.SelectedItem.Value;
						hasAdmittanceStatusChanges = true;
					}
				}
				else
				{
					// Selecting here raises the selector handler, but its UpdateData call returns
					// at once because inUpdateData is set.
					immittanceStatusSelectorProperty.Value.SelectItem(test.AdmittanceStatus);
				}
				
				if (forceBaselineChanges)
				{
					var onOff = baselineProperty.Value ? OnOff.On : OnOff.Off;
					if (!Equals(test.BaselineStatus, onOff))
					{
						test.BaselineStatus = baselineProperty.Value ? OnOff.On : OnOff.Off;
						hasChanges = true;
					}
				}
				else
				{
					// Setting baselineProperty raises OnMyPropertyChanged, and that nested
					// UpdateData call also returns because of the guard.
					this.baselineProperty.Value = Equals(test.BaselineStatus, OnOff.On);
				}

				// The baseline checkbox is enabled per originating device. The admittance controls
				// are enabled only for TympanometerTypes.TympStarPro and TympStarPro2.
				viewControlsEnabledProperty.Value = SetBaselineCheckBoxDisplay(test);
				admittanceViewControlsEnabledProperty.Value =
					Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) ||
					Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2);
			}
			else
			{
				// With no test for this ear, the empty side mirrors the opposite ear's baseline,
				// admittance and header, and hides the normative curve unless that option is
				// selected.
				if (otherEarTest != null)
				{
					baselineProperty.Value = Equals(otherEarTest.BaselineStatus, OnOff.On);
					immittanceStatusSelectorProperty.Value.SelectItem(otherEarTest.AdmittanceStatus);
					this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = !Equals(otherEarTest.OriginatingDevice, TympanometerTypes.Allegro);
					ReflexGroupBoxHeaderText = Equals(otherEarTest.OriginatingDevice, TympanometerTypes.Allegro) ? Properties.Resources.ReflexRowHeadingPhrase : Properties.Resources.ReflexThresholdRowHeadingPhrase;
					if (!this.graphConfigurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected)
					{
						if (tympanometryChartViewModel != null)
						{
							tympanometryChartViewModel.NormativeEnabled = false;
						}
					}
				}
				else
				{
					this.reflexThresholdSummaryViewModel.DisplayRowZeroHeading = true;
					// With neither ear tested, baseline defaults to on except at Hz1000, and
					// admittance defaults to Y.
					baselineProperty.Value = !Equals(ProbeTone, ProbeTone.Hz1000);
					immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
					ReflexGroupBoxHeaderText = Properties.Resources.ReflexThresholdRowHeadingPhrase;
					if (tympanometryChartViewModel != null)
					{
						tympanometryChartViewModel.NormativeEnabled = false;
					}
				}

				// refresh test information
				this.reflexThresholdSummaryViewModel.RefreshDisplay();

				// The view controls stay disabled whenever this ear has no test.
				viewControlsEnabledProperty.Value = false;
				admittanceViewControlsEnabledProperty.Value = false;
			}

			// The legend is visible only when this ear's test exists and its admittance status is
			// Bg.
			legendVisibilityProperty.Value = test == null || !Equals(test.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;

			var pressureRateValue = test?.PressureRate;
			sweepRateProperty.Value = pressureRateValue;

			// For tests with no PressureRate whose device is TympanometerTypes.Allegro or unknown,
			// the numeric rate is taken from the first line.
			if (test != null && (Equals(test.OriginatingDevice, TympanometerTypes.Allegro) || test.OriginatingDevice == null))
			{
				if (sweepRateProperty.Value == null)
				{
					sweepRateValueProperty.Value = test.Lines?.ToList()[0].PressureRateValue;
				}
			}

			// The pressure range falls back from this ear's test to the opposite ear's test, then
			// to PressureRange.Normal.
			tympanometryChartViewModel.PressureRange = test != null ? test.PressureRange : otherEarTest != null ? otherEarTest.PressureRange : PressureRange.Normal;

			if (test != null)
			{
				tympanometryChartViewModel.OriginalDevice = test.OriginatingDevice;
			}

			tympanometryChartViewModel.IsAdmittancedValueUpdated = hasAdmittanceStatusChanges;
			tympanometryChartViewModel.BaselineConfiguration = test?.BaselineConfiguration ?? BaselineConfiguration.Auto;
			// The Y-axis label is cleared when there is no session or no test on either ear.
			// Otherwise it keeps whatever the chart holds.
			if (session == null)
			{
				tympanometryChartViewModel.YAxisLabel = string.Empty;
			}
			else if (test == null && otherEarTest == null)
			{
				tympanometryChartViewModel.YAxisLabel = string.Empty;
			}

			if (Domain.ModelEntities.MainOffice.Instance.Session != null)
			{
				tympanometryChartViewModel.IsSessionFromNoah = Domain.ModelEntities.MainOffice.Instance.Session.IsSessionFromNoah;
			}

			tympanometryChartViewModel.DisplayWideBandPeakIndicator = displayWideBandPeakIndicatorProperty.Value;
			// The chart receives the test, which can be null, together with a redraw flag that is
			// true if either change flag was set.
			tympanometryChartViewModel.UpdateData(test, hasChanges || hasAdmittanceStatusChanges);
			// Exactly one of these one-sided cases can hold, and it lets the side with data drive
			// the side without: here the opposite ear takes this ear's axis, and below this ear
			// takes the opposite ear's.
			if (test != null && otherEarTest == null)
			{
				UpdateOtherEarTestYAxis?.Invoke();
			}

			if (test == null && otherEarTest != null)
			{
				immittanceStatusSelectorProperty.Value?.SelectItem(otherEarTest.AdmittanceStatus);
				UpdateCurrentEarWithOtherEarYAxis?.Invoke();
			}

			// Allegro or unknown-device tests show the numeric rate from their first line. Other
			// tests show the PressureRate moniker without its unit, or null when there is no rate.
			if (test != null && (Equals(test.OriginatingDevice, TympanometerTypes.Allegro) || test.OriginatingDevice == null))
			{
				earDetailViewModel.SweepRateString = test.Lines?.ToList()[0]?.PressureRateValue.ToString();
			}
			else
			{
				earDetailViewModel.SweepRateString = sweepRateProperty.Value?.GetMonikerWithoutUnit(sweepRateProperty.Value?.Moniker);
			}

			// Both extra line rows are cleared first, and the line count below refills them.
			earDetailViewModel.SweepRateStringLine2 = string.Empty;
			earDetailViewModel.SweepRateStringLine3 = string.Empty;

			earDetailViewModel.ProbeToneString = test?.ProbeTone != null ? test?.ProbeTone?.ToString() : string.Empty;
			earDetailViewModel.ProbeToneStringLine2 = string.Empty;
			earDetailViewModel.ProbeToneStringLine3 = string.Empty;

			earDetailViewModel.Line2HasData = false;
			earDetailViewModel.Line3HasData = false;

			// multiple lines tympanometry
			if (test != null && test.Lines.Count() > 1)
			{
				earDetailViewModel.ProbeToneStringLine2 = earDetailViewModel.ProbeToneString;
				earDetailViewModel.SweepRateStringLine2 = earDetailViewModel.SweepRateString;
				earDetailViewModel.Line2HasData = true;
			}

			if (test != null && test.Lines.Count() > 2)
			{
				earDetailViewModel.ProbeToneStringLine3 = earDetailViewModel.ProbeToneString;
				earDetailViewModel.SweepRateStringLine3 = earDetailViewModel.SweepRateString;
				earDetailViewModel.Line3HasData = true;
			}

			if (Domain.ModelEntities.MainOffice.Instance.Session != null)
			{
				earDetailViewModel.IsSessionFromNoah = Domain.ModelEntities.MainOffice.Instance.Session.IsSessionFromNoah;
			}

			earDetailViewModel.UpdateData(test, 3, true, false, true);
			if (test != null && otherEarTest == null)
			{
				UpdateOtherEarDetailTable?.Invoke();
			}

			if (test == null && otherEarTest != null)
			{
				UpdateCurrentEarWithOtherEarDetailTable?.Invoke();
			}

			// Each summary table gets the current Ear before its UpdateData call, which receives
			// the session and the configured ProbeTone.
			reflexThresholdSummaryViewModel.Ear = Ear;
			reflexThresholdSummaryViewModel.UpdateData(session, ProbeTone);
			reflexDecaySummaryViewModel.Ear = Ear;
			reflexDecaySummaryViewModel.UpdateData(session, ProbeTone);
			inUpdateData = false;
		}

		/// <summary>
		/// Returns whether the baseline checkbox should be enabled. It is true for TympStarPro,
		/// TympStarPro2, TympStar and Allegro. For an unknown (null) device it is true only when
		/// the original baseline status was Off, and it is false for any other device or a null
		/// test.
		/// </summary>
		private bool SetBaselineCheckBoxDisplay(DiagnosticTympanometry test)
		{
			if (test == null)
			{
				return false;
			}

			var showBaselineControl = false;

			if (Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) ||
				Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2) ||
				Equals(test.OriginatingDevice, TympanometerTypes.TympStar) ||
				Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
			{
				showBaselineControl = true;
			}
			else if (test.OriginatingDevice == null)
			{
				showBaselineControl = Equals(test.OrigBaselineStatus, OnOff.Off);
			}

			return showBaselineControl;
		}

		/// <summary>
		/// Sets the baseline status.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public void SetBaselineStatus(bool value)
		{
			inProviderChanged = true;
			baselineProperty.Value = value;
			inProviderChanged = false;
		}

		/// <summary>
		/// Sets the admittance.
		/// </summary>
		/// <param name="value">The value.</param>
		public void SetAdmittance(AdmittanceStatus value)
		{
			inProviderChanged = true;
			ImmittanceSelector.SelectItem(value);
			inProviderChanged = false;
		}

		#region IDispose

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public override void Dispose()
		{
			dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnDataProviderChanged;
			Domain.ModelEntities.MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
			MyPropertyChanged -= OnMyPropertyChanged;
			normativeCurveHolder.Remove(p => p.IsSelected, (a, c) => { UpdateData(); });
			normativeCurveHolder.Dispose();
			propertyFactory.Dispose();
			base.Dispose();
		}

		#endregion
	}
}
