/*
 * FineHz modes from -1 to 13. The values do not follow fraction size: FineHz1X48 is 5, but
 * FineHz1X2 is 6.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum FineHzMode
    {
        Undefined = -1,
        FineHzStandard = 0, FineHz1X3 = 1, FineHz1X6 = 2,
        FineHz1X12 = 3, FineHz1X24 = 4, FineHz1X48 = 5,
        FineHz1X2 = 6, FineHz1X4 = 7, FineHz1X8 = 8,
        FineHz1X16 = 9, FineHz1X32 = 10, FineHz1X64 = 11,
        FineHzSingleHz = 12, FineHzMusicalKeyboardForFun = 13,
    }
}
