/*
 * Shows the WPF save-file dialog with the settings held by the base class and, when the user
 * accepts, stores the chosen path back into FileName.
 */
namespace ValbeLia.IxtadorCore.Services
{
    using System.IO;

    using Microsoft.Win32;

    /// <summary>
    /// This class is used by the view model to determine what file to save when saving files.
    /// This is a concrete implementation of the FileNameDialogService that uses the 
    /// standard WPF SaveFileDialog.  The OpenFileDialogService is another concrete implementation
    /// that is used when loading files, and the two are intentionally named similarly so that they
    /// can be used together in concert.
    /// </summary>
    public class SaveFileDialogService : FileNameDialogService
    {
        #region IFileDialogService Members

		/// <summary>
		/// Create the SaveFileDialog or Prompt used to get a file name, using 
		/// the Windows SaveFileDialog.
		/// </summary>
		/// <returns>True when a file name was chosen</returns>
        public override bool ShowDialog()
        {
			//Note: the caller sets the "filter" string and the file extension, this just asks for the file name.
            //Create SaveFileDialog
			string dirIfExists = !Directory.Exists(this.InitialDirectory) ? string.Empty : this.InitialDirectory;
            // InitialDirectory is passed on only when that folder exists; a missing, empty or null
            // path becomes an empty string and the dialog picks its own start folder. Unlike the
            // open service, this does not change the property itself.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = this.FileName,
                DefaultExt = this.DefaultExt,
                Filter = this.Filter,
                FilterIndex = this.FilterIndex,
                InitialDirectory = dirIfExists,
            };

			bool? result = saveFileDialog.ShowDialog();
			// Only an explicit true counts; on false or null, FileName keeps the suggested name
			// the caller set.
			bool retval = (result == true);

			if (retval == true) // "== true" avoids null references
			{
				this.FileName = saveFileDialog.FileName;
            }

			return retval;
		}
        #endregion
    }
}
