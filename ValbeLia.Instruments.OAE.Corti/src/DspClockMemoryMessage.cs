namespace ValbeLia.Instruments.OAE.Corti
{
    /// <summary>
    /// This message is a summary of the clock memory that enables the creation of 
    /// Corti.Messages.ClockTable required to communicate with the Corti hardware.
    /// </summary>
    public class DspClockMemoryMessage : IDspClockMemory
    {
        /// <summary>
        /// Sentinel a left or right pointer holds when that ear has no stored result.
        /// </summary>
        private const uint NoResults = 0x0FFF;

        /// <summary>
        /// Defaults describe an empty device in save-all mode: equal pointers and no ear results,
        /// so the count is zero.
        /// </summary>
        public DspClockMemoryMessage()
        {
            PointerWrite = PointerRead = 0;
            PointerLeft = PointerRight = NoResults;
            NamesPresent = false;
            IsSaveAllMode = true;
            TestCount = 0;
        }

        /// <summary>
        /// Words are taken in a fixed order: write, read, left, right, save mode, names flag; the
        /// array needs at least six entries or indexing throws.
        /// </summary>
        public DspClockMemoryMessage(uint[] cmosMemoryWords, bool firmwareSupports500Tests)
        {
            PointerWrite = cmosMemoryWords[0];
            PointerRead = cmosMemoryWords[1];
            PointerLeft = cmosMemoryWords[2];
            PointerRight = cmosMemoryWords[3];
            IsSaveAllMode = cmosMemoryWords[4] == 0x1;
            // A zero word means names are stored, the inverse of the save-mode word, where one
            // means save-all.
            NamesPresent = cmosMemoryWords[5] == 0x0;
            CalculateTestCount(firmwareSupports500Tests);
        }

        public uint PointerWrite { get; }
        public uint PointerRead { get; }
        public uint PointerLeft { get; }
        public uint PointerRight { get; }
        public bool IsSaveAllMode { get; }
        public bool NamesPresent { get; private set; }
        public int TestCount { get; private set; }

        public bool HasPointerLeftTest => PointerLeft != NoResults;
        public bool HasPointerRightTest => PointerRight != NoResults;

        /// <summary>
        /// Only the names flag can change after construction; the test count is not recalculated.
        /// </summary>
        public void Update(bool hasNames)
        {
            NamesPresent = hasNames;
        }

        public override string ToString()
        {
            return $"DspClockMemory: PointerWrite {PointerWrite}, " +
                $"PointerRead {PointerRead},  PointerLeft {PointerLeft}, " +
                $"PointerRight {PointerRight}, IsSaveAllMode {IsSaveAllMode}, " +
                $"NamesPresent {NamesPresent}";
        }

        private void CalculateTestCount(bool firmwareSupports500Tests)
        {
            var testCount = 0;
            // only in SaveAllMode is there a time window 
            // where the first test is written, but not the second
            // which leads to a clockTable where only the first element is valid and the second is undefined
            // and then causes a ReadHistory exception, when the instrument finishes the current test.
            if (IsSaveAllMode)
            {
                // Read at or behind write means no wrap, so the gap is the count; equal pointers
                // give zero.
                if (PointerRead <= PointerWrite)
                {
                    // clock table is empty or test count is between 1 and 511/383
                    testCount = (int)(PointerWrite - PointerRead);
                }
                else
                {
                    // the write pointer has wrapped around
                    testCount = (int)(firmwareSupports500Tests ? 
                        0x200 + PointerWrite - PointerRead : 0x180 + PointerWrite - PointerRead);
                }
            }
            else
            {
                // one test at the write and one at the read position
                if (PointerLeft != NoResults)
                {
                    // Outside save-all mode at most two tests exist, one per ear that holds a
                    // result.
                    testCount++;
                }
                if (PointerRight != NoResults)
                {
                    testCount++;
                }
            }

            TestCount = testCount;
        }
    }
}
