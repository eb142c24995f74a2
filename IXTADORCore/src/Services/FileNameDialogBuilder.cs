/*
 * Factory methods that each return a ready-configured open, save or folder dialog service for one
 * kind of file. Callers call ShowDialog on the returned object and, when it returns true, read
 * FileName or FolderPath from that same object. Each filter string is a label and a pattern
 * separated by a bar, and most labels come from the Resources class. Settings a factory leaves
 * unset keep the base-class defaults, such as an empty InitialDirectory, which the open and save
 * services then handle in their own ways.
 */
using ValbeLia.IxtadorCore.Properties;
using System;

namespace ValbeLia.IxtadorCore.Services
{
	//-------------------------------------------------------------------------
	public static class FileNameDialogBuilder
	{
		//-------------------------------------------------------------------------
		public static IFileNameDialogService CreateSaveTxtFileDialog()
		{
			return new SaveFileDialogService
			{
				FileName = string.Empty,
				DefaultExt = ".txt",
				Filter = "Text Documents (.txt)|*.txt"
			};
		}

		//---------------------------------------------------------------------------
		public static IFileNameDialogService CreateSavePdfFileDialog()
		{
			// Suggests the report name from Resources; DefaultExt lets the dialog add .pdf when
			// the user types a name without an extension.
			return new SaveFileDialogService
			{
				FileName = Resources.Report,
				DefaultExt = ".pdf",
				Filter = Resources.PdfDocumentsPhrase + " (.pdf)|*.pdf"
			};
		}

		//-------------------------------------------------------------------------
		public static IFileNameDialogService CreateSavePdfFileDialog( string fileName, string folderPath="" )
		{
			// An empty folderPath is stored as given; SaveFileDialogService then passes an empty
			// start folder, just as it does for any folder that does not exist.
			return new SaveFileDialogService
			{
				FileName = fileName,
				InitialDirectory = folderPath,
				DefaultExt = ".pdf",
				Filter = Resources.PdfDocumentsPhrase + " (.pdf)|*.pdf"
			};
		}

		//---------------------------------------------------------------------------
		public static IFileNameDialogService CreateOpenImageFileDialog()
		{
			// The pattern list inside the label only repeats the patterns after the bar; only the
			// part after the bar decides which files are listed.
			return new OpenFileDialogService
			{
				FileName = "",
				DefaultExt = ".jpg",
				Filter = Resources.ImageFilesPhrase + " (*.jpg;*.jpeg;*.gif;*.bmp;*.png;*.tif)|*.jpg;*.jpeg;*.gif;*.bmp;*.png;*.tif"
			};
		}

		//---------------------------------------------------------------------------
		public static IFolderBrowseDialogService CreateFolderBrowseDialog(string folderPath = "", string description = "")
		{
			// Both values pass through the base-class setters, which turn null into an empty
			// string.
			return new OpenFolderDialogService
			{
				FolderPath = folderPath,
				Description = description
			};
		}

		//---------------------------------------------------------------------------
		public static IFileNameDialogService CreateOpenRepositoryBackupFileDialog()
		{
			return new OpenFileDialogService
			{
				FileName = "",
				DefaultExt = ".zip",
				Filter = "Zip Files (.Zip)|*.zip"
			};
		}

		public static IFileNameDialogService CreateSaveLogsToZipFileDialog()
		{
			// The suggested name stamps the local time as year, month, day, then hour, minute and
			// second on a 24-hour clock, so names sort by creation time and differ from second to
			// second.
			return new SaveFileDialogService
			{
				FileName = "IXTADOR Suite_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_Logs",
				DefaultExt = ".zip",
				Filter = "Zip Files (.Zip)|*.zip"
			};
		}

		//---------------------------------------------------------------------------
		public static IFileNameDialogService CreateOpenZipFileDialog(string initialDirectory)
		{
			// FilterIndex counts from 1, so 1 selects the single zip filter; factories that do not
			// set it keep the base-class value of 0.
			return new OpenFileDialogService
			{
				FileName = "",
				DefaultExt = ".zip",
				Filter = Resources.ZipFilePhrase + " (.Zip)|*.zip",
				FilterIndex = 1,
				InitialDirectory = initialDirectory
			};
		}

		//---------------------------------------------------------------------------
		public static IFileNameDialogService CreateSaveZipFileDialog(string initialDirectory)
		{
			return new SaveFileDialogService
			{
				FileName = "",
				DefaultExt = ".zip",
				Filter = "Zip Files (.Zip)|*.zip",
				FilterIndex = 1,
				InitialDirectory = initialDirectory
			};
		}

		public static IFileNameDialogService CreateOpenRtfFileDialog()
		{
			return new OpenFileDialogService
			{
				FileName = "",
				DefaultExt = ".rtf",
				Filter = Resources.RichTextFilesPhrase + " (*.rtf)|*.rtf"
			};
		}

		//------------------------------------------
		public static IFileNameDialogService CreateSaveRtfFileDialog(string fileName="", string folderPath="")
		{
			return new SaveFileDialogService
			{
				FileName = fileName,
				InitialDirectory = folderPath,
				DefaultExt = ".rtf",
				Filter = Resources.RichTextFilesPhrase + " (.rtf)|*.rtf"
			};
		}

		//-------------------------------------------------------------------------
		public static IFileNameDialogService CreateOpenPdfFileDialog()
		{
			return new OpenFileDialogService
			{
				FileName = "",
				DefaultExt = ".pdf",
				Filter = Resources.PdfDocumentsPhrase + " (*.pdf)|*.pdf"
			};
		}
	}
}
