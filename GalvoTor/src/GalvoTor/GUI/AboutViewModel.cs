using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValbeLia.GalvoTor.Framework;
using ValbeLia.IxtadorCore.Util;
using CultureResources = ValbeLia.Properties.Resources;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// View model for the about window that displays versioning information.
    /// </summary>
    public class AboutViewModel : ViewModel
    {
        public static readonly RoutedUICommand OkCommand =
            new RoutedUICommand(CultureResources.OkPhrase, "Ok", typeof(AboutViewModel));

        private static readonly string copyrightPhrase;
        private static readonly string versionString;

        /// <summary>
        /// Handler for a view requesting that the view model be closed.
        /// </summary>
        public event Action Close;
        
        static AboutViewModel()
        {
            var assembly = Assembly.GetExecutingAssembly();

            var attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

            // Assumes the executing assembly carries an AssemblyCopyrightAttribute; without one,
            // indexing the empty array throws inside the type initializer.
            copyrightPhrase = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;

            var version = assembly.GetName().Version;
            versionString = $"{version.Major}.{version.Minor}.{version.Build} (Build {version.Revision})";

            var icon = CultureResources.IXTADOR_Icon_Satellite;
            var iconStream = new MemoryStream();
            icon.Save(iconStream);
            // Rewinds the stream after Save so BitmapFrame decodes from the first byte; the stream
            // is left open for it.
            iconStream.Position = 0;
            WindowIcon = BitmapFrame.Create(iconStream);
        }
        
        public AboutViewModel()
        {
            RegisterClassCommandBinding(typeof(AboutViewModel), OkCommand, OkExecuted);
        }
        
        public string VersionPhrase => $"{CultureResources.VersionPhrase}: {versionString}";
        public string CopyrightPhrase => copyrightPhrase;
        public static BitmapFrame WindowIcon { get; private set; }

        /// <summary>
        /// Signals the main view to close.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#")]
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when no handler has subscribed.
            this.Close?.Invoke();
        }
    }
}
