/*
 * Three dimension choices: height alone, width alone, or both; defaults to Height.
 */
namespace ValbeLia.BrisaLor.Commands
{
    public enum SameSizeOptions
    {
        Height,
        Width,
        Both
    }
}
