/*
 * Checks two lookup tables. The first is the hearing-level to sound-pressure-level conversion in
 * VisibleSpeechConstants, which adds a per-frequency offset only when the point's X is a table
 * frequency and otherwise returns the point unchanged. The second is the OctaveFrequencies
 * singleton, whose IndexOf must find every frequency at its own position and report a missing one
 * as a negative value.
 */
using Ixtador.Spirit.DataStructures;
using Xunit;

namespace AUDCommonCE.Tests
{
    public class TablesTests
    {
        [Fact]
        public void HearingLevelIsRaisedToSoundPressureLevelOnlyAtTableFrequencies()
        {
            // At 1000 Hz, 20 dB HL becomes 30 dB SPL, an offset of 10. At 125 Hz the offset is
            // 22.4, and at 8000 Hz it is 18.8 (10 + 18.8 = 28.8). Each result is compared to 6
            // decimal places.
            Assert.Equal(30.0, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(1000, 20)).Y, 6);
            Assert.Equal(22.4, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(125, 0)).Y, 6);
            Assert.Equal(28.8, VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(8000, 10)).Y, 6);
            // 1001 Hz is not in the table, so both coordinates come back as given, with no
            // interpolation from the neighbouring 1000 Hz entry.
            var between = VisibleSpeechConstants.ConvertHL2SPL(new XYPoint(1001, 20));
            Assert.Equal(1001, between.X);
            Assert.Equal(20, between.Y);
        }

        [Fact]
        public void OctaveFrequenciesAreFoundByTheirPosition()
        {
            var frequencies = OctaveFrequencies.Instance;
            // The count seen through ICollection<int> must equal the backing array's length, so
            // the collection view and the array hold the same entries.
            Assert.Equal(frequencies.FrequencyArray.Length, ((System.Collections.Generic.ICollection<int>)frequencies).Count);
            for (int i = 0; i < frequencies.FrequencyArray.Length; i++)
                Assert.Equal(i, frequencies.IndexOf(frequencies[i]));
            // 64 is not in the table. The result ~1 (that is -2) reads like an Array.BinarySearch
            // result: the complement of the index where the value would be inserted.
            Assert.Equal(~1, frequencies.IndexOf(64));
        }
    }
}
