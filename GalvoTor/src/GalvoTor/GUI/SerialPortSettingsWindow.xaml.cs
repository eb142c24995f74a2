using System;
using System.Windows;
using System.Windows.Threading;

namespace ValbeLia.GalvoTor.GUI
{
    public partial class SerialPortSettingsWindow : Window
    {
        public SerialPortSettingsWindow()
        {
            InitializeComponent();
            // The view model's command bindings serve the window's buttons.
            DataContextChanged += (sender, e) => CommandBindings.AddRange(((SerialSettingsViewModel)e.NewValue).CommandBindings);
        }

        /// <summary>
        /// Bring the window to the front in a way that works OK with interprocess focus management.<br/>
        /// Should be called from a non-GUI thread.
        /// </summary>
        public void RequestBringToFront()
        {
            // With the null-conditional operator the call does nothing when Dispatcher is null,
            // where AboutWindow would throw instead.
            Dispatcher?.Invoke(DispatcherPriority.Normal, new Action(BringToFront));
        }

        private void BringToFront()
        {
            // Activate must run on the window's thread, which is why the method is private and
            // reached only through the dispatcher.
            Activate();
        }
    }
}
