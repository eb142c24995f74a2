/*
 * Lists the reflex test views: threshold, decay, growth and ARLT. Each has a localized display
 * phrase from the resources and a probe tone, and threshold is the default. Only the private
 * constructor makes instances, so these four are the whole set.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class ReflexTestViews : Enumeration<ReflexTestViews>
    {
        public static readonly ReflexTestViews ReflexThreshold = new ReflexTestViews(nameof(ReflexThreshold), Resources.ReflexThresholdPhrase, Enumeration<ProbeTone>.DefaultValue);
        public static readonly ReflexTestViews ReflexDecay = new ReflexTestViews(nameof(ReflexDecay), Resources.ReflexDecayPhrase, Enumeration<ProbeTone>.DefaultValue);
        public static readonly ReflexTestViews ReflexGrowth = new ReflexTestViews(nameof(ReflexGrowth), Resources.ReflexGrowthPhrase, Enumeration<ProbeTone>.DefaultValue);
        public static readonly ReflexTestViews ReflexARLT = new ReflexTestViews(nameof(ReflexARLT), Resources.ReflexARLTPhrase, Enumeration<ProbeTone>.DefaultValue);

        /// <summary>
        /// Each view receives Enumeration&lt;ProbeTone&gt;.DefaultValue while its initializer runs,
        /// and this readonly field keeps that one value, so a later change of the probe default
        /// does not reach these views.
        /// </summary>
        private readonly ProbeTone probe;

        static ReflexTestViews()
        {
            DefaultValue = ReflexThreshold;
        }

        private ReflexTestViews(string moniker, string linguaFranca, ProbeTone probeTone) :
            base(moniker, linguaFranca)
        {
            this.probe = probeTone;
        }

        public ProbeTone ProbeTone
        {
            get
            {
                return this.probe;
            }
        }

    }
}
