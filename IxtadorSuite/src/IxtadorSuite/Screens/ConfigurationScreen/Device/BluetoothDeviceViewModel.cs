/*
 * Wraps one discovered Bluetooth device with an IsFlex flag that raises a change notification
 * whenever it is set, even to the same value, so a listener can keep its own list of flagged
 * devices in step.
 */
using ValbeLia.BluetoothCommunication;

using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
   
    public class BluetoothDeviceViewModel : ViewModel
    {
        private bool isFlex;

        public static string IsFlexPropertyName = "IsFlex";

        public BluetoothDeviceViewModel(BluetoothDevice device)
        {
            BluetoothDevice = device;
        }

        public BluetoothDevice BluetoothDevice { get; set; }

        public bool IsFlex
        {
            get => isFlex;
            set
            {
                isFlex = value;

                // Listeners compare the event's property name with IsFlexPropertyName, so this
                // literal must stay equal to it.
                RaisePropertyChangedEvent("IsFlex");
            }
        }
    }
}
