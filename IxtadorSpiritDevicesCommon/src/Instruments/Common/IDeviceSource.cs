using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// Interface for objects that serve as sources for Spirit Devices.
  /// </summary>
  public interface IDeviceSource : INotifyPropertyChanged
  {
    /// <summary>
    /// The most recent session collected from the instrument.
    /// </summary>
    XElement MostRecentSession { get; }

    /// <summary>
    /// Indicates if the device is enabled for interaction.
    /// </summary>
    bool IsEnabled { get; }

    /// <summary>
    /// Device serial number
    /// </summary>
    string SerialNumber { get; }

    /// <summary>
    /// Device firmware version
    /// </summary>
    Version FirmwareVersion { get; }

    /// <summary>
    /// SPIRiT Instrument
    /// </summary>
    int Instrument { get; }

    /// <summary>
    /// Method to trigger a request for a refresh of the most recent session data.
    /// This is an asynchronous method that will update MostRecentSession when the refresh occurs.
    /// </summary>
    void RefreshMostRecentSession();

    /// <summary>
    /// Method to trigger a refresh of the most recent session and return the data from that session directly.
    /// </summary>
    /// <returns>String containing a session in XML format.</returns>
    string GetCurrentXmlSession();

    /// <summary>
    /// Returns MostRecentSession converted to the Spirit1 format.
    /// </summary>
    XElement ConvertMostRecentSessionToSpirit1Format();
  }
}
