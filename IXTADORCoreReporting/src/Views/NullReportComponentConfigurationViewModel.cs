/*
 * Null-object configuration view model that carries only a header: saving and resetting do
 * nothing, it never reports a change, and it declares no configuration items.
 */
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class NullReportComponentConfigurationViewModel : IReportComponentConfigurationViewModel
    {
        private string configurationHeader;
        public NullReportComponentConfigurationViewModel(string configurationHeader)
        {
            this.configurationHeader = configurationHeader;
        }

        /// <summary>
        /// Returns the header exactly as passed to the constructor, null included.
        /// </summary>
        public string Header => configurationHeader;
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
