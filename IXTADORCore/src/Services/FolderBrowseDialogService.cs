/*
 * Abstract holder for the folder path and description a folder picker needs; a subclass shows the
 * dialog and overwrites FolderPath when the user accepts.
 */
namespace ValbeLia.IxtadorCore.Services
{
	/// <summary>
	/// This class is an abstract base class for getting a File Folder Path
	/// </summary>
	public abstract class FolderBrowseDialogService : IFolderBrowseDialogService
	{
		//Standard information for a FileDialog
		private string folderPath;
		private string description;

		/// <summary>
		/// Create a FolderBrowseDialogService with empty strings
		/// </summary>
		protected FolderBrowseDialogService()
		{
			// FolderPath starts empty, so a subclass can pass it to a dialog as the preselected
			// folder without a null check.
			this.folderPath = string.Empty;
		}

		/// <summary>
		/// Returns the selected Path.  When set, makes sure there is not a null reference 
		/// exception.
		/// </summary>
		public string FolderPath
		{
			get
			{
				return this.folderPath;
			}

			set
			{
				// Null becomes empty here, and Description's setter does the same.
				this.folderPath = value ?? string.Empty;
			}
		}

		/// <summary>
		/// Returns the text that will be placed at the top of the folder"browser" dialog
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				this.description = value ?? string.Empty;
			}
		}

		//---------------------------------------------------------------------------
		public abstract bool ShowDialog();
	}
}
