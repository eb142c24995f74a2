/*
 * Enumerates the None, On and Off stimulus events and keeps them in the public StimulusEvents
 * list. That list serves both moniker lookup and ordering. On is the default, and None has empty
 * display text.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public class StimulusEvent : Enumeration<StimulusEvent>
  {
    public static readonly StimulusEvent None;
    public static readonly StimulusEvent On;
    public static readonly StimulusEvent Off;

    public static List<StimulusEvent> StimulusEvents;

    #region Get Method

    /// <summary>
    /// Linear search by exact moniker that returns null when nothing matches.
    /// </summary>
    public static StimulusEvent Get(string moniker)
    {
      return StimulusEvents.FirstOrDefault(item => item.Moniker == moniker);
    }
    #endregion
    static StimulusEvent()
    {
      None = new StimulusEvent("None", string.Empty);
      On = new StimulusEvent("On", Resources.OnPhase);
      Off = new StimulusEvent("Off", Resources.OffPhase);
      StimulusEvents = new List<StimulusEvent>() { None, On, Off };
      DefaultValue = On;
    }

    #region Implementation Details

    private int rank = int.MinValue;

    /// <summary>
    /// Index in StimulusEvents, cached after the first read, with int.MinValue as the unset marker:
    /// None is 0, On is 1 and Off is 2.
    /// </summary>
    private int Rank
    {
      get
      {
        if (rank == int.MinValue)
        {
          rank = StimulusEvents.IndexOf(this);
        }

        return rank;
      }
    }
    #endregion

    #region Published Interface

    /// <summary>
    /// Rank difference, so On against Off gives -1; a null other gives +1.
    /// </summary>
    public int CompareTo(StimulusEvent other)
    {
      return (other != null) ? (Rank - other.Rank) : +1;
    }

    private StimulusEvent(
      string moniker,
      string linguaFranca)
      : base(moniker, linguaFranca)
    { }

    #endregion
  }
}
