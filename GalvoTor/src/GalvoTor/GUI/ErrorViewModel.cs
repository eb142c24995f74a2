using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using ValbeLia.GalvoTor.Framework;
using CultureResources = ValbeLia.Properties.Resources;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// View model for error group of dialogs support.
    /// </summary>
    public class ErrorViewModel : ViewModel
    {
        /// <summary>
        /// Handler for a view requesting that the view model be closed.
        /// </summary>
        public event Action Close;

        public ErrorViewModel(List<string> errorMessages)
        {
            ErrorMessages = errorMessages;

            // The static icon is rebuilt on every construction, so the newest instance's frame
            // replaces the shared one.
            var icon = CultureResources.IXTADOR_Icon_Satellite;
            var iconStream = new MemoryStream();
            icon.Save(iconStream);
            iconStream.Position = 0;
            WindowIcon = BitmapFrame.Create(iconStream);

            RegisterClassCommandBinding(typeof(ErrorViewModel), OkCommand, OkExecuted);
        }


        /// <summary>
        /// With this constructor, ErrorMessages stays null and Ok is never bound.
        /// </summary>
        public ErrorViewModel () // Empty for testing purposes.
        { }


        public List<string> ErrorMessages { get; private set; }
        public static BitmapFrame WindowIcon { get; private set; }

        /// <summary>
        /// Signals the main view to close.
        /// </summary>
        private void OkExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.Close?.Invoke();
        }

        /// <summary>
        /// This static field is set before any instance constructor runs, so the registration in
        /// the constructor sees a non-null command.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand OkCommand =
            new System.Windows.Input.RoutedUICommand(CultureResources.OkPhrase, "Ok", typeof(SerialSettingsViewModel));
    }
}
