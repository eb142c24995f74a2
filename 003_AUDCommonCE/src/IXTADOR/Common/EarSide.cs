namespace IXTADOR.Common
{
    public enum EarSide
    {
        None,
        Left,
        Right,
        Both,
        LeftRightTogether,
        Undefined
    }
}
