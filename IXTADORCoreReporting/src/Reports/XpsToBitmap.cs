/*
 * Renders each page of an XPS file to a 300 dpi bitmap and writes it as TIFF or JPEG next to the
 * source file. The method opens the package read-only, walks its fixed document sequence page by
 * page, and names each image from the XPS file name plus the format key. Failures are logged and
 * rethrown.
 */
using ValbeLia.IxtadorCore.Configurations;
using NLog;
using System;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
  public static class XpsToBitmap
  {
    #region Private Members
    private static readonly Type ClassType = typeof(XpsToBitmap);
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    #endregion

    public static void SaveXpsToImage(string xpsFileName, ReportFileFormats fileFormat)
    {
      try
      {
        using (var xpsDoc = new XpsDocument(xpsFileName, FileAccess.Read))
        {
          var fds = xpsDoc.GetFixedDocumentSequence();
          var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(xpsFileName);
          var directoryName = Path.GetDirectoryName(xpsFileName);

          // A null directory or name ends the call with only a warning, so no image is written and
          // no exception reaches the caller.
          if (fileNameWithoutExtension == null || directoryName == null)
          {
            Logger.Warn("Path or Filename is null");
            return;
          }

          // Pixel size is page size divided by 0.32; a 816 by 1056 page gives 2550 by 3300 pixels
          // at 300 dpi.
          double renderedScale = 0.32;
          for (int i = 0; i < fds.DocumentPaginator.PageCount; ++i)
          {
            // Each page is disposed once its image is saved, so only one page visual is held at a
            // time.
            using (DocumentPage page = fds.DocumentPaginator.GetPage(i))
            {
              var renderTargetBitmap = new RenderTargetBitmap(
                (int)(page.Size.Width / renderedScale),
                (int)(page.Size.Height / renderedScale),
                300,
                300,
                PixelFormats.Default);
              renderTargetBitmap.Render(page.Visual);

              BitmapEncoder enc;
              if (Equals(fileFormat, ReportFileFormats.Tiff))
              {
                enc = new TiffBitmapEncoder();
              }
              else
              {
                // Any format other than TIFF is written as JPEG.
                enc = new JpegBitmapEncoder();
              }

              enc.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
              MemoryUtil.ForceGarbageCollection();
              var path = Path.Combine(directoryName, fileNameWithoutExtension);
              // A single page keeps the plain name; several pages get ".Page1", ".Page2" and so
              // on.
              string index = fds.DocumentPaginator.PageCount > 1 ? ".Page" + (i + 1) : string.Empty;
              // Create overwrites any image already at this name, such as one left by an earlier
              // render of the same report.
              using (FileStream file = new FileStream(path + index + "." + fileFormat.Key, FileMode.Create, FileAccess.Write))
              {
                enc.Save(file);
                file.Close();
              }
            }
          }
          xpsDoc.Close();
        }
      }
      catch (Exception e)
      {
        Logger.Error(e);
        // The rethrow keeps the original stack trace; in WpfCustomDocument.Render it also skips
        // the delete that follows, so the XPS file stays on disk.
        throw;
      }
    }
  }
}
