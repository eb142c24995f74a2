/*
 * Holds the state of the pure-tone audiometry screen: the audiogram charts, a Stenger view for
 * low-frequency pure-tone tests and an Amclass table. It also holds flags for which panels are
 * expanded or shown. All three parts read from the same data provider. The main office's
 * PropertyChanged event reports changes to the session and to the dual-graph setting. A session
 * change replaces the Stenger and Amclass view models outright, then recomputes the panel flags
 * through UpdateViews, the same step the constructor ends with.
 */
using System.ComponentModel;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.PureToneViews
{
    public class AudiometryToneViewModel : IxtadorCore.Framework.ViewModel
    {
        #region Fields

        private readonly IMainOffice mainOffice;

        private readonly IDataProvider dataProvider;

        private bool isAmclassTableViewExpanded;

        private bool isStengerViewExpanded;

        private bool isDualGraphView;

        private bool showAmclassTable;

        private bool showTestDetails;

        private StengerViewModel stengerViewModel;

        private AmclassTableViewModel amclassTableViewModel;

        #endregion Fields

        #region Ctor

        public AudiometryToneViewModel(IConfiguration configuration, AudiogramFormat audiogramFormat, IMainOffice mainOffice, IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            this.mainOffice = mainOffice;
            this.AudiogramViewModel = new AudiogramViewModel(configuration, mainOffice, dataProvider, audiogramFormat);
            StengerViewModel = new StengerViewModel(dataProvider, ValbeLia.GaldaLin.Domain.Model.TestType.PureToneLowFrequency, false);
            AmclassTableViewModel = new AmclassTableViewModel(dataProvider);
            // Dual-graph mode is read once here; afterwards it changes only through the
            // property-changed handler.
            IsDualGraphView = mainOffice.IsAudiogramDualGraphView;
            mainOffice.PropertyChanged += OnMainOfficePropertyChangedEvent;

            UpdateViews();
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Reads through to whichever Stenger view model is current, and that one is replaced when
        /// the session changes.
        /// </summary>
        public bool IsEditable
        {
            get { return this.StengerViewModel.IsEditable; }
        }

        public StengerViewModel StengerViewModel
        {
            get { return this.stengerViewModel; }
            set { SetProperty(ref this.stengerViewModel, value); }
        }

        public AudiogramViewModel AudiogramViewModel { get; }

        public AmclassTableViewModel AmclassTableViewModel
        {
            get { return this.amclassTableViewModel; }
            set { SetProperty(ref this.amclassTableViewModel, value); }
        }

        public bool IsAmclassTableViewExpanded
        {
            get { return this.isAmclassTableViewExpanded; }
            set { SetProperty(ref this.isAmclassTableViewExpanded, value); }
        }

        public bool IsStengerViewExpanded
        {
            get { return this.isStengerViewExpanded; }
            set { SetProperty(ref this.isStengerViewExpanded, value); }
        }

        public bool IsDualGraphView
        {
            get { return this.isDualGraphView; }
            private set { SetProperty(ref this.isDualGraphView, value); }
        }

        public bool ShowAmclassTable
        {
            get { return this.showAmclassTable; }
            set { SetProperty(ref this.showAmclassTable, value); }
        }

        public bool ShowTestDetails
        {
            get { return this.showTestDetails; }
            set { SetProperty(ref this.showTestDetails, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reloads data in all three audiogram charts before the Stenger and Amclass views. It
        /// reuses the existing view models rather than creating new ones.
        /// </summary>
        public void Refresh()
        {
            this.AudiogramViewModel.PrimaryEarViewModel.UpdateData();
            this.AudiogramViewModel.SecondaryEarViewModel.UpdateData();
            this.AudiogramViewModel.CombinedViewModel.UpdateData();

            StengerViewModel.Refresh();
            AmclassTableViewModel.Refresh();
        }

        public void UpdateOverlays()
        {
            this.AudiogramViewModel.UpdateOverlays();
        }

        public override void Dispose()
        {
            // Detaching stops this view model from reacting to later session and dual-graph
            // changes.
            this.mainOffice.PropertyChanged -= OnMainOfficePropertyChangedEvent;
            base.Dispose();
        }

        #endregion Methods

        #region Private Methods

        private void OnMainOfficePropertyChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var propertyName = propertyChangedEventArgs.PropertyName;
            if (MainOffice.SessionPropertyName == propertyName)
            {
                // The new instances are assigned through the property setters, so bound views are
                // notified and pick them up.
                StengerViewModel = new StengerViewModel(this.dataProvider, ValbeLia.GaldaLin.Domain.Model.TestType.PureToneLowFrequency, false);
                AmclassTableViewModel = new AmclassTableViewModel(dataProvider);
                UpdateViews();
            }

            if (MainOffice.IsAudiogramDualGraphViewPropertyName == propertyName)
            {
                IsDualGraphView = mainOffice.IsAudiogramDualGraphView;
            }
        }

        /// <summary>
        /// Each panel starts expanded only when its view model reports data. This runs once after
        /// construction and again after every session change.
        /// </summary>
        private void UpdateViews()
        {
            this.IsAmclassTableViewExpanded = AmclassTableViewModel.HasData();
            this.IsStengerViewExpanded = StengerViewModel.HasData();

            var session = dataProvider.SessionHolder.Principal;
            // The value is true when there is no session or the session is not a compare session.
            // For example, a null session gives null == true, which is false; negated, that is
            // true, so the test details and the Amclass table are shown.
            var isCompareSession = !(session?.IsCompareSession == true);
            ShowTestDetails = isCompareSession;
            ShowAmclassTable = isCompareSession;
        }

        #endregion Private Methods
    }
}
