/*
 * Defines the restore tool's window. Its constructor loads the XAML layout and logs any exception
 * from that load instead of letting it propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NLog;

namespace ValbeLia
{
    /// <summary>
    /// Interaction logic for IxtadorSuiteRestoreToolWindow.xaml
    /// </summary>
    public partial class IxtadorSuiteRestoreToolWindow : Window
    {
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public IxtadorSuiteRestoreToolWindow()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
