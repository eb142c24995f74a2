/*
 * Carries the data points and drawing settings for one chart line, plus a helper that gets a
 * property name from a lambda.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Media;
	using global::Telerik.Charting;

	/// <summary>
	/// TympanometryChartLine class
	/// </summary>
	public class TympanometryChartLine
	{
		public static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<TympanometryChartLine, object>> propertyExpression)
		{
			return IxtadorCore.Util.TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// A plain auto-property, so replacing the collection raises no notification, while adds
		/// and removes inside it raise collection-changed events.
		/// </summary>
		public ObservableCollection<ScatterDataPoint> DataPointCollection
		{
			get;
			set;
		}

		public Style LineStyle
		{
			get;
			set;
		}

		public Brush LineStroke
		{
			get;
			set;
		}

		public double LineStrokeThickness
		{
			get;
			set;
		}

		public DoubleCollection LineDashArray
		{
			get;
			set;
		}
	}
}
