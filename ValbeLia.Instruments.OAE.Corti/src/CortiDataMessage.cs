/*
 * Holds the measured values for one frequency of a test. P1 and P2 are settable only inside this
 * assembly and are exposed read-only as L1 and L2. A new instance starts with Result.NoResult, and
 * Serialize and Dispose do nothing.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.Instruments.OAE.Corti
{
    public class CortiDataMessage : ITestData
    {
        internal int P1 { get; set; }

        internal int P2 { get; set; }

        public string FrequencyLabel { get; set; }

        public double Emission { get; set; }

        public double NF { get; set; }

        public double NumberOfBlockAcceptedPercent { get; set; }

        public double SNR { get; set; }

        public Result Result { get; set; }

        /// <summary>
        /// L1 and L2 simply mirror P1 and P2, so setting P1 to 65 makes L1 read 65.
        /// </summary>
        public int L1 => P1;

        public int L2 => P2;

        public CortiDataMessage()
        {
            Result = Result.NoResult;
        }

        public void Serialize(ISerializer serializer)
        {
        }

        public void Dispose()
        {
        }
    }
}
