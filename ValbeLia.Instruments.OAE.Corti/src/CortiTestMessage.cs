/*
 * Holds one test record read from the Corti device, shared by its DP and TE variants. Raw device
 * codes are translated as they are set: a name pointer of 255 marks the test as unnamed, and the
 * pass code is mapped to a TestStatus. Per-frequency data and frequency labels live in private
 * lists that callers extend only through the Add methods, which skip duplicates. Tests compare by
 * creation date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.Instruments.OAE.Corti
{
    public abstract class CortiTestMessage : IOAEScreenerTest
    {
        /// <summary>
        /// Name pointer value meaning no patient name is attached.
        /// </summary>
        private const uint NoName = 255;

        protected List<ITestData> testDataList = new List<ITestData>();
        private List<FrequencyLabel> frequencyLabels = new List<FrequencyLabel>();

        private int passTest;
        private uint namePointer;

        /// <summary>
        /// 'L' means the left ear; any other character reports the right ear.
        /// </summary>
        internal char ear = 'L';
        internal int TeTestTime { get; set; }
        internal uint Blocks { get; set; }
        internal uint FrequencySet { get; set; }
        internal int testType;
        protected CortiTestMessage()
        {
        }

        /// <summary>
        /// Setting this also updates IsUnnamed: 255 sets it true and 3 sets it false.
        /// </summary>
        internal uint NamePointer
        {
            get => namePointer;
            set
            {
                namePointer = value;
                IsUnnamed = namePointer == NoName;
            }
        }

        /// <summary>
        /// Stores the raw code and derives TestStatus. Codes -4 through 1 map to their matching
        /// statuses, and 2 or any unknown code gives None.
        /// </summary>
        internal int PassTest
        {
            get => passTest;
            set
            {
                passTest = value;
                switch (value)
                {
                    case (int)Instruments.OAE.Corti.PastTest.CannotObtainingP:
                        TestStatus = TestStatus.CannotObtainingP;
                        break;
                    case (int)PastTest.SealError:
                        TestStatus = TestStatus.SealError;
                        break;
                    case (int)PastTest.BadTest:
                        TestStatus = TestStatus.BadTest;
                        break;
                    case (int)PastTest.Disable:
                        TestStatus = TestStatus.Disable;
                        break;
                    case (int)PastTest.Refer:
                        TestStatus = TestStatus.Refer;
                        break;
                    case (int)PastTest.Pass:
                        TestStatus = TestStatus.Pass;
                        break;
                    default:
                        TestStatus = TestStatus.None;
                        break;
                }
            }
        }

        public IEnumerable<FrequencyLabel> FrequencyLabels => frequencyLabels;

        public uint RecordVersion { get; set; }

        public uint Id { get; set; }

        /// <summary>
        /// The raw number as text, so 3 gives "3".
        /// </summary>
        public string TestType => $"{testType}";

        public uint NumberFrequencies { get; set; }

        public DateTime CreationDate { get; set; }

        public string Protocol { get; set; }

        public Ear Ear => ear == 'L' ? Ear.Left : Ear.Right;

        public uint TAvg { get; set; }

        public double PassSNR { get; set; }

        public uint PassFrequencies { get; set; }

        public int MinPassValue { get; set; }

        public bool AutoStopFlag { get; set; }

        public bool ReverseFrequencyFlag { get; set; }

        public TestStatus TestStatus { get; set; }

        public bool IsUnnamed { get; set; }

        public string PatientIdentifier1 { get; set; }

        public string PatientIdentifier2 { get; set; }

        public string InstrumentSerialNo { get; set; }

        public string ProbeSerial { get; set; }

        public uint SaveSetting { get; set; }

        public IEnumerable<ITestData> TestDataList
        {
            get => testDataList; set { } // ignore it. the internal list should be used in order to avoid being trampled.
        }

        public bool Marked { get; set; }
        public bool ShowNormData { get; set; }

        /// <summary>
        /// Two-line summary followed by a blank line; unnamed tests print "Unnamed" instead of both
        /// identifiers.
        /// </summary>
        public override string ToString()
        {
            string patient = IsUnnamed ? "Unnamed" : $"{PatientIdentifier1} {PatientIdentifier2}";
            return $"{CreationDate}\tSN {InstrumentSerialNo}\t{patient}\n" +
                   $"Test# {Id}\t{Ear} ear\t\t{Protocol}\t{TestStatus}\n\n";
        }

        /// <summary>
        /// Uses Contains, so adding the same instance twice keeps a single entry.
        /// </summary>
        public void AddTestData(ITestData data)
        {
            if (!testDataList.Contains(data))
            {
                testDataList.Add(data);
            }
        }

        /// <summary>
        /// Labels are unique by text, so adding "2000" twice stores one label.
        /// </summary>
        public void AddFrequencyLabel(string label)
        {
            if (frequencyLabels.Any(x => x.Label == label))
            {
                return;
            }

            frequencyLabels.Add(new FrequencyLabel(label));
        }

        /// <summary>
        /// Orders by CreationDate. Any object that is not a CortiTestMessage, including null,
        /// returns 1 and sorts before this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            return obj is CortiTestMessage other ? CreationDate.CompareTo(other.CreationDate) : 1;
        }
    }

    /// <summary>
    /// DP variant adding TargetP1 and TargetP2; ParseTestDataList turns it into a DpTest.
    /// </summary>
    public class DpTestMessage : CortiTestMessage, IDpTest
    {
        public double TargetP1 { get; set; }

        public double TargetP2 { get; set; }

        public DpTestMessage()
        {
        }
    }

    /// <summary>
    /// TE variant adding TePeak and TargetP; ParseTestDataList turns it into a TeTest.
    /// </summary>
    public class TeTestMessage : CortiTestMessage, ITeTest
    {
        public double TePeak { get; set; }
        public double TargetP { get; set; }

        public TeTestMessage()
        {
        }
    }
}
