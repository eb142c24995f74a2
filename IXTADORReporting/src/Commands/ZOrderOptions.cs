/*
 * Four stacking-order moves: to either extreme, or one step forward or back.
 */
namespace ValbeLia.BrisaLor.Commands
{
    public enum ZOrderOptions
    {
        BringToFront,
        BringForward,
        SendToBack,
        SendBackward
    }
}
