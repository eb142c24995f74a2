/*
 * Threshold results in which Heard is 0, the default value, and the side-specific Heard variants
 * are 3 to 5.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum ThresholdStatus
    {
        Undefined = -1,
        Heard = 0,
        NotHeard = 1,
        NoReaction = 2,
        HeardCenter = 3,
        HeardRight = 4,
        HeardLeft = 5,
        CouldNotTest = 6,
        DidNotTest = 7
    }
}
