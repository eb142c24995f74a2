/*
 * Keeps six signal-to-noise loss averages for a table: groups 1 and 2, each for the primary ear,
 * the secondary ear and both ears. The values are recomputed from the session's BKB SIN data. The
 * constructor subscribes to the session holder's Tests changes. A test change, Refresh or SwapEars
 * then reruns UpdateData, and Dispose removes the subscription. UpdateData either clears all six
 * values or computes each one through BkbEarViewModel.GetSnrLossAverage. The ear side passed in is
 * chosen from the current primary and secondary ears.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    #region Using Directives

    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using EvnoVik;
    using System.Collections.Generic;
    using System.ComponentModel;

    #endregion

    public class BkbTableViewModel : ViewModel
    {
        #region Constructors

        /// <summary>
        /// UpdateData runs right after subscribing, so the table is filled at creation rather than
        /// at the first test change. Only the data provider's session holder is kept.
        /// </summary>
        public BkbTableViewModel(Ear primaryEar, IDataProvider dataProvider)
        {
            PrimaryEar = primaryEar;
            // At construction the secondary ear is always the other ear of the primary one.
            SecondaryEar = EarUtil.GetOtherEar(primaryEar);
            sessionHolder = dataProvider.SessionHolder;
            sessionHolder.Add(x => x.Tests, OnSessionTestsChanged);
            UpdateData();
        }

        #endregion

        /// <summary>
        /// These three helpers differ only in the EarSide passed to the shared averaging method.
        /// </summary>
        private static SignalToNoiseRatio GetRightAverage(List<BqDataPoint> groupDataPoints)
        {
            return BkbEarViewModel.GetSnrLossAverage(groupDataPoints, EarSide.Right);
        }

        private static SignalToNoiseRatio GetLeftAverage(List<BqDataPoint> groupDataPoints)
        {
            return BkbEarViewModel.GetSnrLossAverage(groupDataPoints, EarSide.Left);
        }

        private static SignalToNoiseRatio GetBothAverage(List<BqDataPoint> groupDataPoints)
        {
            return BkbEarViewModel.GetSnrLossAverage(groupDataPoints, EarSide.Both);
        }

        /// <summary>
        /// This holder is the source for every value and carries the Tests subscription that
        /// Dispose removes.
        /// </summary>
        private readonly PrincipalHolder<Session> sessionHolder;

        private Ear primaryEar;
        private Ear secondaryEar;
        private SignalToNoiseRatio primaryEarGroup1SnrLossAverage;
        private SignalToNoiseRatio secondaryEarGroup1SnrLossAverage;
        private SignalToNoiseRatio primaryEarGroup2SnrLossAverage;
        private SignalToNoiseRatio secondaryEarGroup2SnrLossAverage;
        private SignalToNoiseRatio bothEarsGroup1SnrLossAverage;
        private SignalToNoiseRatio bothEarsGroup2SnrLossAverage;

        #region Public Properties

        public Ear PrimaryEar
        {
            get => primaryEar;
            set => SetProperty(ref primaryEar, value);
        }

        public Ear SecondaryEar
        {
            get => secondaryEar;
            set => SetProperty(ref secondaryEar, value);
        }

        public SignalToNoiseRatio PrimaryEarGroup1SnrLossAverage
        {
            get => primaryEarGroup1SnrLossAverage;
            set => SetProperty(ref primaryEarGroup1SnrLossAverage, value);
        }

        public SignalToNoiseRatio SecondaryEarGroup1SnrLossAverage
        {
            get => secondaryEarGroup1SnrLossAverage;
            set => SetProperty(ref secondaryEarGroup1SnrLossAverage, value);
        }

        public SignalToNoiseRatio PrimaryEarGroup2SnrLossAverage
        {
            get => primaryEarGroup2SnrLossAverage;
            set => SetProperty(ref primaryEarGroup2SnrLossAverage, value);
        }

        public SignalToNoiseRatio SecondaryEarGroup2SnrLossAverage
        {
            get => secondaryEarGroup2SnrLossAverage;
            set => SetProperty(ref secondaryEarGroup2SnrLossAverage, value);
        }

        public SignalToNoiseRatio BothEarsGroup1SnrLossAverage
        {
            get => bothEarsGroup1SnrLossAverage;
            set => SetProperty(ref bothEarsGroup1SnrLossAverage, value);
        }

        public SignalToNoiseRatio BothEarsGroup2SnrLossAverage
        {
            get => bothEarsGroup2SnrLossAverage;
            set => SetProperty(ref bothEarsGroup2SnrLossAverage, value);
        }

        #endregion

        #region Public Methods

        public void Refresh()
        {
            UpdateData();
        }

        /// <summary>
        /// The primary ear flips first, then the secondary ear is derived from the new primary. For
        /// example, Right/Left becomes Left/Right. Deriving it from the old primary would leave
        /// both ears equal.
        /// </summary>
        public void SwapEars()
        {
            PrimaryEar = EarUtil.GetOtherEar(PrimaryEar);
            SecondaryEar = EarUtil.GetOtherEar(PrimaryEar);

            UpdateData();
        }

        #endregion

        private void OnSessionTestsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        public void UpdateData()
        {
            // Any null link in this chain gives null, which clears the table below.
            var bkbSinData = sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession?.AudData?.BkbSinData;
            var speechTest = sessionHolder.Principal?.FindTest<Speech>();

            // Missing BKB data clears every value, even when a matching test exists.
            if (bkbSinData == null)
            {
                BkbTableViewWithoutData();
                return;
            }

            // Without a Speech test, a BkbTest must exist for values to be computed. When a Speech
            // test is found, the BkbTest lookup is skipped.
            if (speechTest == null)
            {
                if (sessionHolder.Principal?.FindTest<BkbTest>() == null)
                {
                    BkbTableViewWithoutData();
                    return;
                }
            }

            // Either group may be null when CalculatedData is null. It is passed on as is to the
            // averaging helpers.
            var group1DataPoints = bkbSinData.CalculatedData?.Group1;
            var group2DataPoints = bkbSinData.CalculatedData?.Group2;

            // Any ear other than Ear.Right selects the left average. With PrimaryEar Left and
            // SecondaryEar Right, the primary values are left averages and the secondary values
            // are right averages.
            PrimaryEarGroup1SnrLossAverage = Equals(PrimaryEar, Ear.Right) ? GetRightAverage(group1DataPoints) : GetLeftAverage(group1DataPoints);
            SecondaryEarGroup1SnrLossAverage = Equals(SecondaryEar, Ear.Right) ? GetRightAverage(group1DataPoints) : GetLeftAverage(group1DataPoints);
            PrimaryEarGroup2SnrLossAverage = Equals(PrimaryEar, Ear.Right) ? GetRightAverage(group2DataPoints) : GetLeftAverage(group2DataPoints);
            SecondaryEarGroup2SnrLossAverage = Equals(SecondaryEar, Ear.Right) ? GetRightAverage(group2DataPoints) : GetLeftAverage(group2DataPoints);
            BothEarsGroup1SnrLossAverage = GetBothAverage(group1DataPoints);
            BothEarsGroup2SnrLossAverage = GetBothAverage(group2DataPoints);
        }

        /// <summary>
        /// Sets all six averages to null, which is the state shown when there is no usable data.
        /// </summary>
        private void BkbTableViewWithoutData()
        {
            PrimaryEarGroup1SnrLossAverage = null;
            SecondaryEarGroup1SnrLossAverage = null;
            PrimaryEarGroup2SnrLossAverage = null;
            SecondaryEarGroup2SnrLossAverage = null;
            BothEarsGroup1SnrLossAverage = null;
            BothEarsGroup2SnrLossAverage = null;
        }

        /// <summary>
        /// Removing the handler stops the session holder from calling UpdateData on this disposed
        /// instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            sessionHolder.Remove(x => x.Tests, OnSessionTestsChanged);
        }
    }
}
