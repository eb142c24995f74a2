/*
 * Code-behind for the settings window. It adds the view model's command bindings when the data
 * context is set, and keeps the language combo box in step with the view model's CurrentLanguage:
 * the combo box is read from it on load and written back to it on each selection change.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValbeLia.GalvoTor.Framework;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            // The view model's command bindings serve the window's buttons.
            DataContextChanged += (sender, e) => CommandBindings.AddRange(((SettingsViewModel)e.NewValue).CommandBindings);
        }

        public void RequestBringToFront()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(BringToFront));
        }

        private void BringToFront()
        {
            this.Activate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is SettingsViewModel viewModel)
            {
                // CultureInfo equality matches by culture, so a fresh instance finds the listed
                // entry; an unlisted language gives -1, which means no selection.
                this.LanguagesComboBox.SelectedIndex =
                    viewModel.Cultures.IndexOf(new CultureInfo(viewModel.CurrentLanguage, false));
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(this.DataContext is SettingsViewModel viewModel)) return;

            var currentCulture = this.LanguagesComboBox.SelectedItem as CultureInfo;
            // Clearing the selection sets CurrentLanguage to null.
            viewModel.CurrentLanguage = currentCulture?.Name;
        }
    }
}
