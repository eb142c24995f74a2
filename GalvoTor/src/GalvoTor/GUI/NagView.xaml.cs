using System;
using System.Threading.Tasks;
using System.Windows;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Interaction logic for NagView.xaml
    /// </summary>
    public partial class NagView : Window
    {
        public NagView()
        {
            InitializeComponent();
        }

        private async Task OnLoadedAsync()
        {
            // The view will close with a 5 second delay from when the loaded event fires
            await Task.Delay(TimeSpan.FromSeconds(5));

            this.Close();
        }

        /// <summary>
        /// No need to await this as it is a close event.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Note: if this was a method meant to be used in the main thread this should
            // not be a fire and forget method.
            #pragma warning disable 4014
            this.OnLoadedAsync();
            #pragma warning restore 4014
        }
    }
}
