/*
 * Enumerates the stimulus types used by reflex tests and keeps three ordered lists of them, for
 * threshold, decay and screener use. Comparisons use only the threshold list: a value's rank is
 * its index there, looked up on first use and cached. The decay and screener lists are exposed for
 * callers that need those subsets in their own order. Tone500Hz is the default.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public sealed class Stimulus : Enumeration<Stimulus>, IComparable<Stimulus>, IComparable
  {
    public static readonly Stimulus Tone250Hz;
    public static readonly Stimulus Tone500Hz;
    public static readonly Stimulus Tone1000Hz;
    public static readonly Stimulus Tone2000Hz;
    public static readonly Stimulus Tone4000Hz;
    public static readonly Stimulus LowBandNoise;
    public static readonly Stimulus HighBandNoise;
    public static readonly Stimulus BroadBandNoise;
    public static readonly Stimulus Click;
    public static readonly Stimulus External;
    public static readonly Stimulus NonAcoustic;
    public static readonly Stimulus MultiTone;
    public static readonly Stimulus NarrowBandNoise;
    public static readonly Stimulus NotUsed;

    static Stimulus()
    {
      Tone250Hz = new Stimulus("Tone250Hz", Resources.Tone250Hz);
      Tone500Hz = new Stimulus("Tone500Hz", Resources.Tone500Hz);
      Tone1000Hz = new Stimulus("Tone1000Hz", Resources.Tone1000Hz);
      Tone2000Hz = new Stimulus("Tone2000Hz", Resources.Tone2000Hz);
      Tone4000Hz = new Stimulus("Tone4000Hz", Resources.Tone4000Hz);

      LowBandNoise = new Stimulus("LowBandNoise", Resources.LowBandNoise);
      HighBandNoise = new Stimulus("HighBandNoise", Resources.HighBandNoise);
      BroadBandNoise = new Stimulus("BroadBandNoise", Resources.BroadBandNoise);

      Click = new Stimulus("Click", Resources.Click);
      External = new Stimulus("External", Resources.External);
      NonAcoustic = new Stimulus("NonAcoustic", Resources.NonAcoustic);

      MultiTone = new Stimulus("MultiTone", Resources.MultiTonePhrase);
      NarrowBandNoise = new Stimulus("NarrowBandNoise", Resources.NarrowBandNoisePhrase);
      NotUsed = new Stimulus("NotUsed", Resources.NotUsed);

      // Contains all fourteen values, so every Rank falls from 0 to 13. BroadBandNoise sits at 5,
      // ahead of LowBandNoise and HighBandNoise, although it is declared after them.
      thresholdValuesInRankOrder = new List<Stimulus>() { Tone250Hz, Tone500Hz, Tone1000Hz, Tone2000Hz, Tone4000Hz, BroadBandNoise,
        LowBandNoise, HighBandNoise, Click, External, NonAcoustic, MultiTone, NarrowBandNoise, NotUsed };
      // Ten values in a different order, with External before the noise bands; this order does not
      // affect CompareTo.
      decayValuesInRankOrder = new List<Stimulus>() { Tone250Hz, Tone500Hz, Tone1000Hz, Tone2000Hz, Tone4000Hz, External,
        BroadBandNoise, LowBandNoise, HighBandNoise, Click };
      // Five values for screener tests, starting at Tone500Hz.
      screenerValuesInRankOrder = new List<Stimulus>() { Tone500Hz, Tone1000Hz, Tone2000Hz, Tone4000Hz, BroadBandNoise };
      DefaultValue = Tone500Hz;
    }

    #region Rank

    public static IEnumerable<Stimulus> ThresholdValuesInRankOrder { get { return thresholdValuesInRankOrder; } }

    public static IEnumerable<Stimulus> DecayValuesInRankOrder { get { return decayValuesInRankOrder; } }

    public static IEnumerable<Stimulus> ScreenerValuesInRankOrder {  get { return screenerValuesInRankOrder; } }

    /// <summary>
    /// Int32.MinValue marks the rank as not yet looked up; after the first read, the stored list
    /// index is reused.
    /// </summary>
    private int Rank
    {
      get
      {
        if (rank == Int32.MinValue)
        {
          rank = thresholdValuesInRankOrder.IndexOf(this);
        }

        return rank;
      }
    }
    #endregion

    #region IComparable implementations
    public int CompareTo(object obj)
    {
      Stimulus other = obj as Stimulus;
      // A null or non-Stimulus argument sorts this value after it (+1).
      return (other != null) ? CompareTo(other) : +1;
    }

    public int CompareTo(Stimulus other)
    {
      // Difference of threshold ranks. For example, Click (8) against Tone250Hz (0) gives 8, so
      // Click sorts later.
      return (other != null) ? Rank - other.Rank : +1;
    }
    #endregion

    #region Implementation Details

    private int rank = Int32.MinValue;

    private Stimulus(
      string moniker, 
      string linguaFranca)
      : base(moniker, linguaFranca)
    { }

    private static readonly List<Stimulus> thresholdValuesInRankOrder;
    private static readonly List<Stimulus> decayValuesInRankOrder;
    private static readonly List<Stimulus> screenerValuesInRankOrder;
    #endregion
  }
}
