/*
 * Shows the Windows Forms folder browser with FolderPath preselected and, when the user accepts,
 * stores the chosen folder back into it.
 */
using System.Windows.Forms;

namespace ValbeLia.IxtadorCore.Services
{
	class OpenFolderDialogService : FolderBrowseDialogService
	{
		/// <summary>
		/// Create the FolderDialog or Prompt used to get a folder path, using 
		/// the Windows FolderBrowserDialog.
		/// </summary>
		/// <returns>True when a folder path was chosen</returns>
		public override bool ShowDialog()
		{
			//Create FolderDialog
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
			{
				SelectedPath = this.FolderPath
			};

			DialogResult result = folderBrowserDialog.ShowDialog();

			// Only OK counts as a choice; any other result leaves FolderPath unchanged.
			bool retval = (result == DialogResult.OK);

			if (retval == true)
			{
				this.FolderPath = folderBrowserDialog.SelectedPath;
			}

			return retval;
		}
	}
}
