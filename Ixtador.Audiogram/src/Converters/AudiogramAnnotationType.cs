/*
 * Names the two audiogram annotation kinds: grid lines and ticks.
 */
namespace Ixtador.Audiogram.Converters
{
    #region Enums
    public enum AudiogramAnnotationType
    {
        GridLine,
        Tick
    }
    #endregion Enums
}
