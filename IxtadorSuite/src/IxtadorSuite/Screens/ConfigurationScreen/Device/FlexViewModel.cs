/*
 * Lists nearby Bluetooth devices and marks each one whose address is among the Flex
 * configuration's paired addresses. FlexDevices is kept in step as the user toggles IsFlex on the
 * rows. A search runs from the constructor and again on each refresh command. The command is
 * enabled only while the suite configuration's WirelessConnectionSupported flag is true, and a
 * PlatformNotSupportedException during a search clears that flag. SaveChanges writes the addresses
 * in FlexDevices back as the paired list and saves the Flex configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ValbeLia.BluetoothCommunication;

using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

using NLog;

using Configuration_Suite = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using Resources = ValbeLia.IxtadorSuite.Properties.Resources;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class FlexViewModel : ViewModel, IWirelessDeviceViewModel
    {
        #region Private Variables

        private static readonly Type ClassType;

        private static readonly Logger Logger;

        private static readonly RoutedUICommand refreshCommand;

        /// <summary>
        /// Read once at construction; it supplies the paired addresses that mark rows and receives
        /// the new list in SaveChanges.
        /// </summary>
        private readonly IFlexConfiguration flexConfiguration;

        private bool wirelessSupported = true;

        private string message = string.Empty;

        #endregion Private Variables

        #region Constructors

        static FlexViewModel()
        {
            ClassType = typeof(FlexViewModel);

            Logger = LogManager.GetCurrentClassLogger();

            refreshCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.RefreshPhrase);
        }

        public FlexViewModel()
        {
            RegisterClassCommandBinding(ClassType, refreshCommand, RefreshExecuted, RefreshCanExecute);

            WirelessDevices = new ObservableCollection<BluetoothDeviceViewModel>();

            FlexDevices = new List<BluetoothDevice>();

            flexConfiguration = Configuration_Suite.Instance.FlexConfiguration;

            StatusMessageVisible = false;

            // RefreshDevices is async void and is not awaited, so the constructor returns while
            // the search runs and the lists fill in later.
            RefreshDevices();
        }

        #endregion Constructors

        #region Interface Properties
        
        public bool WirelessConnectionSupported
        {
            get => wirelessSupported;
            set
            {
                wirelessSupported = value;

                RaisePropertyChangedEvent("WirelessConnectionSupported");
            }
        }

        #endregion Interface Properties

        #region Interface Commands

        public RoutedUICommand RefreshCommand => refreshCommand;

        #endregion Interface Commands

        #region Public Properties

        public ObservableCollection<BluetoothDeviceViewModel> WirelessDevices { get; }

        public List<BluetoothDevice> FlexDevices { get; }

        public bool GridViewVisible { get; set; }

        public string StatusMessage
        {
            get => message;
            set
            {
                message = value;

                // StatusMessageVisible raises no notification of its own, so this setter derives
                // it (true for any non-empty text) and raises both names.
                StatusMessageVisible = !string.IsNullOrEmpty(value);

                RaisePropertyChangedEvent("StatusMessage");
                RaisePropertyChangedEvent("StatusMessageVisible");
            }
        }

        public bool StatusMessageVisible { get; set; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// With no devices found it shows the no-device message and returns, leaving the supported
        /// flag as it was. With devices found it rebuilds WirelessDevices and FlexDevices from
        /// scratch and clears the status text.
        /// </summary>
        private async void RefreshDevices()
        {
            Mouse.SetCursor(Cursors.Wait);

            // Cleared before the await, so the old rows are gone while the search runs.
            WirelessDevices.Clear();

            StatusMessage = Resources.SearchingPhase;

            try
            {
                var bluetoothDevices = await BluetoothCommunicationUtil.GetDevices();

                if (!bluetoothDevices.Any())
                {
                    StatusMessage = Resources.NoWirelessDeviceFound;

                    return;
                }

                var instance = Configuration_Suite.Instance;

                // The configuration's flag is set too because RefreshCanExecute reads that flag,
                // not this property.
                instance.WirelessConnectionSupported = WirelessConnectionSupported = true;

                foreach (var bluetoothDevice in WirelessDevices)
                {
                    bluetoothDevice.PropertyChanged -= OnBluetoothDeviceViewModel_PropertyChanged;
                }

                WirelessDevices.Clear();

                FlexDevices.Clear();

                foreach (var bluetoothDevice in bluetoothDevices)
                {
                    // IsFlex is set in the initializer, before the handler is attached below, so
                    // this first assignment never reaches
                    // OnBluetoothDeviceViewModel_PropertyChanged; the device is added to
                    // FlexDevices directly instead.
                    var viewModel = new BluetoothDeviceViewModel(bluetoothDevice) { IsFlex = flexConfiguration.ContainsPairedDeviceAddress(bluetoothDevice.Address) };

                    WirelessDevices.Add(viewModel);

                    if (viewModel.IsFlex)
                    {
                        FlexDevices.Add(bluetoothDevice);
                    }

                    viewModel.PropertyChanged += OnBluetoothDeviceViewModel_PropertyChanged;
                }

                StatusMessage = bluetoothDevices.Any() ? string.Empty : Resources.NoWirelessDeviceFound;
            }
            catch (PlatformNotSupportedException)
            {
                // Clearing the configuration's flag disables the refresh command through
                // RefreshCanExecute until a later search sets it true again.
                var instance = Configuration_Suite.Instance;

                instance.WirelessConnectionSupported = WirelessConnectionSupported = false;

                StatusMessage = Resources.WirelessConnectionNotSupported;

                Logger.Info("This PC does not support Bluetooth connections. It either does not have Bluetooth capability or the Bluetooth setting is not enabled.");
            }
            finally
            {
                Mouse.SetCursor(Cursors.None);
            }
        }

        #endregion Private Methods
        #region Event Handlers

        private void RefreshCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var instance = Configuration_Suite.Instance;

            e.CanExecute = instance.WirelessConnectionSupported;
        }

        private void RefreshExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RefreshDevices();
        }

        /// <summary>
        /// Only IsFlex changes from a BluetoothDeviceViewModel are handled. The Contains checks
        /// keep each device at most once: ticking a row already listed, or clearing one not listed,
        /// does nothing.
        /// </summary>
        private void OnBluetoothDeviceViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var bluetoothDeviceViewModel = sender as BluetoothDeviceViewModel;
            
            if (e.PropertyName != BluetoothDeviceViewModel.IsFlexPropertyName || bluetoothDeviceViewModel == null)
            {
                return;
            }

            if (bluetoothDeviceViewModel.IsFlex && !FlexDevices.Contains(bluetoothDeviceViewModel.BluetoothDevice))
            {
                FlexDevices.Add(bluetoothDeviceViewModel.BluetoothDevice);
                return;
            }

            if (!bluetoothDeviceViewModel.IsFlex && FlexDevices.Contains(bluetoothDeviceViewModel.BluetoothDevice))
            {
                FlexDevices.Remove(bluetoothDeviceViewModel.BluetoothDevice);
            }
        }

        #endregion Event Handlers

        #region Public Methods

        public void SaveChanges()
        {
            // Each flagged device's Address becomes a ShortText. An empty FlexDevices passes an
            // empty list to UpdatePairedDeviceAddresses before Save.
            var ids = new List<string>(FlexDevices.Select(item => item.Address));
            
            var pairedDeviceAddresses = new List<ShortText>();

            foreach (var id in ids)
            {
                pairedDeviceAddresses.Add(ShortText.CreateShortText(id));
            }

            flexConfiguration.UpdatePairedDeviceAddresses(pairedDeviceAddresses);

            flexConfiguration.Save();
        }

        #endregion Public Methods

    }
}
