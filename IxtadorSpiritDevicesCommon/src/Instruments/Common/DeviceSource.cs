using System;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// Base of the sources of one instrument's sessions: the instrument's connection details live in
  /// <see cref="DeviceInformation"/>, and each new session is set on <see cref="MostRecentSession"/>,
  /// which raises PropertyChanged with <see cref="MostRecentSessionPropertyName"/>.
  /// </summary>
  public abstract class DeviceSource : NotifyPropertyChanged, IDeviceSource
  {
    public static readonly string MostRecentSessionPropertyName = nameof(MostRecentSession);

    private XElement mostRecentSession;

    protected DeviceSource(int instrument)
    {
      DeviceInformation = new DeviceInformation(instrument);
    }

    /// <summary>
    /// Raised when a transfer from the instrument fails, with the source and the error.
    /// </summary>
    public event Action<DeviceSource, SpiritInstrumentErrorTypes> DeviceTransferError;

    public DeviceInformation DeviceInformation { get; }

    public int Instrument => DeviceInformation.Instrument;

    public bool IsEnabled => DeviceInformation.IsEnabled;

    public string SerialNumber => DeviceInformation.SerialNumber;

    public Version FirmwareVersion => DeviceInformation.FirmwareVersion;

    public XElement MostRecentSession
    {
      get => mostRecentSession;
      protected set => SetProperty(ref mostRecentSession, value);
    }

    public abstract void RefreshMostRecentSession();

    public abstract string GetCurrentXmlSession();

    /// <summary>
    /// A source whose sessions already come in the Spirit I format gives MostRecentSession as it is.
    /// </summary>
    public virtual XElement ConvertMostRecentSessionToSpirit1Format()
    {
      return MostRecentSession;
    }

    protected void PostDeviceConnectionError(object sender, SpiritInstrumentErrorTypes errorType)
    {
      DeviceTransferError?.Invoke(sender as DeviceSource ?? this, errorType);
    }
  }
}
