using System;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// What a device source knows of its instrument; every change raises PropertyChanged.
  /// </summary>
  public class DeviceInformation : NotifyPropertyChanged
  {
    private string serialNumber;
    private Version firmwareVersion;
    private bool isEnabled;

    public DeviceInformation(int instrument)
    {
      Instrument = instrument;
    }

    /// <summary>The instrument id (see <see cref="Common.Instrument"/>).</summary>
    public int Instrument { get; }

    public string SerialNumber
    {
      get => serialNumber;
      set => SetProperty(ref serialNumber, value);
    }

    /// <summary>Null until an instrument has been connected.</summary>
    public Version FirmwareVersion
    {
      get => firmwareVersion;
      set => SetProperty(ref firmwareVersion, value);
    }

    /// <summary>True while the instrument is connected and can be used.</summary>
    public bool IsEnabled
    {
      get => isEnabled;
      set => SetProperty(ref isEnabled, value);
    }
  }
}
