/*
 * Adds nothing to its base test-information view model except fixing the test information type to
 * OAE. The report component configuration, the test information configuration and the data
 * provider pass unchanged to the base constructor.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views;

namespace ValbeLia.AlriNex.Views
{
    /// <summary>
    /// Test information of the session's OAE screener test.
    /// </summary>
    public class OaeTestInformationComponentViewModel : TestInformationComponentViewModel
    {
        public OaeTestInformationComponentViewModel(IReportComponentConfiguration componentConfiguration,
            TestInformationConfiguration configuration, IDataProvider dataProvider)
            : base(componentConfiguration, configuration, dataProvider, TestInformationType.OAE)
        {
        }
    }
}
