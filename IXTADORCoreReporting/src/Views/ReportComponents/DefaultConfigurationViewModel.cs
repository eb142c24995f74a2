/*
 * Configuration view model for a component type that has no items: it shows a header and never
 * reports or saves changes.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class DefaultConfigurationViewModel : ViewModel, IReportComponentConfigurationViewModel
    {
        private IReportComponentType componentType;
        private const string Properties = "Properties";

        public DefaultConfigurationViewModel(IReportComponentType componentType)
        {
            this.componentType = componentType;
        }

        /// <summary>
        /// A DefaultHeader of "Chart" gives "Chart Properties".
        /// </summary>
        public string Header => componentType.DefaultHeader + " " + Properties;

        public void SaveChanges()
        {
        }

        public bool IsChanged()
        {
            return false;
        }

        public void ResetIsChanged()
        {
        }

        public bool HasConfigurationItems => false;
    }
}
