using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using EvnoVik;
using EarSide = EvnoVik.EarSide;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    /// <summary>
    /// Used to hold SIN data for the user control.
    /// </summary>
    public class BkbQuickSinData
    {
        /// <summary>
        /// The test EAR
        /// </summary>
        public Ear Ear { get; set; }

        /// <summary>
        /// GroupName
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Phrase Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Word List
        /// </summary>
        public string WordList { get; set; }

        /// <summary>
        /// TotalSNR
        /// </summary>
        public SignalToNoiseRatio TotalSNR { get; set; }

        /// <summary>
        /// SNR_50 value.
        /// </summary>
        public SignalToNoiseRatio Snr50 { get; set; }

        /// <summary>
        /// Audiometer intensity for 100% accuracy (dB HL)
        /// </summary>
        public Decibel IntensityHl { get; set; }
    }

    /// <summary>
    /// This is the data object model for the speech screener SIN table in the analysis view.
    /// </summary>
    public class BkbQuickSinTableViewModel : ViewModel
    {
        /// <summary>
        /// Fixed at construction; it decides which tests' rows this table shows.
        /// </summary>
        private readonly Ear earSide;

        /// <summary>
        /// This is the list of data objects for the SIN table.
        /// </summary>
        public ObservableCollection<BkbQuickSinData> Tests { get; } = new ObservableCollection<BkbQuickSinData>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="ear">Ear side</param>
        public BkbQuickSinTableViewModel(Ear ear)
        {
            earSide = ear;
        }

        /// <summary>
        /// This method is used to update the SIN table.
        /// </summary>
        /// <param name="session">The active session.</param>
        public void Update(Session session)
        {
            // Cleared first, so a missing session leaves an empty table. The change event is
            // raised on both paths so the view redraws.
            Tests.Clear();
            AudSession audSession = session?.SpiritIIAudData?.DeviceAudSession;

            if (audSession == null)
            {
                RaisePropertyChangedEvent(nameof(Tests));
                return;
            }

            // QuickSIN rows always come before BKB-SIN rows.
            Update(audSession.AudData?.QuickSinData);
            Update(audSession.AudData?.BkbSinData);

            RaisePropertyChangedEvent(nameof(Tests));
        }

        private void Update(BkbSinData bkbSinData)
        {
            if (bkbSinData == null)
            {
                return;
            }

            // Unknown-ear tests appear only in the Right table, after the right-ear tests. Each
            // row keeps the ear recorded in its test, so such a row does not carry Right.
            var bkbSinTests = bkbSinData.BkbSinTest.Where(m => Equals(m.EarSide, earSide.ToShelbyEarSide())).ToList();

            if (Equals(earSide, Ear.Right))
            {
                //Right also shows Unknown
                bkbSinTests.AddRange(bkbSinData.BkbSinTest.Where(m => Equals(m.EarSide, EarSide.Unknown)));
            }

            foreach (BkbSinDataBkbSinTest bkbSin in bkbSinTests)
            {
                // GroupID is formatted with the invariant culture so it reads the same in every
                // locale. TotalSNR carries the test's SNR loss.
                Tests.Add(new BkbQuickSinData
                {
                    Ear = bkbSin.EarSide.FromShelbyEarSide(),
                    Type = Properties.Resources.BkbPhrase,
                    GroupName = bkbSin.GroupID.ToString(CultureInfo.InvariantCulture),
                    IntensityHl = new Decibel(bkbSin.Intensity),
                    Snr50 = new SignalToNoiseRatio(bkbSin.SNR50),
                    TotalSNR = new SignalToNoiseRatio(bkbSin.SNRLoss),
                    WordList = bkbSin.Track.WordlistName
                });
            }
        }

        private void Update(QuickSinData quickSinData)
        {
            if (quickSinData == null)
            {
                return;
            }

            // Same ear rule and ordering as the BKB-SIN rows.
            var quickSinTests = quickSinData.QuickSinTest.Where(m => Equals(m.EarSide, earSide.ToShelbyEarSide())).ToList();

            if (Equals(earSide, Ear.Right))
            {
                //Right also shows Unknown
                quickSinTests.AddRange(quickSinData.QuickSinTest.Where(m => Equals(m.EarSide, EarSide.Unknown)));
            }

            foreach (QuickSinDataQuickSinTest quickSin in quickSinTests)
            {
                Tests.Add(new BkbQuickSinData
                {
                    Ear = quickSin.EarSide.FromShelbyEarSide(),
                    Type = Properties.Resources.QuickSinPhrase,
                    GroupName = quickSin.GroupID.ToString(CultureInfo.InvariantCulture),
                    IntensityHl = new Decibel(quickSin.Intensity),
                    Snr50 = new SignalToNoiseRatio(quickSin.SNR50),
                    TotalSNR = new SignalToNoiseRatio(quickSin.SNRLoss),
                    WordList = quickSin.Track.WordlistName
                });
            }
        }
    }
}
