using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.GalvoTor.GUI;
using ValbeLia.Properties;

namespace ValbeLia.Source.ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Holds the view model layer for the device pdf settings view.
    /// </summary>
    public class DevicePdfSettingsViewModel : ViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Starts empty, which the validation treats as valid until a path is typed or chosen.
        /// </summary>
        public string DevicePdfSettingsFolder { get; set; } = string.Empty;

        #region Commands

        public static readonly RoutedUICommand OkCommand = new RoutedUICommand("Save", "Save", typeof(DevicePdfSettingsViewModel));
        public static readonly RoutedUICommand CancelCommand = new RoutedUICommand("Close", "Close", typeof(DevicePdfSettingsViewModel));
        public static readonly RoutedUICommand BrowseCommand = new RoutedUICommand("Browse", "Browse", typeof(DevicePdfSettingsViewModel));

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the view needs to save.
        /// </summary>
        public event Action Save;

        /// <summary>
        /// Occurs when the view needs to close without saving.
        /// </summary>
        public event Action Cancel;

        #endregion
        
        #region Con/Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePdfSettingsViewModel"/> class.
        /// </summary>
        public DevicePdfSettingsViewModel()
        {
            Icon iconBitmap = Resources.IXTADOR_Icon_Satellite;
            MemoryStream iconStream = new MemoryStream();

            // The icon is written into the stream so BitmapFrame can decode it as an image source
            // for WPF.
            iconBitmap.Save(iconStream);
            iconStream.Position = 0;

            // WindowIcon is static, so each new instance replaces the icon shared by all
            // instances.
            WindowIcon = BitmapFrame.Create(iconStream);

            RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), OkCommand, OkExecuted, null);
            RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), CancelCommand, CancelExecuted, null);
            RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), BrowseCommand, BrowseExecuted, null);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; private set; }

        public bool IsPathValid { get; set; }
        #endregion

        #region Command Handlers

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no subscriber attached, saving does nothing; the owner of the view must handle
            // Save.
            Save?.Invoke();
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no subscriber attached, the window does not close from this command.
            Cancel?.Invoke();
        }

        private void BrowseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IFolderBrowseDialogService folderDialog = FileNameDialogBuilder.CreateFolderBrowseDialog();
            folderDialog.ShowDialog();

            // A dialog that returns no path, such as one closed without choosing, clears the
            // folder instead of keeping the previous one.
            if (string.IsNullOrEmpty(folderDialog.FolderPath) == false)
            {
                DevicePdfSettingsFolder = folderDialog.FolderPath;
                RaisePropertyChangedEvent(nameof(DevicePdfSettingsFolder));
            }
            else
            {
                DevicePdfSettingsFolder = string.Empty;
                RaisePropertyChangedEvent(nameof(DevicePdfSettingsFolder));
            }
        }
        #endregion

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>Gets the error message for the property with the given name.</returns>
        public string this[string columnName]
        {
            // Every query rewrites IsPathValid and raises its change, so the flag follows
            // whichever column was asked about last; any other column name sets it back to true.
            get
            {
                // An empty path counts as valid, so only a non-empty path that names no existing
                // directory is flagged.
                if (columnName == nameof(DevicePdfSettingsFolder) && Directory.Exists(DevicePdfSettingsFolder) == false && DevicePdfSettingsFolder.Equals(string.Empty) == false)
                {
                    IsPathValid = false;
                    RaisePropertyChangedEvent(nameof(IsPathValid));

                    // A non-empty string tells WPF validation that the bound field is in error.
                    return Resources.InvalidFolder;
                }

                IsPathValid = true;
                RaisePropertyChangedEvent(nameof(IsPathValid));

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>Gets an error message indicating what is wrong with this object.</returns>
        public string Error => null;


        #endregion
    }
}
