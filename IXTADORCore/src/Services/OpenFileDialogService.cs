/*
 * Shows the WPF open-file dialog with the settings held by the base class and, when the user
 * accepts, stores the chosen path back into FileName.
 */
namespace ValbeLia.IxtadorCore.Services
{
    using System;

    using Microsoft.Win32;

    /// <summary>
    /// This class is used by the view model to determine what file to open
    /// when loading files.
    /// This is a concrete implementation of the FileNameDialogService that uses the 
    /// standard WPF OpenFileDialog.  The SaveFileDialogService is another concrete implementation
    /// that is used when saving files, and the two are intentionally named similarly so that they
    /// can be used together in concert.
    /// </summary>
    public class OpenFileDialogService : FileNameDialogService
    {
        /// <summary>
		/// Create the OpenFileDialog or Prompt used to get a file name, using 
		/// the Windows OpenFileDialog.
		/// </summary>
		/// <returns>True when a file name was chosen</returns>
        public override bool ShowDialog()
        {
			// An empty or null start folder is replaced by the desktop path and written back to
			// the property, so later calls on the same object also start there.
			if ( string.IsNullOrEmpty(InitialDirectory) )
			{
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			}

            //Create OpenFileDialog
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                FileName = this.FileName,
                DefaultExt = this.DefaultExt,
                Filter = this.Filter,
                FilterIndex = this.FilterIndex,
                InitialDirectory = this.InitialDirectory
            };

			bool? result = openFileDialog.ShowDialog();
			// ShowDialog returns a nullable bool; only an explicit true counts as a choice, and
			// false or null both leave FileName as it was.
			bool retval = (result == true);

			if (retval == true) // "== true" avoids null references
			{
				this.FileName = openFileDialog.FileName;
			}

			return retval;
		}
    }
}
