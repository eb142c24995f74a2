/*
 * Chooses a scatter point's WPF data template by looking up its template name in the application's
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using ValbeLia.IxtadorSuiteCore.Source.Graphing;

namespace ValbeLia.IxtadorSuiteCore.Graphing
{
	public class ScatterPointTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			AudiometryScatterPoint audiometryScatterPoint = (AudiometryScatterPoint)item;
			// A null item, a null name, a missing key or a resource that isn't a DataTemplate all
			// give null.
			return (audiometryScatterPoint?.DataTemplateName != null ? Application.Current.TryFindResource(audiometryScatterPoint.DataTemplateName) : null) as DataTemplate;
		}
	}
}
