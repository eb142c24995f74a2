/*
 * Gives read-only access to a component's PatientInformationConfiguration, with no setter to
 * replace it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IPatientInformationComponent
    {
        PatientInformationConfiguration Configuration
        {
            get;
        }
    }
}
