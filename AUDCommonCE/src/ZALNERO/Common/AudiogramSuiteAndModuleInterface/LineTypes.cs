/*
 * Line styles Solid, Dashed, Dotted and None, numbered 0 to 3.
 */
namespace ZALNERO.Common.AudiogramSuiteAndModuleInterface
{
    public enum LineTypes
    {
        Solid = 0, Dashed = 1, Dotted = 2, None = 3
    }
}
