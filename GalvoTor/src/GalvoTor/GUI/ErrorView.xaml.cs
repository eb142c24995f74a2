using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : Window
    {
        public ErrorView()
        {
            InitializeComponent();
            // The view model's command bindings serve the window's buttons.
            DataContextChanged += (sender, e) => CommandBindings.AddRange(((ErrorViewModel)e.NewValue).CommandBindings);
        }

        /// <summary>
        /// Marshals onto the window's dispatcher thread, so callers on any thread may ask for
        /// activation; Invoke blocks the caller until it runs.
        /// </summary>
        public void RequestBringToFront()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(BringToFront));
        }

        private void BringToFront()
        {
            this.Activate();
        }
    }
}
