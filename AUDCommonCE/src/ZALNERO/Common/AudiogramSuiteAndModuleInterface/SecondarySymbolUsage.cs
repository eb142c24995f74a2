/*
 * Whether a secondary symbol is used and, if it is used, whether it is hidden.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum SecondarySymbolUsage
    {
        DontUseSecondary = 0,
        UseSecondary = 1,
        UsingSecondaryButHideIt = 2,
    }
}
