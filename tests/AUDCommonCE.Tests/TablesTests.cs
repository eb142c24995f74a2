using System;
using Ixtador.Spirit.DataStructures;
using Xunit;

namespace AUDCommonCE.Tests
{
    public class TablesTests
    {
        private static readonly int[] Octaves = { 250, 500, 1000, 2000, 4000, 8000 };

        /// <summary>
        /// The octave-band speech intelligibility index for speech at normal vocal effort in quiet:
        /// the sum of band importance times audibility, (speech - (internal noise + threshold) +
        /// 15) / 30 held between 0 and 1.
        /// </summary>
        private static double Sii(double thresholdHl)
        {
            double sii = 0;
            foreach (var frequency in Octaves)
            {
                var audibility = (SIIConstance.GetVocalEffort(frequency)
                    - (SIIConstance.GetRefInternalNoiseSpectrum(frequency) + thresholdHl) + 15) / 30;
                sii += SIIConstance.GetBandImportance(frequency) * Math.Min(1, Math.Max(0, audibility));
            }
            return sii;
        }

        [Fact]
        public void SiiTablesGiveTheIndexComputedByHand()
        {
            // Normal hearing: every band is fully audible but 8000 Hz, (1.13 + 7.1 + 15) / 30.
            Assert.Equal(1 - 0.0549 * (1 - 23.23 / 30), Sii(0), 6);
            // Flat 40 dB HL: 0.0617 * 13.65/30 + 0.1671 * 18.97/30 + 0.2373 * 12.51/30
            // + 0.2648 * 10.02/30 + 0.2142 * 10.23/30, 8000 Hz inaudible.
            Assert.Equal(0.394176, Sii(40), 6);
            Assert.Equal(double.MinValue, SIIConstance.GetBandImportance(3000));
            Assert.Equal(double.MinValue, SIIConstance.GetVocalEffort(125));
            Assert.Equal(double.MinValue, SIIConstance.GetRefInternalNoiseSpectrum(6000));
        }

        [Fact]
        public void HearingLevelIsRaisedToSoundPressureLevelOnlyAtTableFrequencies()
        {
            Assert.Equal(30.0, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(1000, 20)).Y, 6);
            Assert.Equal(22.4, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(125, 0)).Y, 6);
            Assert.Equal(28.8, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(8000, 10)).Y, 6);
            var between = VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(1001, 20));
            Assert.Equal(1001, between.X);
            Assert.Equal(20, between.Y);
        }

        [Fact]
        public void OctaveFrequenciesAreFoundByTheirPosition()
        {
            var frequencies = OctaveFrequencies.Instance;
            Assert.Equal(frequencies.FrequencyArray.Length, ((System.Collections.Generic.ICollection<int>)frequencies).Count);
            for (int i = 0; i < frequencies.FrequencyArray.Length; i++)
                Assert.Equal(i, frequencies.IndexOf(frequencies[i]));
            Assert.Equal(~1, frequencies.IndexOf(64));
        }
    }
}
