#region Summary

/***************************************************************************************************************************************************
StimulusEarOption.cs             This file contains the class StimulusEarOption.

***************************************************************************************************************************************************/

#endregion

#region

using System;
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
  /// <summary>
  /// This enumeration class represents the StimulusEarOption
  /// </summary>
  public sealed class StimulusEarOption : Enumeration<StimulusEarOption>
  {
    #region Fields

    /// <summary>
    /// The constructor is private and the class sealed, so these three are the only values; each
    /// pairs a moniker with a localized phrase.
    /// </summary>
    public static readonly StimulusEarOption Ipsi = new StimulusEarOption("Ipsi", Resources.IpsilateralPhrase);
    public static readonly StimulusEarOption Contra = new StimulusEarOption("Contra", Resources.ContralateralPhrase);
    public static readonly StimulusEarOption Both = new StimulusEarOption("Both", Resources.BothPhrase);

    /// <summary>
    /// Pairs each value with its moniker, in the order Ipsi, Contra, Both; the reflex threshold
    /// graph configuration builds its stimulus ear mapper from this list.
    /// </summary>
    public static readonly List<Tuple<StimulusEarOption, string>> StimulusEarOptionTuples = 
      new List<Tuple<StimulusEarOption, string>>
      {
        new Tuple<StimulusEarOption, string>(Ipsi, Ipsi.Moniker),
        new Tuple<StimulusEarOption, string>(Contra, Contra.Moniker),
        new Tuple<StimulusEarOption, string>(Both, Both.Moniker)
      };

    #endregion
    #region CC and D
    /// <summary>
    /// Initializes a new instance of the <see cref="StimulusEarOption"/> class.
    /// <seealso cref="Enumeration{TEnum}" />
    /// </summary>
    /// <param name="moniker">The moniker.</param>
    /// <param name="linguaFranca">The lingua franca.</param>
    private StimulusEarOption(string moniker, string linguaFranca)
      : base(moniker, linguaFranca)
    {
    }

    /// <summary>
    /// Static field initializers run before this body, so Both already exists when it is assigned.
    /// </summary>
    static StimulusEarOption()
    {
      // Both becomes the value the graph configuration uses by default and when a stored stimulus
      // ear is missing.
      Enumeration<StimulusEarOption>.DefaultValue = Both;
    }
    #endregion
  }
}
