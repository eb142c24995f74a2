/*
 * Enumerates seven ipsilateral and contralateral stimulus ear settings, with literal display text
 * rather than resources and Ipsilateral as the default. IsIpsi and IsContra classify a value by
 * passing its moniker to ObjectUtil.EqualsOneOf along with a fixed set of monikers.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public sealed class StimulusEarStatus : Enumeration<StimulusEarStatus>
  {
    public static readonly StimulusEarStatus Ipsilateral; 
    public static readonly StimulusEarStatus IpsilateralNone;
    public static readonly StimulusEarStatus SteadyContralateral;
    public static readonly StimulusEarStatus PulsedContralateral;
    public static readonly StimulusEarStatus ContralateralNone;
    public static readonly StimulusEarStatus SteadyIpsilateral;
    public static readonly StimulusEarStatus PulsedIpsilateral;

    static StimulusEarStatus()
    {
      Ipsilateral = new StimulusEarStatus("Ipsilateral", "Ipsilateral");
      IpsilateralNone = new StimulusEarStatus("IpsilateralNone", "IpsilateralNone");
      SteadyContralateral = new StimulusEarStatus("SteadyContralateral", "Steady Contralateral");
      PulsedContralateral = new StimulusEarStatus("PulsedContralateral", "Pulsed Contralateral");
      ContralateralNone = new StimulusEarStatus("ContralateralNone", "ContralateralNone");
      SteadyIpsilateral = new StimulusEarStatus("SteadyIpsilateral", "Steady Ipsilateral");
      PulsedIpsilateral = new StimulusEarStatus("PulsedIpsilateral", "Pulsed Ipsilateral");
      DefaultValue = Ipsilateral;
    }

    #region Ipsi and Contra Checks

    /// <summary>
    /// The set holds only Ipsilateral and IpsilateralNone; SteadyIpsilateral and PulsedIpsilateral
    /// are not in it.
    /// </summary>
    public bool IsIpsi()
    {
      return ObjectUtil.EqualsOneOf(this.Moniker, new[] { Ipsilateral.Moniker, IpsilateralNone.Moniker });
    }

    /// <summary>
    /// The set holds the three contralateral values. It shares no moniker with the IsIpsi set, and
    /// SteadyIpsilateral and PulsedIpsilateral are in neither set.
    /// </summary>
    public bool IsContra()
    {
      return ObjectUtil.EqualsOneOf(this.Moniker, new[] { SteadyContralateral.Moniker, PulsedContralateral.Moniker, ContralateralNone.Moniker });
    }
    #endregion

    #region Implementation Details

    private StimulusEarStatus(
      string moniker,
      string linguaFranca)
      : base(moniker, linguaFranca)
    {}
    #endregion

  }
}
