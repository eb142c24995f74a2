/*
 * Enumerates four trace markers, each identified by moniker alone, with Nr as the default.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public sealed class TraceType : Enumeration<TraceType>
  {

    public static readonly TraceType Nr;
    public static readonly TraceType Asterisk;
    public static readonly TraceType NrTs;
    public static readonly TraceType AsteriskTs;

    static TraceType()
    {
      Nr = new TraceType("Nr");
      Asterisk = new TraceType("Asterisk");
      NrTs = new TraceType("NrTs");
      AsteriskTs = new TraceType("AsteriskTs");
      DefaultValue = Nr;
    }
        
    /// <summary>
    /// True for the two Ts variants, NrTs and AsteriskTs.
    /// </summary>
    public bool IsThresholdSeek()
    {
      return (this == NrTs) || (this == AsteriskTs);
    }

    /// <summary>
    /// True for Nr and NrTs; Asterisk and AsteriskTs return false.
    /// </summary>
    public bool IsNoResponse()
    {
      return (this == Nr) || (this == NrTs);
    }

    #region Implementation Details

    private TraceType(
      string moniker)
      : base(moniker)
    { }

    #endregion
  }
}
