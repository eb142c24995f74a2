/*
 * Defines the fixed set of audiogram formats as four static instances of an enumeration base, each
 * pairing a moniker with a localized phrase, and makes StandardFrequency the default.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;
#endregion

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public class AudiogramFormat : Enumeration<AudiogramFormat>
    {
        public static readonly AudiogramFormat StandardFrequency = new AudiogramFormat("Standard", Resources.StandardFrequency);
        public static readonly AudiogramFormat HighFrequency = new AudiogramFormat("HighFrequency", Resources.HighFrequency);
        public static readonly AudiogramFormat FullFrequency = new AudiogramFormat("FullFrequency", Resources.FullFrequency);
        public static readonly AudiogramFormat LowFrequency = new AudiogramFormat("LowFrequency", Resources.LowFrequency);
        /// <summary>
        /// Holds three entries, StandardFrequency, HighFrequency and FullFrequency, each paired
        /// with its own moniker; LowFrequency is not listed.
        /// </summary>
        public static readonly List<Tuple<AudiogramFormat, string>> AudiogramFormatTuples = new List<Tuple<AudiogramFormat, string>>
        {
            new Tuple<AudiogramFormat, string>(StandardFrequency,StandardFrequency.Moniker),
            new Tuple<AudiogramFormat, string>(HighFrequency, HighFrequency.Moniker),
            new Tuple<AudiogramFormat, string>(FullFrequency, FullFrequency.Moniker)
        };

        private AudiogramFormat(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        /// <summary>
        /// Static field initializers run before this body, so StandardFrequency already exists when
        /// it becomes DefaultValue.
        /// </summary>
        static AudiogramFormat()
        {
            DefaultValue = StandardFrequency;
        }
    }
}
