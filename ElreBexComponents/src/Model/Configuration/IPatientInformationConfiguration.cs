/*
 * Holds one read-write PatientInformationOptions set for patient details.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IPatientInformationConfiguration
    {
        PatientInformationOptions PatientInformationOptions
        {
            get;
            set;
        }
    }
}
