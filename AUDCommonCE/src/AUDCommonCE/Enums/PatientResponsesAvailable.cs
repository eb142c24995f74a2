/*
 * Numbers of available patient responses, zero to two, as values 0 to 2.
 */
namespace AUDCommonCE.Enums
{
    public enum PatientResponsesAvailable
    {
        Zero = 0,
        One = 1,
        Two = 2,

    }
}
