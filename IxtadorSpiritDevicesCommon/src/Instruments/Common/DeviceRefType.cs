using ValbeLia.PublicInterface;

namespace ValbeLia.Instruments.Common
{
  /// <summary>The instrument ids that the suite's connectors register for.</summary>
  public static class DeviceRefType
  {
    public const int TympstarPro = (int)LanmeDex.TympStarPro;
    public const int Tsp2 = (int)LanmeDex.TympStarPro_2;
  }
}
