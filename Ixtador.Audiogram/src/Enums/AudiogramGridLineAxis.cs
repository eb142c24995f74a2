namespace Ixtador.Audiogram.Enums
{
    //Sequence can be important in enums, so order is:
    //Top and Bottom
    //Left and Right
    public enum AudiogramGridLineAxis
    {
        /// <summary>
        /// Horizontal axes come first and vertical ones second. Code may depend on these ordinal
        /// values, so keep the order.
        /// </summary>
        Top,
        Bottom,
        Left,
        Right
    }
}
