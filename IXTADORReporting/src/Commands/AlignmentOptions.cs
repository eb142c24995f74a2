/*
 * Six alignment choices, vertical first, then horizontal; an unset value defaults to Top.
 */
namespace ValbeLia.BrisaLor.Commands
{
    public enum AlignmentOptions
    {
        Top,
        Middle,
        Bottom,
        Left,
        Center,
        Right
    }
}
