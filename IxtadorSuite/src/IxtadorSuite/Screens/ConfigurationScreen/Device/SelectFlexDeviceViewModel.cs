using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValbeLia.BluetoothCommunication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    /// <summary>
    /// Prompts to ask which to use when two flexes are turned one at the same time.
    /// </summary>
    public class SelectFlexDeviceViewModel : ViewModel
    {
        #region Statics

        private static readonly RoutedUICommand okCommand;
        private static readonly RoutedUICommand cancelCommand;
        private static readonly Type ClassType = typeof(SelectFlexDeviceViewModel);

        #endregion

        #region Fields

        private BluetoothDevice selectedFlex;

        #endregion


        static SelectFlexDeviceViewModel()
        {
            okCommand = GuiUtil.CreateRoutedUICommand(ClassType, "OK");
            cancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
        }

        public SelectFlexDeviceViewModel(IEnumerable<BluetoothDevice> flexDevices)
        {
            RegisterClassCommandBinding(ClassType, okCommand, OkExecuted);
            RegisterClassCommandBinding(ClassType, cancelCommand, CancelExecuted);

            var flexDevicesList = flexDevices.ToList();
            // Sorts by LastUsed ascending and then reverses, so the most recently used flex comes
            // first and is preselected. Sort is not stable, so the order of equal LastUsed values
            // is not fixed.
            flexDevicesList.Sort((x, y) => x.LastUsed.CompareTo(y.LastUsed));
            flexDevicesList.Reverse();
            FlexDevices = new ObservableCollection<BluetoothDevice>(flexDevicesList);
            // With an empty list, FirstOrDefault leaves SelectedFlex null.
            SelectedFlex = flexDevicesList.FirstOrDefault();
        }


        public ObservableCollection<BluetoothDevice> FlexDevices { get; private set; }

        /// <summary>
        /// The flex selected.
        /// </summary>
        public BluetoothDevice SelectedFlex
        {
            get { return selectedFlex; }
            set
            {
                selectedFlex = value;
                RaisePropertyChangedEvent("SelectedFlex");
            }
        }

        /// <summary>
        /// User wants to user the selected flex
        /// </summary>
        public RoutedUICommand OkCommand { get { return okCommand; } }

        /// <summary>
        /// User wants to cancel the action.
        /// </summary>
        public RoutedUICommand CancelCommand { get { return cancelCommand; } }

        /// <summary>
        /// Returns <c>true</c> if the user cancelled the action.
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Returns <c>true</c> or <c>false</c> when the user has made their choice. Returns <c>null</c> is the user 
        /// hasn't made a choice yet.
        /// </summary>
        public bool? CompletionStatus { get; set; }


        #region Callbacks

        /// <summary>
        /// Only CompletionStatus raises a change notification; IsCancelled is set first, so it is
        /// current when listeners react.
        /// </summary>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CompletionStatus = true;
            IsCancelled = false;
            RaisePropertyChangedEvent("CompletionStatus");
        }

        /// <summary>
        /// Cancelling clears SelectedFlex, so callers see null as well as IsCancelled.
        /// CompletionStatus is still true here; IsCancelled tells cancel apart from OK.
        /// </summary>
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedFlex = null;
            IsCancelled = true;
            CompletionStatus = true;
            RaisePropertyChangedEvent("CompletionStatus");
        }

        #endregion
    }
}
