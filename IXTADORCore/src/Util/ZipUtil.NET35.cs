/*
 * Uses the Ionic zip library to pack a whole directory into an archive and to extract an archive
 * into a folder, each with an optional password. The public methods only route into DoZip and
 * DoUnzip, and the password variants first reject a null or empty password.
 */
using System;
using Ionic.Zip;
using System.IO;

namespace ValbeLia.IxtadorCore.Util
{
	public class ZipUtil
	{
		public static string AmtasZipPassword = "<zip-password>";

		//-------------------------------------------------------------------------
		public static void Zip(string zipFileName, string dataDirectory, string directoryPathInArchive="")
		{
			DoZip(zipFileName,dataDirectory,directoryPathInArchive);
		}

		//-------------------------------------------------------------------------
		public static void ZipWithPassord(string password, string zipFileName, string dataDirectory)
		{
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");

			DoZip(zipFileName,dataDirectory,"", password );
		}

		//-------------------------------------------------------------------------
		/// <param name="zipFile">name of zip file to unzip.  Required.</param>
		/// <param name="toDir">name of output directory.  Optional.  If not stipulated, a folder named after the zip file is used.</param>
		//-------------------------------------------------------------------------
		public static void Unzip(string zipFile, string toDir="")
		{
			// Extraction also deletes the zip file afterwards, as DoUnzip shows.
			DoUnzip(zipFile, toDir);
		}

		//-------------------------------------------------------------------------
		public static void UnzipWithPassword( string password, string zipFile, string toDir="" )
		{
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");

			DoUnzip(zipFile, toDir, password);
		}

		//-------------------------------------------------------------------------
		private static void DoZip(string zipFileName, string dataDirectory, string directoryPathInArchive = "", string password = "")
		{
			if (string.IsNullOrEmpty(zipFileName))
				throw new ArgumentNullException("zipFileName");

			if (string.IsNullOrEmpty(dataDirectory) || !Directory.Exists(dataDirectory))
				throw new ArgumentException("dataDirectory");

			using (ZipFile zipFile = new ZipFile(zipFileName))
			{
				// Encryption and password are set before AddDirectory so that they apply to the
				// entries added next.
				if (!string.IsNullOrEmpty(password))
				{
					zipFile.Encryption = EncryptionAlgorithm.PkzipWeak;
					zipFile.Password = password;
				}

				// Without a path in the archive, the directory's contents go to the archive root;
				// otherwise they go under directoryPathInArchive.
				if ( string.IsNullOrEmpty(directoryPathInArchive) )
				{
					zipFile.AddDirectory(dataDirectory);
				}
				else
				{
					zipFile.AddDirectory(dataDirectory,directoryPathInArchive);
				}
				zipFile.Save();
			}
		}

		//------------------------------------------
		private static void DoUnzip(string zipFile, string toDir="", string password="")
		{
			// A missing zip file, or an empty name, returns silently instead of throwing.
			if (string.IsNullOrEmpty(zipFile) || !File.Exists(zipFile) ) return;

			string fileOnly = Path.GetFileNameWithoutExtension(zipFile);
			// The default target is a folder beside the zip, named after it, so C:\data\backup.zip
			// extracts to C:\data\backup.
			if (string.IsNullOrEmpty(toDir))
				toDir = Path.Combine(Path.GetDirectoryName(zipFile), fileOnly);

			using (ZipFile zip1 = ZipFile.Read(zipFile))
			{
				if (!string.IsNullOrEmpty(password))
				{
					zip1.Encryption = EncryptionAlgorithm.PkzipWeak;
					zip1.Password = password;
				}
				// Existing files at the target are overwritten without prompting.
				zip1.ExtractAll(toDir, ExtractExistingFileAction.OverwriteSilently);
			}

			// The zip is deleted only after ExtractAll returns; if extraction throws, the file is
			// left in place.
			File.Delete(zipFile);
		}
	}
}
