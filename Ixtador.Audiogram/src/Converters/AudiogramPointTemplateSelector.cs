using System.Linq;
using Telerik.Windows.Controls.ChartView;

namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Selects the appropriate data template for a given <see cref="ScatterDataPoint"/>.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.DataTemplateSelector" />
    public class AudiogramPointTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the resource resolver.
        /// </summary>
        /// <value>
        /// The resource resolver.
        /// </value>
        public IApplicationResourceResolver ResourceResolver { get; set; } = new ApplicationResourceResolver();

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.
        /// </returns>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Items that are not scatter points, or whose data item is not an
            // AudiogramSeriesPoint, end up with a null symbol name and so a null template.
            var scatterDataPoint = item as Telerik.Charting.ScatterDataPoint;

            var dataItem = (scatterDataPoint as Telerik.Charting.DataPoint)?.DataItem;

            return AudiogramPointTemplateSelectorHelper.GetDataTemplate(ResourceResolver, (dataItem as Ixtador.Audiogram.Models.AudiogramSeriesPoint)?.SymbolTemplateName);

        }
    }

    /// <summary>
    /// Contains helper methods for selecting data point templates for an <see cref="AudiogramPointTemplateSelector"/>.
    /// </summary>
    public static class AudiogramPointTemplateSelectorHelper
    {
        /// <summary>
        /// The audiogram point template key.
        /// </summary>
        public const string DefaultAudiogramPointTemplateKey = @"AudiogramPointDataTemplate";

        /// <summary>
        /// The audiogram point template key.
        /// </summary>
        public const string ContentPresenterAudiogramPointTemplateKey = @"AudiogramPointImageTemplate";

        /// <summary>
        /// The list of names of the point templates that use a content presenter.
        /// </summary>
        /// <remarks>
        /// This is necessary because we can not vector previous versions of our masked speaker images.
        /// So, instead we are opting to use an image ourselves.
        /// </remarks>
        public static readonly string[] ImageTemplateNames = {
            @"WeberLeftIcon",
            @"WeberRightIcon",
            @"WeberBothIcon",
            @"WeberNrIcon"
        };

        /// <summary>
        /// Allows consumers to override the default data template name by assigning it a value. This can be used in case custom data points templates are used or
        /// other additional templates must be added.
        /// </summary>
        public static string OverrideDefaultAudiogramPointTemplateKey;

        /// <summary>
        /// Allows consumers to override the content presenter data template name by assigning it a value. This can be used in case custom data points templates are used or
        /// other additional templates must be added.
        /// </summary>
        public static string OverrideContentPresenterAudiogramPointTemplateKey;

        /// <summary>
        /// Gets the name of the data template by symbol template name.
        /// </summary>
        /// <param name="symbolTemplateName">Name of the symbol template.</param>
        /// <returns>System.String.</returns>
        public static string GetDataTemplateName(string symbolTemplateName)
        {
            // A null symbol name yields a null key. Names in ImageTemplateNames use the image
            // template; all others use the vector template. A non-null override key replaces the
            // built-in key.
            return symbolTemplateName == null
                ? null
                : (ImageTemplateNames.Contains(symbolTemplateName)
                    ? OverrideContentPresenterAudiogramPointTemplateKey ?? ContentPresenterAudiogramPointTemplateKey
                    : OverrideDefaultAudiogramPointTemplateKey ?? DefaultAudiogramPointTemplateKey);

        }

        /// <summary>
        /// Retrieves the data template by symbol template name.
        /// </summary>
        /// <param name="resourceResolver">The application resource locator.</param>
        /// <param name="symbolTemplateName">Name of the symbolTemplateName.</param>
        /// <returns>The resource found in application resource dictionary or null if such resource is not present..</returns>
        public static System.Windows.DataTemplate GetDataTemplate(IApplicationResourceResolver resourceResolver, string symbolTemplateName)
        {
            var templateKey = GetDataTemplateName(symbolTemplateName);

            // A null key, or a missing resource, gives null here, leaving the point without a
            // template.
            return resourceResolver.TryFindResource(templateKey) as System.Windows.DataTemplate;
        }
    }

    public class ApplicationResourceResolver : IApplicationResourceResolver
    {
        public object TryFindResource(string resourceName)
        {
            try
            {
                // Any exception, for example when there is no current application, is swallowed
                // and reported as a missing resource.
                return System.Windows.Application.Current.TryFindResource(resourceName);
            }
            catch
            {
                return null;
            }
        }
    }
}
