/*
 * Builds DspClockMemoryMessage from six raw words: the write pointer, the read pointer, the left
 * and right result words, and two words set to 1 in the save-all rows and 0 in the save-last rows.
 * It checks the mode, whether names are present, and the test count.
 */
using ValbeLia.Instruments.OAE.Corti;
using Xunit;

namespace ValbeLia.Instruments.OAE.Corti.Tests
{
    public class DspClockMemoryMessageTests
    {
        /// <summary>
        /// Marks an ear without a stored result; in the save-last rows each side holding it adds no
        /// test.
        /// </summary>
        private const uint NoResults = 0x0FFF;

        [Theory]
        // Save-all mode: the tests between the read and the write pointer.
        [InlineData(40u, 10u, true, 30)]
        // The write pointer has wrapped: 512 slots with 500-test firmware, 384 before.
        [InlineData(5u, 500u, true, 17)]
        [InlineData(5u, 380u, false, 9)]
        public void SaveAllModeCountsTheTestsBetweenThePointers(uint write, uint read, bool firmwareSupports500Tests, int testCount)
        {
            // Without a wrap the count is write minus read (40 - 10 = 30). Wrapped, it is slots
            // minus read plus write: 512 - 500 + 5 = 17, or 384 - 380 + 5 = 9.
            var memory = new DspClockMemoryMessage(new[] { write, read, NoResults, NoResults, 1u, 1u }, firmwareSupports500Tests);

            Assert.True(memory.IsSaveAllMode);
            Assert.False(memory.NamesPresent);
            Assert.Equal(testCount, memory.TestCount);
        }

        [Theory]
        [InlineData(3u, NoResults, 1)]
        [InlineData(NoResults, 4u, 1)]
        [InlineData(3u, 4u, 2)]
        public void SaveLastModeCountsOneTestPerEarHoldingAResult(uint left, uint right, int testCount)
        {
            var memory = new DspClockMemoryMessage(new[] { 90u, 10u, left, right, 0u, 0u }, true);

            Assert.False(memory.IsSaveAllMode);
            Assert.True(memory.NamesPresent);
            Assert.Equal(testCount, memory.TestCount);
        }
    }
}
