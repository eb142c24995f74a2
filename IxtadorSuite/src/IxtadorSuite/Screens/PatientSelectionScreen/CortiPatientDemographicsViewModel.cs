/*
 * Shows a patient on a device by two configured identifiers. The constructor reads the Corti
 * configuration's two identifier field keys, resolves each to a field name, and converts the
 * wrapped demographics into a DisplayName once. OnDeviceDisplayName then returns that object's
 * text instead of the base class's empty string.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    public class CortiPatientDemographicsViewModel : PatientDemographicsViewModel
    {
        public CortiPatientDemographicsViewModel(IPatientDemographics patientDemographics)
            : base(patientDemographics)
        {
            // Built once, so later configuration changes don't reach an existing instance.
            DisplayName = CreateDisplayName();
        }

        public IDisplayName DisplayName { get; }

        public override string OnDeviceDisplayName => DisplayName.ToString();

        private IDisplayName CreateDisplayName()
        {
            ICortiConfiguration config = Configuration.Instance.CortiConfiguration;
            FieldNames fieldName1 = CortiConfiguration.GetIdentifierFieldNames(config.Identifier1FieldKey);
            FieldNames fieldName2 = CortiConfiguration.GetIdentifierFieldNames(config.Identifier2FieldKey);

            return new DisplayName
            {
                Identifier1 = CortiIdentifierConverter.PatientToIdentifier(PatientDemographics, fieldName1.Key),
                Identifier2 = CortiIdentifierConverter.PatientToIdentifier(PatientDemographics, fieldName2.Key)
            };
        }
    }
}
