/*
 * Prints a file by starting an external program, either through the shell's "print" verb or
 * through a SumatraPDF executable expected next to the running assembly. Print sends .xps, .jpg
 * and .tiff paths straight to SumatraPDF and everything else to the shell verb. If the shell
 * launch throws a Win32Exception, SystemPrint falls back to SumatraPDF. Other failures are logged
 * as warnings and shown in an error dialog owned by the application's main window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Ixtador.Wpf.Services;
using ValbeLia.IxtadorCore.Services;
using NLog;
using WpfProperties = Ixtador.Wpf.Properties;

namespace ValbeLia.BrisaLor.Services
{
   /// <summary>
   /// Print Service to open PDF files
   /// </summary>
   public class PrintService : IPrintService
   {
      private const string SumatraPDF = "SumatraPDF.exe";
      static readonly Logger Logger = LogManager.GetCurrentClassLogger();

      /// <summary>
      /// Prints the specified path.
      /// </summary>
      /// <param name="path">The path.</param>
      public void Print(string path)
      {
         // The suffix checks are case-sensitive and culture-sensitive, so "scan.TIFF" goes to
         // SystemPrint instead.
         if (path.EndsWith(".xps") || path.EndsWith(".jpg") || path.EndsWith(".tiff"))
         {
            SumatraPrint(path);
            return;
         }
         SystemPrint(path);
      }

      /// <summary>
      /// Prints via the shell print verb.
      /// </summary>
      /// <param name="path">The path.</param>
      private static void XpsPrint(string path)
      {
         try
         {
            var psi = new ProcessStartInfo
            {
               Verb = "print",
               WindowStyle = ProcessWindowStyle.Normal,
               FileName = path,
               UseShellExecute = true
            };

            // Disposing the Process only releases its handle. Start returns without waiting, so
            // the launched program keeps printing after this block ends.
            using (var p = new Process { StartInfo = psi })
            {
               p.Start();
            }
         }
         catch (Exception ex)
         {
            Logger.Warn(ex.Message);
            MessageBoxUtil.ShowError(WpfProperties.Resources.UnablePrintTitle, Application.Current.MainWindow, WpfProperties.Resources.UnablePrintTitle);
         }
      }

      /// <summary>
      /// Prints the via system.
      /// </summary>
      /// <param name="path">The path.</param>
      private void SystemPrint(string path)
      {
         Process p = null;
         try
         {
            var psi = new ProcessStartInfo
            {
               Verb = "print",
               WindowStyle = ProcessWindowStyle.Hidden,
               FileName = path,
               UseShellExecute = true
            };

            using (p = new Process { StartInfo = psi })
            {
               p.Start();
            }
         }
         catch (Win32Exception ex)
         {
            Logger.Warn(ex.Message);
            // A Win32Exception here means the shell could not launch the verb, so SumatraPDF gets
            // a second try. Any other exception type goes straight to the error dialog below.
            SumatraPrint(path);
         }
         catch (Exception ex)
         {
            Logger.Warn(ex.Message);
            MessageBoxUtil.ShowError(WpfProperties.Resources.MissingPdfViewerPhrase, Application.Current.MainWindow, WpfProperties.Resources.UnablePrintTitle);
         }
      }

      /// <summary>
      /// Prints via sumatra.
      /// </summary>
      /// <param name="path">The path.</param>
      private void SumatraPrint(string path)
      {
         try
         {
            var executingAssemblyName = Assembly.GetExecutingAssembly().Location;
            var directoryName = Path.GetDirectoryName(executingAssemblyName);
            // For an assembly located in folder D, this yields D\SumatraPDF.exe.
            var exePath = string.Format("{0}\\{1}", directoryName, SumatraPDF);

            using (Process p = new Process())
            {
               // The arguments ask SumatraPDF to print to the default printer without showing its
               // UI. The path is wrapped in quotes so paths containing spaces stay one argument.
               p.StartInfo = new ProcessStartInfo(exePath, string.Format("-print-to-default -silent \"{0}\"", path));
               p.Start();
            }

         }
         catch (Exception ex)
         {
            Logger.Warn(ex.Message);
            MessageBoxUtil.ShowError(WpfProperties.Resources.MissingPdfViewerPhrase, Application.Current.MainWindow, WpfProperties.Resources.UnablePrintTitle);
         }
      }
   }
}
