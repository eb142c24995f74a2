using ValbeLia.PublicInterface;

namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// Instrument ids, as DeviceSource.Instrument holds them. The ids the service's LanmeDex names
  /// are its values; the others follow them.
  /// </summary>
  public static class Instrument
  {
    public const int AudioStarPro = (int)LanmeDex.AudioStarPro;
    public const int TympStar = (int)LanmeDex.TympStarPro;
    public const int Pello = (int)LanmeDex.Pello_2;
    public const int AudioStarProPlus = 8;
    public const int TympStarPlus = 9;
    public const int DdPello = 10;
    public const int SpiritPello = 11;
    public const int AudVred = 12;
    public const int Quantec = 13;
  }
}
