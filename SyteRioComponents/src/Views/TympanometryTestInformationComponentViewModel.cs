/*
 * Builds the tympanometry test-information report component: the base is set up for the
 * Tympanometry type, then this constructor loads the tympanometry test from the data provider into
 * the inherited testHolder and replaces the configuration's Header with a localized phrase.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.SyteRio.Properties;

namespace ValbeLia.SyteRio.Views
{
    public class TympanometryTestInformationComponentViewModel : TestInformationComponentViewModel
    {
        public TympanometryTestInformationComponentViewModel(
            ValbeLia.IxtadorCore.Interfaces.IReportComponentConfiguration componentConfiguration,
            TestInformationConfiguration configuration, IDataProvider dataProvider)
            : base(componentConfiguration, configuration, dataProvider, TestInformationType.Tympanometry)
        {
           
            testHolder.Principal = GetTest<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry>(dataProvider);

            configuration.Header = Resources.TympanometryTestInformationPhrase;
        }
    }
}
