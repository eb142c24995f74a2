/*
 * Produces a template's thumbnail by running an external generator that sits beside the executing
 * assembly, then reading the XML file it leaves in the user folder. UpdateThumbnail passes the
 * template path and both folders as quoted arguments built by EscapeArgument and waits for the
 * process to exit. Only an exit code of 1 leads on to GetThumbnailFromFile. That method reads the
 * file through the factory's text reader, checks the root element, Base64-decodes its text and
 * then deletes the file. Most failures return null, but errors while loading or decoding the XML
 * are not caught.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using NLog;

namespace ValbeLia.IxtadorCoreReporting
{
    public class TemplateUtil
    {
        private IReportManagerPlugin reportManager;

        private readonly ITextReaderWriterFactory textReaderWriterFactory;
        private const string ThumbnailGeneratorAppName = "VelraLin.exe";

        private readonly string userFolder;
        private readonly string lockedFolder;

        public TemplateUtil(string userFolder, string lockedFolder)
        {
            this.userFolder = userFolder;
            this.lockedFolder = lockedFolder;

            this.textReaderWriterFactory = new CryptoTextReaderWriterFactory();
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public byte[] UpdateThumbnail(string templateSourcePath)
        {
            // If no directory can be taken from the assembly location, no thumbnail is attempted.
            var assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (string.IsNullOrEmpty(assemblyDirectory))
            {
                return null;
            }

            try
            {
                var thumbnailGenerator = Path.Combine(assemblyDirectory, ThumbnailGeneratorAppName);
                if (!File.Exists(thumbnailGenerator))
                {
                    Logger.Error("Cannot find VelraLin.exe; cannot continue");
                    return null;
                }

                // Each value is wrapped in quotes and escaped, so spaces, embedded quotes and
                // trailing backslashes in paths reach the generator intact.
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = thumbnailGenerator,
                    Arguments = $"-Source=\"{EscapeArgument(templateSourcePath)}\" -UserFolder=\"{EscapeArgument(userFolder)}\" -LockedFolder=\"{EscapeArgument(lockedFolder)}\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                var engineProcess = Process.Start(processStartInfo);
                if (engineProcess == null)
                {
                    Logger.Error("Unable to start VelraLin.exe");
                    return null;
                }

                // Waits with no time limit, so the thumbnail file is complete before it is read.
                engineProcess.WaitForExit();

                // Only exit code 1 counts as success here; 0 and all other codes give null.
                if (engineProcess.ExitCode != 1)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }

            // We got our output; return it to the caller

            return GetThumbnailFromFile(templateSourcePath);
        }

        /// <summary>
        /// Escapes text for use inside double quotes under the Windows command-line parsing rules,
        /// where backslashes are literal unless a quote follows them; null or empty input is
        /// returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            var backslashes = 0;
            foreach (var ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (ch == '"')
                {
                    // Backslashes before a quote are doubled, and one more escapes the quote
                    // itself: a\"b becomes a\\\"b.
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }

                builder.Append(ch);
                backslashes = 0;
            }

            // A trailing run is doubled so the closing quote added by the caller still ends the
            // argument: C:\dir\ becomes C:\dir\\.
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        private byte[] GetThumbnailFromFile(string templateSourcePath)
        {
            if (string.IsNullOrEmpty(templateSourcePath) || string.IsNullOrEmpty(userFolder))
            {
                return null;
            }

            // For example, C:\t\Invoice.rpt is looked up as Invoice_Thumbnail.xml in the same user
            // folder that was passed to the generator.
            var thumbnailFilename = Path.GetFileNameWithoutExtension(templateSourcePath) + "_Thumbnail.xml";

            var fullpath = Path.Combine(userFolder, thumbnailFilename);
            if (!File.Exists(fullpath))
            {
                return null;
            }

            var reader = textReaderWriterFactory.CreateTextReader(fullpath, false);
            var xdoc = XDocument.Load(reader);
            reader.Close();
            reader.Dispose();

            if (xdoc.Root == null)
            {
                return null;
            }

            if (xdoc.Root.Name != TemplateInfoXml.ThumbnailMoniker)
            {
                return null;
            }

            // Root.Value joins all text under the root; text that is not valid Base64 throws here,
            // and the file is then left in place.
            var thumbnail = Convert.FromBase64String(xdoc.Root.Value);

            try
            {
                // The file is used once and removed after decoding; a failed delete is only
                // logged, and the thumbnail is still returned.
                File.Delete(fullpath);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                Logger.Warn("Unable to delete thumbnail file; [" + thumbnailFilename + "]");
            }

            return thumbnail;
        }
    }
}
