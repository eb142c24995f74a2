/*
 * Builds WPF routed commands named from an expression, and converts a WPF bitmap into a
 * System.Drawing image. The command helpers return null when no owner type is given, and the
 * converter returns null for a null bitmap.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace ValbeLia.IxtadorCore.Util
{
  public static class GuiUtil
  {
    public static RoutedUICommand CreateRoutedUICommand(this Type type, string name)
    {
      // The same name serves as both the display text and the command name.
      return type == null ? null : new RoutedUICommand(name, name, type);
    }
    public static RoutedUICommand CreateRoutedUICommand<T>(this Type type, Expression<Func<T>> e)
    {
      if (type == null) return null;
      var name = TypeUtil.GetName(e);
      return new RoutedUICommand(name, name, type);
    }
   
    public static RoutedCommand CreateRoutedCommand<T>(this Type type, Expression<Func<T>> e)
    {
      return type == null ? null : new RoutedCommand(TypeUtil.GetName(e), type);
    }

    public static Image ToImage(BitmapSource bitmapSource)
    {
      if (bitmapSource == null) return null;

      // The bitmap is encoded as PNG into memory and then decoded with GDI+, so no pixels are lost
      // between the two image models.
      var encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
      using (var outStream = new MemoryStream())
      {
        encoder.Save(outStream);
        using (var streamImage = Image.FromStream(outStream))
          return new System.Drawing.Bitmap(streamImage); // Copy so the result outlives the memory stream.
      }
    }
  }
}
