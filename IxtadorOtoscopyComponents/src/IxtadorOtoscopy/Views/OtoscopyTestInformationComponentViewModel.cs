/*
 * Specializes the shared test-information view model for otoscopy: it passes the Otoscopy
 * information type to the base, then binds the session's otoscopy test and sets the header text.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorOtoscopy.Properties;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;

using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorOtoscopy.Views {
    /// <summary>
    /// Derives from test information so that it can populate the Otoscopy test information
    /// </summary>
    public class OtoscopyTestInformationComponentViewModel : TestInformationComponentViewModel
    {
        public OtoscopyTestInformationComponentViewModel(
			IReportComponentConfiguration componentConfiguration,
            TestInformationConfiguration configuration,
            IDataProvider dataProvider)
				: base(componentConfiguration, configuration, dataProvider, TestInformationType.Otoscopy)
        {
			// Runs after the base constructor has finished, so the inherited testHolder and
			// testInformationConfiguration fields can be used here.
			testHolder.Principal = GetTest<Otoscopy>(dataProvider);
			// The header comes from the otoscopy resource phrase and is written into the shared
			// configuration object passed in.
			testInformationConfiguration.Header = Resource.OtoscopyTestInformationPhrase;
        }
    }
}
