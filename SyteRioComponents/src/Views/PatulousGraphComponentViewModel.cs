/*
 * Wraps an EtfPatulousVariableGraphListViewModel as a report component. The constructor builds the
 * list from the configuration, data provider, size and design flag. Resize notices are passed on
 * to the list, and disposal releases it after the base component.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyteRio.Views
{
    public class PatulousGraphComponentViewModel : ReportComponentViewModel
    {
        public PatulousGraphComponentViewModel(PatulousEtfConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode)
        {
            // Both arguments go through ArgumentUtil checks before they are handed on to the graph
            // list.
            ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            EtfPatulousVariableGraphListViewModel = new EtfPatulousVariableGraphListViewModel(configuration, dataProvider, size, designMode);
        }

        public EtfPatulousVariableGraphListViewModel EtfPatulousVariableGraphListViewModel { get; set; }

        /// <summary>
        /// Called when GraphComponent resizes - this lets graph rendering catch up to new size
        /// </summary>
        public override void OnResizeEnded(Size newSize)
        {
            EtfPatulousVariableGraphListViewModel.OnResizeEnded(newSize);
        }

        public override void Dispose()
        {
            base.Dispose();

            // The null-conditional skips disposal when the public setter has replaced the list
            // with null.
            EtfPatulousVariableGraphListViewModel?.Dispose();
        }
    }
}
