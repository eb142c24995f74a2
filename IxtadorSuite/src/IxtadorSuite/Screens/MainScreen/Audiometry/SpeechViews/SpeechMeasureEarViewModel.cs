/*
 * Keeps one ear's speech point rows and its BKB/QuickSIN table in step with the current session's
 * speech test, and lets the user add or delete speech points when editing is allowed. Two
 * PrincipalHolders watch the session and its Speech test. A change to the session's tests looks
 * the speech test up again, recomputes editability and rebuilds the rows, and a change to the
 * speech measures also rebuilds them. Main office notifications replace the watched session or
 * update the audiometer type. Editability gates both commands, and the audiometer type decides
 * whether rows come from the speech test or from the whole session.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;
using ValbeLia.IxtadorCore.Framework.Command;
using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    /// <summary>
    /// SpeechMeasureEarViewModel.
    /// </summary>
    public class SpeechMeasureEarViewModel : ViewModel
    {
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PrincipalHolder<Speech> speechHolder;
        private readonly IMainOffice mainOffice;

        private bool isEditable;
        private AudiometerType audiometerType;
        private SpeechPointViewModel selectedSpeechPointViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechMeasureEarViewModel"/> class.
        /// </summary>
        /// <param name="mainOffice">The main office.</param>
        /// <param name="ear">The ear.</param>
        public SpeechMeasureEarViewModel(IMainOffice mainOffice, Ear ear)
        {
            // Both commands read IsEditable, which starts false, so they stay disabled until
            // DetermineIsEditable grants editing.
            DeleteCommand = new DelegateCommand(DeleteExecute, DeleteCanExecute);
            AddCommand = new DelegateCommand(AddExecute, AddCanExecute);
            this.mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");

            Ear = ear;
            BkbQuickSinTableViewModel = new BkbQuickSinTableViewModel(ear);
            
            SpeechPointViewModels = new ObservableCollection<SpeechPointViewModel>();

            // The speech holder starts without a principal; the only place it gets one is
            // OnSessionTestsChanged, which looks up the session's Speech test.
            speechHolder = new PrincipalHolder<Speech>();
            speechHolder.Add(x => x.SpeechMeasures, OnSpeechMeasuresChangedEvent);
            sessionHolder = new PrincipalHolder<Session>();
            sessionHolder.Add(x => x.IsEditable, OnSessionIsEditableChangedEvent);
            sessionHolder.Add(x => x.Tests, OnSessionTestsChanged);
            sessionHolder.Principal = (Session) mainOffice.Session;
            mainOffice.PropertyChanged += OnMainOfficePropertyChangedEvent;
        }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <value>
        /// The delete command.
        /// </value>
        public DelegateCommand DeleteCommand { get; }

        /// <summary>
        /// Gets the add command.
        /// </summary>
        /// <value>
        /// The add command.
        /// </value>
        public DelegateCommand AddCommand { get; }

        /// <summary>
        /// Gets a view model of speech point.
        /// </summary>
        public ObservableCollection<SpeechPointViewModel> SpeechPointViewModels { get; }

        /// <summary>
        /// Gets the BKB quick SIN table view model.
        /// </summary>
        public BkbQuickSinTableViewModel BkbQuickSinTableViewModel { get; }

        /// <summary>
        /// Gets or sets a value indicating selected SpeechPointViewModel.
        /// </summary>
        public SpeechPointViewModel SelectedSpeechPointViewModel
        {
            get { return selectedSpeechPointViewModel; }
            set
            {
                // Delete availability depends on the selection, so the command re-queries
                // CanExecute whenever a new selection is stored.
                if (SetProperty(ref selectedSpeechPointViewModel, value, () => SelectedSpeechPointViewModel))
                {
                    DeleteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            private set
            {
                // Both commands depend on editability, so both must re-query CanExecute when it
                // flips.
                if (SetProperty(ref isEditable, value, () => IsEditable))
                {
                    AddCommand.RaiseCanExecuteChanged();
                    DeleteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the ear.
        /// </summary>
        public Ear Ear { get; }

        /// <summary>
        /// Gets or sets the audiometer type.
        /// </summary>
        public AudiometerType AudiometerType
        {
            get { return audiometerType; }
            set { SetProperty(ref audiometerType, value, ()=>AudiometerType); }
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        public void UpdateData()
        {
            // Public entry point that rebuilds the rows and the BKB/QuickSIN table from the
            // current state without recomputing editability.
            RefreshData();
        }

        private void AddExecute()
        {
            // Without a speech test there is nowhere to store the new measure, so the command does
            // nothing.
            Speech speech = speechHolder.Principal;
            if (speech == null)
            {
                return;
            }
            // The measure and point are built detached and only attached to the speech test at the
            // end, so a cancelled dialog or a dialog closed with no measurement chosen leaves the
            // test untouched.
            SpeechMeasure speechMeasure = new SpeechMeasure();
            SpeechPoint speechPoint = new SpeechPoint();
            speechMeasure.Add(speechPoint);
            SpeechMeasureEditService service = new SpeechMeasureEditService(Ear, speechMeasure, speechPoint);
            if (!service.ShowDialog())
            {
                return;
            }
            if (speechMeasure.SpeechMeasurement == null)
            {
                return;
            }

            // The sub-measurement follows from the chosen measurement: most comfortable listening
            // becomes its level, uncomfortable listening becomes the uncomfortable loudness level,
            // and every other measurement is recorded as a hearing level.
            if (speechMeasure.SpeechMeasurement.Equals(SpeechMeasurement.MostComfortableListening))
            {
                speechMeasure.SpeechSubMeasurement = SpeechSubMeasurement.MostComfortableListeningLevel;
            }
            else if (speechMeasure.SpeechMeasurement.Equals(SpeechMeasurement.UncomfortableListening))
            {
                speechMeasure.SpeechSubMeasurement = SpeechSubMeasurement.UncomfortableLoudnessLevel;
            }
            else
            {
                speechMeasure.SpeechSubMeasurement = SpeechSubMeasurement.HearingLevel;
            }
            speechPoint.Status = CompletionStatus.Successful;
            // No row is added here; the row list is rebuilt by RefreshData, which runs when the
            // speech measures change or the session's tests change.
            speech.Add(speechMeasure, speechPoint);
        }

        private bool AddCanExecute()
        {
            return IsEditable;
        }

        private void DeleteExecute()
        {
            var selectedItem = SelectedSpeechPointViewModel;
            if (selectedItem == null)
            {
                return;
            }

            // The point is removed from the domain data first, then its row is dropped and
            // disposed, and clearing the selection last disables Delete through the selection
            // setter.
            selectedItem.Delete();
            SpeechPointViewModels.Remove(selectedItem);
            selectedItem.Dispose();
            SelectedSpeechPointViewModel = null;
        }

        private bool DeleteCanExecute()
        {
            return IsEditable && SelectedSpeechPointViewModel != null;
        }

        private void OnSessionTestsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            Session session = sessionHolder.Principal;
            // The order matters: DetermineIsEditable copies the speech test's originating
            // audiometer into AudiometerType, and RefreshData then branches on that value.
            speechHolder.Principal = session?.FindTest<Speech>();
            DetermineIsEditable();
            RefreshData();
        }

        private void OnSessionIsEditableChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            DetermineIsEditable();
        }

        /// <summary>
        /// For example, an enabled view on an editable session whose audiometry came from any
        /// audiometer other than a Beldevia yields IsEditable false, as does a session without an
        /// audiometry test.
        /// </summary>
        private void DetermineIsEditable()
        {
            Session session = sessionHolder.Principal;
            Speech speech = speechHolder.Principal;
            GaldaLin.Domain.ModelEntities.Audiometry audiometry = session?.FindTest<GaldaLin.Domain.ModelEntities.Audiometry>();
            // Editing is allowed only when the view is enabled, the session is editable and its
            // audiometry came from a Beldevia; every other case forces read-only.
            if (IsEnabled && session != null &&
                session.IsEditable && audiometry != null && Equals(audiometry.OriginatingAudiometer, AudiometerType.Beldevia))
            {
                IsEditable = true;
            }
            else
            {
                IsEditable = false;
            }

            // With no speech test the previous AudiometerType is kept rather than cleared.
            if (speech != null)
            {
                AudiometerType = speech.OriginatingAudiometer;
            }
        }

        private void OnSpeechMeasuresChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            RefreshData();
        }

        private void RefreshData()
        {
            // The BKB/QuickSIN table is always fed the whole session, whatever the audiometer
            // type.
            BkbQuickSinTableViewModel.Update(sessionHolder.Principal);
            // Beldevia rows come from this speech test alone; other audiometers take their rows from
            // the whole session.
            if (Equals(AudiometerType, AudiometerType.Beldevia))
            {
                SpeechComponentMeasureEarViewModel.RefreshSpeechPointViewModels(SpeechPointViewModels,
                    speechHolder.Principal, Ear);
            }
            else
            {
                SpeechComponentMeasureEarViewModel.RefreshSpeechPointViewModels(SpeechPointViewModels,
                    (Session)mainOffice.Session, Ear);
            }
        }

        private void OnMainOfficePropertyChangedEvent(object source, PropertyChangedEventArgs args)
        {
            // Replacing the session principal moves the tests and editability subscriptions to the
            // new session.
            if (MainOffice.SessionPropertyName == args.PropertyName)
            {
                sessionHolder.Principal = (Session) mainOffice.Session;
            }else if (MainOffice.AudiometerPropertyName == args.PropertyName)
            {
                // The speech test's own originating audiometer wins over the connected one; with
                // neither a speech test nor an audiometer the type becomes null. Only
                // AudiometerType is set here, with no rebuild of the rows.
                AudiometerType = speechHolder.Principal != null
                    ? speechHolder.Principal.OriginatingAudiometer 
                    : mainOffice.Audiometer?.AudiometerType;
            }
        }
    }
}
