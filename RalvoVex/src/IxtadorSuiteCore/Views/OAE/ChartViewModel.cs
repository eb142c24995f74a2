/*
 * Holds the axis, title, ear, legend and size settings shared by the OAE charts as
 * change-notifying properties, plus the PassPoints collection of pass-limit cut-off points. Each
 * setting is registered with a property factory in the constructor. Update copies the ear from the
 * test, and a derived chart such as BarChartViewModel extends Update to fill in the axis range,
 * labels, title and pass points. Dispose releases the base view model, the factory and the pass
 * points in that order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
	/// <summary>
	/// Base View Model for the OAE charts
	/// </summary>
	public abstract class ChartViewModel :
		ViewModel
	{
		#region Data members

		/// <summary>
		/// Property names are read from lambda expressions through TypeUtil, so each string follows
		/// a rename of its property; the factory registers each property under this name.
		/// </summary>
		public static readonly string XAxisLabelPropertyName = GetPropertyName(x => x.XAxisLabel);
		private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);
		private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);
		private static readonly string YAxisMajorTickIntervalPropertyName = GetPropertyName(x => x.YAxisMajorTickInterval);
		private static readonly string TitlePropertyName = GetPropertyName(x => x.Title);
		public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
		private static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);

		public static string LegendVisibilityPropertyName = GetPropertyName(x => x.LegendVisibility);

		public static string MinHeightPropertyName = GetPropertyName(x => x.MinHeight);

		#endregion

		#region Data properties

		protected readonly Property<string> xAxisLabelProperty;
		private readonly Property<DoubleRange> yAxisRangeProperty;
		private readonly Property<string> yAxisLabelProperty;
		private Property<double> yAxisMajorTickIntervalProperty;
		private Property<string> titleProperty;
		private readonly Property<Ear> earProperty;
		private readonly Property<bool> dummyTriggerProperty;

		/// <summary>
		/// Collection of points that represent the cut-off frequencies for
		/// pass/refer determination
		/// </summary>
		private ObservableCollection<FrequencyPoint> passPoints;

		/// <summary>
		/// Indicates whether the legend should be visible or hidden
		/// </summary>
		private Property<Visibility> legendVisiblityProperty;

		private Property<double> minHeightProperty;

		/// <summary>
		/// The property factory for this View Model
		/// </summary>
		private PropertyFactory<ChartViewModel> propertyFactory;

		#endregion Data properties

		#region Constructor

		protected ChartViewModel()
		{
			// The factory is given OnPropertyChangedEvent, the callback through which the
			// properties it creates report their changes, so it must exist before any
			// CreateProperty call.
			propertyFactory = new PropertyFactory<ChartViewModel>(OnPropertyChangedEvent);

			// Only the X-axis label, legend visibility and minimum height get explicit starting
			// values here (the kHz phrase, Visible and 200); the others keep the factory's
			// defaults until a derived Update sets them.
			propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty, Resources.KHzPhrase);
			propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty);
			propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty);
			propertyFactory.CreateProperty(YAxisMajorTickIntervalPropertyName, out yAxisMajorTickIntervalProperty);
			propertyFactory.CreateProperty(TitlePropertyName, out titleProperty);
			// DummyTrigger is registered, but the class exposes only a getter for it, so nothing
			// in this class assigns it a value.
			propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);
			propertyFactory.CreateProperty(EarPropertyName, out earProperty);
			propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisiblityProperty, Visibility.Visible);
			propertyFactory.CreateProperty(MinHeightPropertyName, out minHeightProperty, 200.00);

			passPoints = new ObservableCollection<FrequencyPoint>();
		}

		#endregion Constructor

		#region Bound properties

		/// <summary>
		/// Not set in this class; BarChartViewModel.Update assigns a range of 0 to 30 with a major
		/// tick every 5.
		/// </summary>
		public DoubleRange YAxisRange
		{
			get { return yAxisRangeProperty.Value; }
			set { yAxisRangeProperty.Value = value; }
		}

		public double YAxisMajorTickInterval
		{
			get { return yAxisMajorTickIntervalProperty.Value; }
			set { yAxisMajorTickIntervalProperty.Value = value; }
		}

		public Ear Ear
		{
			get { return earProperty.Value; }
			set { earProperty.Value = value; }
		}

		public bool DummyTrigger
		{
			get { return dummyTriggerProperty.Value; }
		}

		public string Title
		{
			get { return titleProperty.Value; }
			set { titleProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the label for the X-Axis
		/// </summary>
		public string XAxisLabel
		{
			get { return xAxisLabelProperty.Value; }
			set { xAxisLabelProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the label for the Y-Axis
		/// </summary>
		public string YAxisLabel
		{
			get { return yAxisLabelProperty.Value; }
			set { yAxisLabelProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the visibility setting for the legend
		/// </summary>
		public Visibility LegendVisibility
		{
			// BarChartViewModel collapses the legend when pass frequencies become disabled, and
			// nothing in this class sets it back to Visible.
			get { return legendVisiblityProperty.Value; }
			set { legendVisiblityProperty.Value = value; }
		}

		public double MinHeight
		{
			get { return minHeightProperty.Value; }
			set { minHeightProperty.Value = value; }
		}

		/// <summary>
		/// Gets the collection of points that represent the cut-off frequencies for
		/// pass/refer determination
		/// </summary>
		public ObservableCollection<FrequencyPoint> PassPoints
		{
			// The collection instance never changes, so bindings can hold on to it; derived charts
			// clear and refill it instead of replacing it.
			get { return passPoints; }
		}

		#endregion

		#region Public methods

		public static string GetPropertyName(Expression<Func<ChartViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// Base step for each new test: only the ear is copied here, and BarChartViewModel calls
		/// this before it sets its own axis, title and point data.
		/// </summary>
		public virtual void Update(IOAEScreenerTest test)
		{
			Ear = test.Ear;
		}

		public override void Dispose()
		{
			// The base view model is released first, then the properties created by the factory,
			// and finally the pass points are emptied.
			base.Dispose();
			propertyFactory.Dispose();
			passPoints.Clear();
		}

		#endregion
	}
}
