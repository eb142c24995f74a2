using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
	/// <summary>
	/// View Model for the bar chart that displays the SNR
	/// </summary>
	public class BarChartViewModel : ChartViewModel
	{
		#region Data members

		public static readonly string PassFrequenciesEnabledPropertyName = GetPropertyName(x => x.PassFrequenciesEnabled);

		#endregion

		#region Data properties

		/// <summary>
		/// Indicates whether the points
		/// representing the pass limit should be enabled
		/// </summary>
		private Property<bool> passFrequenciesEnabledProperty;

		/// <summary>
		/// Collection of snr points
		/// </summary>
		private ObservableCollection<ResultPoint> snrPoints;

		/// <summary>
		/// The property factory for this View Model
		/// </summary>
		private PropertyFactory<BarChartViewModel> propertyFactory;

		#endregion Data properties

		#region Constructor

		public BarChartViewModel()
		{
			propertyFactory = new PropertyFactory<BarChartViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(PassFrequenciesEnabledPropertyName, out passFrequenciesEnabledProperty, false);
			snrPoints = new ObservableCollection<ResultPoint>();
		}

		#endregion Constructor

		#region Bound properties

		/// <summary>
		/// Gets the collection of points represented on the graph
		/// </summary>
		public ObservableCollection<ResultPoint> SnrPoints
		{
			get { return snrPoints; }
		}

		/// <summary>
		/// Gets or sets whether the point representing the pass limit
		/// should be enabled
		/// </summary>
		public bool PassFrequenciesEnabled
		{
			get { return passFrequenciesEnabledProperty.Value; }
			private set
			{
				passFrequenciesEnabledProperty.Value = value;

				// This only ever collapses the legend when the pass markers are turned off. It
				// never makes the legend visible again.
				if (LegendVisibility == Visibility.Visible && !value)
				{
					LegendVisibility = Visibility.Collapsed;
				}
			}
		}

		#endregion

		#region Public methods

		public static string GetPropertyName(Expression<Func<BarChartViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		public override void Update(IOAEScreenerTest test)
		{
			// The base call sets Ear before the chart-specific values are filled in.
			base.Update(test);
			// Pass markers need both PassFrequencies and PassSNR to be positive. For example,
			// PassSNR 6 with PassFrequencies 0 gives false, so there are no markers and no legend.
			// The assignment goes through the setter, so it can also collapse the legend.
			var belowPassLimit = PassFrequenciesEnabled = test.PassFrequencies > 0 && test.PassSNR > 0;

			// The dB axis is fixed at 0 to 30 with a tick every 5, which gives seven labels: 0, 5,
			// and so on up to 30.
			YAxisRange = new DoubleRange(0, 30);
			YAxisMajorTickInterval = 5;
			YAxisLabel = Resources.DbPhrase;
			Title = Resources.OAEBarChartTitle;

			// Populate the list of frequency points used to
			// represent the pass limit on the graph
			PassPoints.Clear();
			if (belowPassLimit)
			{
				foreach (var frequency in test.FrequencyLabels)
				{
					// Each frequency label gets one marker, and every marker is at the same
					// PassSNR height.
					PassPoints.Add(new FrequencyPoint(frequency.Label, test.PassSNR));
				}
			}

			// The collections are cleared and refilled rather than replaced, so bound views keep
			// the same instances.
			snrPoints.Clear();
			foreach (var data in test.TestDataList)
			{
				// An SNR of NaN is plotted as a bar of height 0.
				snrPoints.Add(new ResultPoint(data.FrequencyLabel, (Double.IsNaN(data.SNR) ? 0 : data.SNR), data.Result, belowPassLimit));
			}
		}
		public override void Dispose()
		{
			snrPoints.Clear();
			propertyFactory.Dispose();
			base.Dispose();
		}
		#endregion
	}
}
