/*
 * Holds the configuration and report component type shown while a template component is being
 * dragged, with a header that comes from the type's default header rather than from the
 * configuration.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.BrisaLor.Properties;

namespace ValbeLia.BrisaLor.Views
{
    public class TemplateComponentDragVisualViewModel : ViewModel
    {
        public TemplateComponentDragVisualViewModel(TemplateComponentConfiguration configuration, IReportComponentType reportComponentType)
        {
            ReportComponentType = reportComponentType;
            Configuration = configuration;
        }

        public TemplateComponentConfiguration Configuration { get; set; }

        public IReportComponentType ReportComponentType { get; set; }

        public string Header { get { return ReportComponentType.DefaultHeader; } }
    }
}
