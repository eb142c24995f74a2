/*
 * Holds a graphic both as raw image bytes and as a WPF ImageSource, each settable on its own; the
 * interface does not tie them together.
 */
using System.Windows.Media;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IGraphicComponent
    {
        byte[] GraphicRawImage
        {
            get;
            set;
        }

        ImageSource Image
        {
            get;
            set;
        }
    }
}
