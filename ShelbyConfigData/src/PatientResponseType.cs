/*
 * Response count read by GetPatientResponseType, which flags Zero as a configuration problem.
 */
namespace ShelbyConfigData
{
    public enum PatientResponseType
    {
        Zero,
        One,
        Two,
    }
}
