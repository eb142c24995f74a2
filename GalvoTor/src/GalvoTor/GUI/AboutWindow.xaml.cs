using System;
using System.Windows;
using System.Windows.Threading;

namespace ValbeLia.GalvoTor.GUI
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            // The view model's command bindings serve the window's buttons.
            DataContextChanged += (sender, e) => CommandBindings.AddRange(((AboutViewModel)e.NewValue).CommandBindings);
        }

        /// <summary>
        /// Bring the window to the front in a way that works OK with interprocess focus management.<br/>
        /// Should be called from a non-GUI thread.
        /// </summary>
        public void RequestBringToFront()
        {
            // Dispatcher.Invoke blocks the calling thread until Activate has run on the window's
            // own thread, since a WPF window may only be touched there.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(BringToFront));
        }

        private void BringToFront()
        {
            Activate();
        }
    }
}
