namespace IXTADOR.Common
{
    public enum EarSide
    {
        None,
        Left,
        Right,
        Both,
        // The remote commands' name for both ears.
        LeftRightTogether = Both,
        Undefined
    }
}
