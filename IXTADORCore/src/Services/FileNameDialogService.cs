/*
 * Abstract holder for the settings a file dialog needs, shared by the open and save services that
 * implement ShowDialog. Callers set the properties, call ShowDialog, and then read FileName, which
 * a subclass overwrites only when the user accepts.
 */
namespace ValbeLia.IxtadorCore.Services
{
	/// <summary>
	/// This class is an abstract base class for getting a file name based on saving 
	/// or opening a file name.  
	/// </summary>
	public abstract class FileNameDialogService : IFileNameDialogService
	{
		//Standard information for a FileDialog
		private string fileName;
		private string defaultExt;
		private string filter;
		private int filterIndex;
		private string initialDirectory;

		/// <summary>
		/// Create a FileNameDialogService with empty strings
		/// </summary>
		protected FileNameDialogService()
		{
			// Every string starts empty, so subclasses can copy the settings straight into a
			// dialog without null checks.
			this.fileName = string.Empty;
			this.defaultExt = string.Empty;
			this.filter = string.Empty;
			this.FilterIndex = 0;
			this.initialDirectory = string.Empty;
		}

		/// <summary>
		/// Returns the selected file name.  When set, makes sure there is not a null reference 
		/// exception.
		/// </summary>
		public string FileName
		{
			get
			{
				return this.fileName;
			}

			set
			{
				this.fileName = value ?? string.Empty;
			}
		}

		/// <summary>
		/// This is the default file extension for a file.  When set, prevents a null reference
		/// exception.
		/// </summary>
		public string DefaultExt
		{
			get
			{
				return this.defaultExt;
			}

			set
			{
				this.defaultExt = value ?? string.Empty;
			}
		}
		/// <summary>
		/// A filter value for identifying which file sets are acceptable.  
		/// A "filter" is a way of limiting the selectable value to a set of file extensions.
		/// When set, prevents a null reference exception.
		/// </summary>
		public string Filter
		{
			get
			{
				return this.filter;
			}

			set
			{
				this.filter = value ?? string.Empty;
			}
		}

		/// <summary>
		/// The FilterIndex is an integer describing which of multiple optional filters is
		/// chosen as the active filter.
		/// </summary>
		public int FilterIndex
		{
			get
			{
				return this.filterIndex;
			}

			set
			{
				// Any integer is stored without a range check.
				this.filterIndex = value;
			}
		}

		/// <summary>
		/// The initial path where the save file dialog box should start.
		/// </summary>
		public string InitialDirectory
		{
			get
			{
				return this.initialDirectory;
			}

			set
			{
				// Unlike the other string setters, this one stores null as given;
				// OpenFileDialogService treats null like empty, and SaveFileDialogService treats
				// it like a folder that does not exist.
				this.initialDirectory = value;
			}
		}

		//---------------------------------------------------------------------------
		public abstract bool ShowDialog();
	}
}
