/*
 * Backs the serial-port settings dialog with a fixed list of candidate port names, the chosen
 * port, the instrument text and two routed commands. The constructor that takes an instrument
 * loads the window icon, registers the OK and Cancel commands and fills the port list. Executing
 * those commands raises the Save or Cancel event, so a subscriber decides what saving or
 * cancelling does. Only CurrentSerialPort raises a property-change notification; the two flags do
 * not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using ValbeLia.GalvoTor.Framework;

namespace ValbeLia.GalvoTor.GUI
{
    public class SerialSettingsViewModel : ViewModel
    {
        public event Action Save;
        public event Action Cancel;

        /// <summary>
        /// Filled only by the constructor that takes an instrument; the parameterless constructor
        /// leaves it empty.
        /// </summary>
        private readonly List<string> serialPorts = new List<string>();
        private string currentSerialPort;
        private readonly string instrumentPhrase;

        /// <summary>
        /// Static, so each construction with an instrument replaces the icon seen through every
        /// instance.
        /// </summary>
        public static BitmapFrame WindowIcon { get; private set; }
        public static readonly RoutedUICommand OkCommand = new RoutedUICommand("Save", "Save", typeof(SerialSettingsViewModel));
        public static readonly RoutedUICommand CancelCommand = new RoutedUICommand("Close", "Close", typeof(SerialSettingsViewModel));

        public bool SetManually { get; set; }
        public bool EnableDataPort { get; set; }

        public SerialSettingsViewModel(string instrument)
        {
            // Workaround to silence warning about assignment not being used; we may use it later
            var _ = SetManually;
            instrumentPhrase = instrument;
            Icon resource = Properties.Resources.IXTADOR_Icon_Satellite;

            MemoryStream imageStream = new MemoryStream();
            resource.Save(imageStream);
            // Rewinding is needed because Save leaves the position at the end, and
            // BitmapFrame.Create reads from the current position.
            imageStream.Position = 0;

            WindowIcon = BitmapFrame.Create(imageStream);

            RegisterClassCommandBinding(typeof(SerialSettingsViewModel), OkCommand, OkExecuted, null);
            RegisterClassCommandBinding(typeof(SerialSettingsViewModel), CancelCommand, CancelExecuted, null);

            // Starting at 4 and stopping at a count of 10 yields COM4 through COM13.
            int serialPortNum = 4;
            while(serialPorts.Count < 10)
            {
                serialPorts.Add(string.Format("COM{0}", serialPortNum++));
            }
        }

        /// <summary>
        /// Include a default constructor for use on the Xaml designer view
        /// </summary>
        public SerialSettingsViewModel()
        {
            // intentionally empty
        }

        public IEnumerable<string> SerialPorts
        {
            get
            {
                return serialPorts;
            }
        }

        public string CurrentSerialPort
        {
            get
            {
                return currentSerialPort;
            }

            set
            {
                currentSerialPort = value;

                OnPropertyChanged("CurrentSerialPort");
            }
        }

        public string InstrumentPhrase
        {
            get
            {
                return instrumentPhrase;
            }
        }

        void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no subscriber, the command does nothing.
            if(Save != null)
            {
                Save();
            }
        }

        void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if(Cancel != null)
            {
                Cancel();
            }
        }
    }
}
