/*
 * Opens a file with the application the Windows shell associates with it and turns any launch
 * failure into a FrameworkException; a null or empty path does nothing.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;
using NLog;
using System;
using System.Diagnostics;

namespace ValbeLia.IxtadorCore.Services
{
	public class ViewService : IViewService
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public void View(string path )
		{
			if( string.IsNullOrEmpty( path ) ) { return; }

			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo { Verb = "open", WindowStyle = ProcessWindowStyle.Normal, FileName = path, UseShellExecute = true };

				using( Process process = new Process { StartInfo = startInfo } )
				{
					process.Start();
				}
			}
			catch (Exception e)
			{
				// Every failure, whatever its cause, is logged with the path and reported with the
				// missing PDF viewer message.
				Logger.Warn(e.Message);
				Logger.Warn(path);
				throw new FrameworkException(Resources.MissingPdfViewerPhrase);
			}
		}
	}
}
