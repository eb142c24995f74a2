using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    public class PatientDemographicsViewModel
    {
        private readonly IPatientDemographics patientDemographics;

        public PatientDemographicsViewModel(IPatientDemographics patientDemographics)
        {
            // Demographics are mandatory, and the patient id label is looked up once at
            // construction.
            this.patientDemographics = ArgumentUtil.VerifyMandatoryArgument(patientDemographics, "patientDemographics");
            PatientIdLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.PatientId).Label;
        }

        public string PatientIdLabel { get; private set; }

        public IPatientDemographics PatientDemographics => patientDemographics;

        /// <summary>
        /// Last name first, for example LastName "Doe" and FirstName "Jane" give "Doe, Jane".
        /// </summary>
        public string FormattedName => string.Format("{0}, {1}", patientDemographics.LastName, patientDemographics.FirstName);

        /// <summary>
        /// Empty by default; subclasses override this to supply a device name.
        /// </summary>
        public virtual string OnDeviceDisplayName => string.Empty;
    }
}
