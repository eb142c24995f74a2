/*
 * Defines the four stimulus ear settings a screener reflex entry can take, each pairing a moniker
 * with localized display text from Resources, with Off as the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public class ScreeningStimulusEarStatus : Enumeration<ScreeningStimulusEarStatus>
  {
    public static readonly ScreeningStimulusEarStatus Off;
    public static readonly ScreeningStimulusEarStatus Ipsilateral;
    public static readonly ScreeningStimulusEarStatus Contralateral;
    public static readonly ScreeningStimulusEarStatus IpsiAndContralateral;

    static ScreeningStimulusEarStatus()
    {
      Off = new ScreeningStimulusEarStatus("Off", Resources.OffPhrase);
      Ipsilateral = new ScreeningStimulusEarStatus("Ipsilateral", Resources.Ipsilateral);
      Contralateral = new ScreeningStimulusEarStatus("Contralateral", Resources.ContralateralPhrase);
      IpsiAndContralateral = new ScreeningStimulusEarStatus("IpsilateralAndContralatera", Resources.IpsiAndContralateralPhrase);
      DefaultValue = Off;
    }

    #region Implementation Details

    /// <summary>
    /// Private, so the four static instances are the only values; the display text is passed to the
    /// base class as given.
    /// </summary>
    private ScreeningStimulusEarStatus(
      string moniker,
      string linguaFrana)
      : base(moniker, linguaFrana)
    { }

    #endregion
  }
}
