/*
 * Contract for a view model that offers a routed refresh command, a list of Bluetooth devices and
 * a SaveChanges call.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValbeLia.BluetoothCommunication;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public interface IWirelessDeviceViewModel
    {
        RoutedUICommand RefreshCommand { get; }

        List<BluetoothDevice> FlexDevices { get; }

        void SaveChanges();
    }
}
