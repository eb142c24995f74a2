/*
 * A view model for one reflex growth test: it builds one chart view model per reflex, gives every
 * chart a shared y-axis range, and fills header fields such as ear, probe tone and stimulus from
 * the test. The last test passed to UpdateData(growth) is cached in growthTest. Probe tone and
 * graph layout changes in the configuration replay it through the parameterless UpdateData.
 * ViewModels owns its charts: they are disposed before each rebuild and again in Dispose.
 * UpdateData(threshold) depends on DisplayReflexes and ViewModels keeping the same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth
{
	public class GrowthDataViewModel : ReflexDataViewModel
	{
		private readonly PropertyFactory<GrowthDataViewModel> propertyFactory;

		private Property<ObservableCollection<ReflexChartViewModel>> viewModels;

		private readonly Property<ReflexChartViewModel> selectedChartProperty;

		private readonly Property<ReflexPolarityOption> reflexPolarityDisplayOptionProperty;

		private readonly Property<List<ReflexThresholdTympanometry>> displayReflexesProperty;

		private readonly Property<bool> showScrollButtonsProperty;

		private readonly Property<int> reportDisplayIndexProperty;

		private readonly PrincipalHolder<IReflexGraphConfiguration> reflexGraphConfigurationHolder;

		private readonly IReflexChartConfiguration reflexChartConfiguration;

		private IDataProvider dataProvider;

		private readonly Session dataProviderSession;

		/// <summary>
		/// The last growth test given to UpdateData(growth). The parameterless UpdateData replays
		/// it when the configuration changes and does nothing while it is still null.
		/// </summary>
		private ReflexGrowthTympanometry growthTest;

		private readonly PrincipalHolder<ReflexGraphConfiguration> configurationHolder;

		private ReflexGraphConfiguration reflexGraphConfiguration;

		private bool isDesignTimeFromDataProvider;

		private bool refreshReflexGraph;

		private string intensityOrDeflection;

		/// <summary>
		/// These property names are resolved once from lambda expressions and key the observable
		/// properties created in the constructor.
		/// </summary>
		private static readonly string SelectedChartPropertyName = GetPropertyName((GrowthDataViewModel p) => p.SelectedChart);

		private static readonly string ReflexPolarityDisplayOptionPropertyName = GetPropertyName((GrowthDataViewModel p) => p.ReflexPolarityDisplayOption);

		private static readonly string DisplayReflexesPropertyName = GetPropertyName((GrowthDataViewModel p) => p.DisplayReflexes);

		private static readonly string ViewModelsPropertyName = GetPropertyName((GrowthDataViewModel p) => p.ViewModels);

		private static readonly string ShowScrollButtonsPropertyName = GetPropertyName((GrowthDataViewModel p) => p.ShowScrollButtons);

		public bool IsDesignTimeFromDataProvider => isDesignTimeFromDataProvider;

		public bool RefreshReflexGraph
		{
			get
			{
				return refreshReflexGraph;
			}
			set
			{
				refreshReflexGraph = value;
				RaisePropertyChangedEvent("RefreshReflexGraph");
			}
		}

		public ReflexChartViewModel SelectedChart
		{
			get
			{
				return selectedChartProperty.Value;
			}
			set
			{
				selectedChartProperty.Value = value;
			}
		}

		public ObservableCollection<ReflexChartViewModel> ViewModels
		{
			get
			{
				return viewModels.Value;
			}
			set
			{
				viewModels.Value = value;
				// In design time from the data provider the scroll buttons are always hidden.
				// Otherwise they show only past three charts, so 4 charts shows them and 3 does
				// not.
				if (IsDesignTimeFromDataProvider)
				{
					ShowScrollButtons = false;
				}
				else
				{
					ShowScrollButtons = viewModels.Value.Count > 3;
				}
			}
		}

		public List<ReflexThresholdTympanometry> DisplayReflexes
		{
			get
			{
				return displayReflexesProperty.Value;
			}
			set
			{
				displayReflexesProperty.Value = value;
			}
		}

		public string IntensityOrDeflection
		{
			get
			{
				return intensityOrDeflection;
			}
			set
			{
				intensityOrDeflection = value;
				RaisePropertyChangedEvent("IntensityOrDeflection");
			}
		}

		/// <summary>
		/// A plain auto-property that raises no change event. UpdateData(growth) reads it to decide
		/// inversion, so it must be set before that call to take effect.
		/// </summary>
		public ReflexPolarityOption ReflexPolarityDisplayOption { get; set; }

		public bool ShowScrollButtons
		{
			get
			{
				// The getter recomputes and stores the value on every read, so a value from the
				// setter only lasts until the next read. For example, setting true with two charts
				// still reads back false.
				if (IsDesignTimeFromDataProvider)
				{
					showScrollButtonsProperty.Value = false;
					return showScrollButtonsProperty.Value;
				}
				showScrollButtonsProperty.Value = viewModels.Value.Count > 3;
				return showScrollButtonsProperty.Value;
			}
			set
			{
				showScrollButtonsProperty.Value = value;
			}
		}

		public GrowthDataViewModel(IReflexFamilyGraphConfiguration configuration, IDataProvider dataProvider, bool designMode)
			: base(configuration, designMode)
		{
			intensityOrDeflection = string.Empty;
			// A Layout change only re-announces Ear. ProbeTone and GraphLayout changes also
			// rebuild the charts from the cached test.
			reflexGraphConfiguration = configuration as ReflexGraphConfiguration;
			configurationHolder = new PrincipalHolder<ReflexGraphConfiguration>(reflexGraphConfiguration);
			configurationHolder.Add((ReflexGraphConfiguration p) => p.Layout, delegate
			{
				RaisePropertyChangedEvent(GetPropertyName((GrowthDataViewModel x) => x.Ear));
			});
			configurationHolder.Add((ReflexGraphConfiguration p) => p.ProbeTone, delegate
			{
				RaisePropertyChangedEvent(GetPropertyName((GrowthDataViewModel x) => x.ProbeTone));
				UpdateData();
			});
			configurationHolder.Add((ReflexGraphConfiguration p) => p.GraphLayout, delegate
			{
				UpdateData();
			});
			this.dataProvider = dataProvider;
			// The session and design-time flag are read once here and are not refreshed later.
			dataProviderSession = dataProvider.Session;
			isDesignTimeFromDataProvider = dataProvider.IsDesignTime;
			// The properties are created after the handlers are registered, and their change
			// events go through the base class notifier.
			propertyFactory = new PropertyFactory<GrowthDataViewModel>(base.OnPropertyChangedEvent);
			propertyFactory.CreateProperty(SelectedChartPropertyName, out selectedChartProperty);
			propertyFactory.CreateProperty(DisplayReflexesPropertyName, out displayReflexesProperty, new List<ReflexThresholdTympanometry>());
			propertyFactory.CreateProperty(ViewModelsPropertyName, out viewModels, new ObservableCollection<ReflexChartViewModel>());
			propertyFactory.CreateProperty(ShowScrollButtonsPropertyName, out showScrollButtonsProperty, initialValue: true);
			RefreshReflexGraph = true;
		}

		public void UpdateData()
		{
			if (growthTest != null)
			{
				UpdateData(growthTest);
			}
		}

		public void UpdateData(ReflexGrowthTympanometry growth)
		{
			if (growth == null)
			{
				return;
			}
			IsTestFound = true;
			growthTest = growth;
			earProperty.Value = growth.Ear;
			probeToneProperty.Value = growth.ProbeTone;
			stimulusProperty.Value = growth.Activator;
			stimulusEarProperty.Value = growth.StimulusEarStatus;
			thresholdSeekProperty.Value = growth.ThresholdSeek;
			originalDeviceProperty.Value = growth.OriginatingDevice;
			// Header values come from the marked reflex, or from the growth test itself when no
			// reflex is marked.
			ReflexThresholdTympanometry markedReflex = growth.Reflexes.FirstOrDefault((ReflexThresholdTympanometry x) => x.Marked);
			base.UpdateData(markedReflex ?? growth);
			// The y-axis limits use the growth test's own limits when neither is NaN, then the
			// first reflex's limits, and otherwise the default reflex scale.
			ScaleRange scaleRange = new ScaleRange(Enumeration<YAxisScaleReflex>.DefaultValue.MinimumValue, Enumeration<YAxisScaleReflex>.DefaultValue.MaximumValue);
			ReflexThresholdTympanometry firstReflex = growth.Reflexes.FirstOrDefault();
			if (!double.IsNaN(growth.YAxisMinimum) && !double.IsNaN(growth.YAxisMaximum))
			{
				scaleRange = new ScaleRange(growth.YAxisMinimum, growth.YAxisMaximum);
			}
			else if (firstReflex != null && !double.IsNaN(firstReflex.YAxisMinimum) && !double.IsNaN(firstReflex.YAxisMaximum))
			{
				scaleRange = new ScaleRange(firstReflex.YAxisMinimum, firstReflex.YAxisMaximum);
			}
			// The bounds are put in order, so a scale of (5, -2) becomes the range -2..5.
			DoubleRange yAxisRange = new DoubleRange(Math.Min(scaleRange.Minimum, scaleRange.Maximum), Math.Max(scaleRange.Minimum, scaleRange.Maximum));
			ReflexGraphConfiguration reflexGraphConfiguration = configuration as ReflexGraphConfiguration;
			List<ReflexThresholdTympanometry> reflexes = growth.Reflexes.ToList();
			List<ReflexThresholdTympanometry> shownReflexes = new List<ReflexThresholdTympanometry>();
			// In design mode at most three reflexes are shown around the marked one. With 6
			// reflexes, a mark at index 3 shows 2..4, a mark at 0 shows 0..2, and no mark counts
			// as index 5 and shows 3..5. Lists under 4 are shown whole, and an empty list gives
			// the range 0..-1, so nothing is added.
			if (IsDesignMode)
			{
				int firstShownIndex;
				int lastShownIndex;
				if (reflexes.Count < 4)
				{
					firstShownIndex = 0;
					lastShownIndex = reflexes.Count - 1;
				}
				else
				{
					ReflexThresholdTympanometry markedInList = reflexes.FirstOrDefault((ReflexThresholdTympanometry x) => x.Marked);
					int markedIndex = ((markedInList != null) ? reflexes.IndexOf(markedInList) : (reflexes.Count - 1));
					if (markedIndex == 0)
					{
						firstShownIndex = 0;
						lastShownIndex = 2;
					}
					else if (markedIndex == reflexes.Count - 1)
					{
						firstShownIndex = markedIndex - 2;
						lastShownIndex = markedIndex;
					}
					else
					{
						firstShownIndex = markedIndex - 1;
						lastShownIndex = markedIndex + 1;
					}
				}
				for (int i = firstShownIndex; i <= lastShownIndex; i++)
				{
					shownReflexes.Add(reflexes.ElementAt(i));
				}
			}
			else
			{
				// Outside design mode every reflex is shown, in the same list instance built from
				// growth.Reflexes.
				shownReflexes = reflexes;
			}
			DisplayReflexes = shownReflexes;
			// The old charts are disposed and removed first, and the selection is cleared so it
			// never points at a disposed chart.
			foreach (ReflexChartViewModel viewModel in ViewModels)
			{
				viewModel?.Dispose();
			}
			ViewModels.Clear();
			SelectedChart = null;
			foreach (ReflexThresholdTympanometry item in shownReflexes)
			{
				// This writes the test's ear onto the test's own reflex objects. Each chart then
				// receives a copy.
				item.Ear = growth.Ear;
				ReflexThresholdTympanometry reflex = new ReflexThresholdTympanometry(item);
				ReflexChartViewModel reflexChartViewModel = new ReflexChartViewModel(reflexGraphConfiguration, IsDesignMode);
				// For Allegro data shown downward, the range is negated and swapped, so -2..5
				// becomes -5..2, and the chart is drawn inverted.
				if (Equals(growth.OriginatingDevice, TympanometerTypes.Allegro) && Equals(ReflexPolarityDisplayOption, ReflexPolarityOption.Downward))
				{
					double minimum = yAxisRange.Minimum;
					DoubleRange invertedYAxisRange = new DoubleRange(yAxisRange.Maximum * -1.0, minimum * -1.0);
					reflexChartViewModel.UpdateData(reflex, invertedYAxisRange, invertReflexGraph: true);
					// Each inverted range is disposed right after use. The shared range is
					// disposed once the loop ends.
					invertedYAxisRange.Dispose();
				}
				else
				{
					reflexChartViewModel.UpdateData(reflex, yAxisRange, invertReflexGraph: false);
				}
				ViewModels.Add(reflexChartViewModel);
			}
			yAxisRange.Dispose();
			ShowScrollButtons = ViewModels.Count > 3 && !IsDesignMode;
			// Each marked chart selects the chart after it, or itself when it is last. Because the
			// loop runs to the end, the last marked chart wins. With 4 charts, a mark at index 1
			// selects index 2 and a mark at index 3 selects index 3.
			for (int j = 0; j < ViewModels.Count; j++)
			{
				if (ViewModels[j].Marked)
				{
					ReflexChartViewModel selectedChart;
					if (ViewModels.Count - 1 <= j)
					{
						selectedChart = (SelectedChart = ViewModels[j]);
					}
					else
					{
						selectedChart = (SelectedChart = ViewModels[j + 1]);
					}
					SelectedChart = selectedChart;
				}
			}
			// For no-response or no-stimulus results this shows the deflection string. Otherwise
			// it shows the intensity followed by " HL".
			IntensityOrDeflection = ((IsNr || IsNs) ? ReflexDeflectionString : (Intensity + " HL"));
			if (IsNr || IsNs)
			{
				reflexDeflectionStringProperty.Value = immittanceProperty.Value.Moniker;
				// For a left or right ear on TympStarPro, unknown or Allegro data, the first
				// character of the ear's string form is appended after " - ".
				if ((Equals(Ear, Ear.Left) || Equals(Ear, Ear.Right)) && (Equals(originalDeviceProperty.Value, TympanometerTypes.TympStarPro) || Equals(originalDeviceProperty.Value, null) || Equals(OriginalDevice, TympanometerTypes.Allegro)))
				{
					reflexDeflectionStringProperty.Value = reflexDeflectionStringProperty.Value + " - " + Ear.ToString().Substring(0, 1);
				}
				// When nothing is selected, the last chart is taken, or none when there are no
				// charts.
				SelectedChart = SelectedChart ?? ViewModels.LastOrDefault();
			}
		}

		/// <summary>
		/// This refreshes only the chart at the threshold's position in DisplayReflexes. A
		/// threshold not found there (-1) or past the last chart is ignored, and a null range is
		/// passed. The lookup matches against the test's own reflex objects, not the copies held by
		/// the charts.
		/// </summary>
		public override void UpdateData(ReflexThresholdTympanometry threshold)
		{
			base.UpdateData(threshold);
			IsTestFound = true;
			int chartIndex = DisplayReflexes.IndexOf(threshold);
			if (chartIndex >= 0 && chartIndex <= ViewModels.Count - 1)
			{
				ViewModels[chartIndex].UpdateData(threshold, null, invertReflexGraph: false);
			}
		}

		/// <summary>
		/// This resets the header to fixed defaults. Ear and probe tone come from the
		/// configuration, so the view still reflects the current layout.
		/// </summary>
		public override void UpdateNoMatchingData()
		{
			IsTested = false;
			IsTestFound = false;
			earProperty.Value = configuration.Layout;
			probeToneProperty.Value = configuration.ProbeTone;
			stimulusProperty.Value = Stimulus.Tone1000Hz;
			stimulusEarProperty.Value = StimulusEarStatus.Ipsilateral;
			thresholdSeekProperty.Value = OnOff.Off;
			originalDeviceProperty.Value = TympanometerTypes.TympStarPro;
			IntensityOrDeflection = Resources.dBHLPhrase;
			immittanceProperty.Value = AdmittanceStatus.Y;
			reflexDeflectionStringProperty.Value = Resources.NoDataPhrase;
			// The backing field is replaced without raising a change event, so listeners notified
			// with the dB HL phrase above see the no-data phrase only on a later read.
			intensityOrDeflection = Resources.NoDataPhrase;
			pressureProperty.Value = new Pressure(0);
			base.UpdateNoMatchingData();
		}

		private static string GetPropertyName(Expression<Func<GrowthDataViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// Charts are disposed but left in the collection, then the property factory and the base
		/// class are disposed.
		/// </summary>
		public override void Dispose()
		{
			foreach (ReflexChartViewModel viewModel in ViewModels)
			{
				viewModel?.Dispose();
			}
			propertyFactory.Dispose();
			base.Dispose();
		}
	}
}
