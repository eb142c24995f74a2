/*
 * Fills three QuickSinEarTableViewModel rows, one each for the primary ear, the secondary ear and
 * both ears, from the session's QuickSIN calculated data. Each row holds a group 1 and a group 2
 * result. The constructor subscribes to the session holder's Tests changes. A test change, Refresh
 * or SwapEars reruns UpdateData, and Dispose unsubscribes. The three row objects are created once
 * and never replaced; UpdateData only reassigns their values.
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
    using QuickSinGroup = EvnoVik.QuickSinGroup;
    using System.ComponentModel;

    #endregion

    public class QuickSinResultsTableViewModel : ViewModel
    {
        private readonly PrincipalHolder<Session> sessionHolder;

        private Ear primaryEar;
        private Ear secondaryEar;

        #region Constructors

        /// <summary>
        /// The session holder is stored as given. UpdateData runs after subscribing, so the rows
        /// are filled at creation.
        /// </summary>
        public QuickSinResultsTableViewModel(Ear primaryEar, PrincipalHolder<Session> session)
        {
            PrimaryEar = primaryEar;
            SecondaryEar = EarUtil.GetOtherEar(primaryEar);
            sessionHolder = session;
            sessionHolder.Add(x => x.Tests, OnSessionTestsChanged);
            UpdateData();
        }

        #endregion

        #region Public Properties

        public Ear PrimaryEar
        {
            get => primaryEar;
            private set => SetProperty(ref primaryEar, value);
        }

        /// <summary>
        /// UpdateData never reads SecondaryEar. The secondary row is chosen from PrimaryEar alone.
        /// </summary>
        public Ear SecondaryEar
        {
            get => secondaryEar;
            set => SetProperty(ref secondaryEar, value);
        }

        /// <summary>
        /// The rows are get-only and created with the instance, so consumers keep the same row
        /// objects across updates.
        /// </summary>
        public QuickSinEarTableViewModel QuickSinTestResultsPrimary { get; } = new QuickSinEarTableViewModel();

        public QuickSinEarTableViewModel QuickSinTestResultsSecondary { get; } = new QuickSinEarTableViewModel();

        public QuickSinEarTableViewModel QuickSinTestResultsBoth { get; } = new QuickSinEarTableViewModel();

        #endregion

        #region Public Methods

        public void Refresh()
        {
            UpdateData();
        }

        /// <summary>
        /// PrimaryEar flips first so SecondaryEar is derived from the new value. For example,
        /// Right/Left becomes Left/Right.
        /// </summary>
        public void SwapEars()
        {
            PrimaryEar = EarUtil.GetOtherEar(PrimaryEar);
            SecondaryEar = EarUtil.GetOtherEar(PrimaryEar);
            UpdateData();
        }

        /// <summary>
        /// The handler is removed before base disposal so later test changes no longer reach
        /// UpdateData.
        /// </summary>
        public override void Dispose()
        {
            sessionHolder.Remove(x => x.Tests, OnSessionTestsChanged);

            base.Dispose();
        }

        private void OnSessionTestsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        #endregion

        private void UpdateData()
        {
            // The rows are cleared here only when neither a Speech test nor a QuickSinTest is
            // found. If either test exists, execution continues even when no QuickSIN data is
            // present.
            if (sessionHolder.Principal?.FindTest<Speech>() == null)
            {
                if (sessionHolder.Principal?.FindTest<QuickSinTest>() == null)
                {
                    QuickSinTestResultsPrimary.QuickSinEar1 = null;
                    QuickSinTestResultsPrimary.QuickSinEar2 = null;

                    QuickSinTestResultsSecondary.QuickSinEar1 = null;
                    QuickSinTestResultsSecondary.QuickSinEar2 = null;

                    QuickSinTestResultsBoth.QuickSinEar1 = null;
                    QuickSinTestResultsBoth.QuickSinEar1 = null;
                    QuickSinTestResultsBoth.QuickSinEar2 = null;

                    return;
                }
            }

            // Any null link in this chain leaves quickSin null, and then every row value below is
            // set to null.
            var quickSin = sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession?.AudData?.QuickSinData;
            var speechQuickSinSessionExists = quickSin != null;

            // A group is null when the data exists but CalculatedData is null. The null group is
            // then passed on to GetQuickSinEarData.
            var quickSinGroup1 = speechQuickSinSessionExists ? quickSin.CalculatedData?.Group1 : null;
            var quickSinGroup2 = speechQuickSinSessionExists ? quickSin.CalculatedData?.Group2 : null;

            // Any PrimaryEar other than Ear.Right selects left-ear data. With PrimaryEar Left, the
            // primary row gets left data for both groups.
            QuickSinTestResultsPrimary.QuickSinEar1 = speechQuickSinSessionExists ? Equals(PrimaryEar, Ear.Right) ? GetRightEar(quickSinGroup1) : GetLeftEar(quickSinGroup1) : null;
            QuickSinTestResultsPrimary.QuickSinEar2 = speechQuickSinSessionExists ? Equals(PrimaryEar, Ear.Right) ? GetRightEar(quickSinGroup2) : GetLeftEar(quickSinGroup2) : null;

            // The secondary row takes the opposite side of PrimaryEar. With PrimaryEar Right, it
            // gets left data.
            QuickSinTestResultsSecondary.QuickSinEar1 = speechQuickSinSessionExists ? Equals(PrimaryEar, Ear.Right) ? GetLeftEar(quickSinGroup1) : GetRightEar(quickSinGroup1) : null;
            QuickSinTestResultsSecondary.QuickSinEar2 = speechQuickSinSessionExists ? Equals(PrimaryEar, Ear.Right) ? GetLeftEar(quickSinGroup2) : GetRightEar(quickSinGroup2) : null;

            QuickSinTestResultsBoth.QuickSinEar1 = speechQuickSinSessionExists ? GetBothEars(quickSinGroup1) : null;
            QuickSinTestResultsBoth.QuickSinEar2 = speechQuickSinSessionExists ? GetBothEars(quickSinGroup2) : null;
        }

        /// <summary>
        /// These three helpers differ only in the EarSide passed to
        /// QuickSinEarViewModel.GetQuickSinEarData.
        /// </summary>
        private static QuickSinEar GetRightEar(QuickSinGroup quickSinGroup)
        {
            return QuickSinEarViewModel.GetQuickSinEarData(quickSinGroup, EarSide.Right);
        }

        private static QuickSinEar GetLeftEar(QuickSinGroup quickSinGroup)
        {
            return QuickSinEarViewModel.GetQuickSinEarData(quickSinGroup, EarSide.Left);
        }

        private static QuickSinEar GetBothEars(QuickSinGroup quickSinGroup)
        {
            return QuickSinEarViewModel.GetQuickSinEarData(quickSinGroup, EarSide.Both);
        }
    }
}
