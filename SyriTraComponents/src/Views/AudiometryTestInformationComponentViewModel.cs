/*
 * Sets up the test-information report block for audiometry. It passes the default information type
 * to the base class, then picks the first test the data provider yields among sound audiometry,
 * speech, classification and noise monitoring, and sets the header to the audiometer phrase from
 * resources.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.SyriTra.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views;

namespace ValbeLia.SyriTra.Views
{
    public class AudiometryTestInformationComponentViewModel : TestInformationComponentViewModel
    {
        public AudiometryTestInformationComponentViewModel(IReportComponentConfiguration componentConfiguration,
                                                           TestInformationConfiguration configuration,
                                                           IDataProvider dataProvider)
            : base(componentConfiguration, configuration, dataProvider, TestInformationType.Default)
        {
            // Takes the first non-null result in that order: if there is no sound audiometry but
            // speech exists, speech is used; if none is found, `Principal` ends up null.
            testHolder.Principal = GetTest<SoundAudiometry>(dataProvider) ??
                                   (GetTest<Speech>(dataProvider) ??
                                   (GetTest<AudiometryClassification>(dataProvider) ??
                                   GetTest<NoiseMonitoring>(dataProvider)));

            testInformationConfiguration.Header = Properties.Resources.AudiometerTestInformationPhrase;
        }
    }
}
