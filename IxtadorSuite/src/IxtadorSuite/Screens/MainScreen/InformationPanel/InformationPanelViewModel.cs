/*
 * Coordinates the main screen's information panel: it owns five child view models (patient
 * details, test information, session tests, compare audiograms, session comments) and turns their
 * property changes into the panel's outgoing events. A patient change reported by MainOffice goes
 * through OnPatientChanged into UpdateData, which gives the patient to the demographics model and
 * the audiogram-bearing sessions to the compare model. The session-test and compare-audiogram
 * panels expand in turn. Opening the compare panel puts the other children into a read-only
 * compare mode and saves the current test session in lastTestSession, so that closing it can
 * restore that session.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using GaldaLin.Domain.ModelEntities;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Domain.ModelEntities;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Util;
    using IxtadorSuite.Domain.ModelEntities;
    using IxtadorSuite.Screens.MainScreen.SessionComments;
    using Properties;

    public class InformationPanelViewModel : ViewModel
    {
        /// <summary>
        /// The names are read from lambda expressions rather than written as literals, so they
        /// follow renames. The factory uses them to raise change notifications, and the handlers
        /// below compare incoming PropertyName values against them.
        /// </summary>
        public static readonly String IsCounselModePropertyName = GetPropertyName(x => x.IsCounselMode);
        public static readonly String DemographicsViewModelPropertyName = GetPropertyName(x => x.DemographicsViewModel);
        public static readonly String TestInformationViewModelPropertyName = GetPropertyName(x => x.TestInformationViewModel);
        /// <summary>
        /// This name belongs to the SessionCommentsPreviewViewModel property, despite the field's
        /// name.
        /// </summary>
        public static readonly String SessionLogPreviewViewModelPropertyName = GetPropertyName(x => x.SessionCommentsPreviewViewModel);
        public static readonly String CompareAudiogramSelectionViewModelPropertyName = GetPropertyName(x => x.CompareAudiogramViewModel);
        public static readonly String SessionTestViewModelPropertyName = GetPropertyName(x => x.SessionTestViewModel);

        private readonly Property<Boolean> isCounselModeProperty;
        private readonly Property<PatientInformationViewModel> demographicsViewModelProperty;
        private readonly Property<SessionCommentsPreviewViewModel> sessionCommentsViewModelProperty;
        private readonly Property<TestInformationViewModel> testInformationViewModelProperty;
        private readonly Property<CompareAudiogramViewModel> compareAudiogramViewModelProperty;
        private readonly Property<SessionTestViewModel> sessionTestViewModelProperty;
        /// <summary>
        /// Holds the patient currently shown. OnPatientChanged compares against its previous
        /// Principal to skip reloading when the same patient is reported again.
        /// </summary>
        private readonly PrincipalHolder<Patient> patientHolder;
        /// <summary>
        /// The session that was shown in the session-test panel when the compare panel was last
        /// expanded. Each path that leaves compare mode raises SessionSelectionChanged with it.
        /// </summary>
        private Session lastTestSession;
        /// <summary>
        /// Set only while the expansion handler picks a default compare selection, so that the
        /// SelectedSession branch of the same handler returns early instead of raising
        /// HistoricalSelectionChanged a second time.
        /// </summary>
        private Boolean disableSelectedSessionChange = false;

        public InformationPanelViewModel()
        {
            // Properties built by this factory report changes through OnPropertyChangedEvent under
            // the names given at creation.
            PropertyFactory<InformationPanelViewModel> tempFactory = new PropertyFactory<InformationPanelViewModel>(OnPropertyChangedEvent);
            this.patientHolder = new PrincipalHolder<Patient>();

            tempFactory.CreateProperty(IsCounselModePropertyName, out this.isCounselModeProperty, false);
            tempFactory.CreateProperty(DemographicsViewModelPropertyName, out this.demographicsViewModelProperty, new PatientInformationViewModel());
            tempFactory.CreateProperty(TestInformationViewModelPropertyName, out this.testInformationViewModelProperty, new TestInformationViewModel());
            tempFactory.CreateProperty(SessionTestViewModelPropertyName, out this.sessionTestViewModelProperty, new SessionTestViewModel(false));
            tempFactory.CreateProperty(CompareAudiogramSelectionViewModelPropertyName, out this.compareAudiogramViewModelProperty, new CompareAudiogramViewModel());
            tempFactory.CreateProperty(SessionLogPreviewViewModelPropertyName, out this.sessionCommentsViewModelProperty, new SessionCommentsPreviewViewModel());

            // These subscriptions must come after the CreateProperty calls, because the getters
            // used here read the property values that those calls create.
            this.SessionTestViewModel.PropertyChanged += OnTestSelectionPropertyChanged;
            this.CompareAudiogramViewModel.PropertyChanged += OnCompareAudiogramSelectorPropertyChanged;
            this.CompareAudiogramViewModel.IncludeItemChanged += OnCompareAudiogramSelectionChanged;

            // MainOffice.Instance may be null, e.g. in a designer, and then no patient change is
            // followed, and OnPatientChanged below then finds no patient.
            if (MainOffice.Instance != null)
            {
                MainOffice.Instance.PropertyChanged += this.MainOfficeOnPropertyChanged;
            }

            // Loads whichever patient MainOffice already holds, so the panel is filled without
            // waiting for a change notification.
            this.OnPatientChanged();
        }

        /// <summary>
        /// Carries the included compare sessions and the session to show. It is raised with (null,
        /// null) when the last included session is removed.
        /// </summary>
        public event Action<IEnumerable<Session>, Session> CompareAudiogramsChanged;

        public event Action<IEnumerable<Session>, Session> HistoricalSelectionChanged;

        /// <summary>
        /// Raised with lastTestSession when compare mode is left, so listeners can go back to the
        /// session shown before.
        /// </summary>
        public event Action<Session> SessionSelectionChanged;

        /// <summary>
        /// The argument is null when no test view model is selected.
        /// </summary>
        public event Action<Test> SelectedTestChanged;

        public Boolean IsCounselMode
        {
            get
            {
                return this.isCounselModeProperty.Value;
            }

            set
            {
                this.isCounselModeProperty.Value = value;
            }
        }

        /// <summary>
        /// Passes through to the compare child. Setting it to Visible while that child is expanded
        /// collapses the session-test panel, through the Visibility branch of
        /// OnCompareAudiogramSelectorPropertyChanged, whenever the child reports the change.
        /// </summary>
        public Visibility CompareAudiogramVisibility
        {
            get
            {
                return this.compareAudiogramViewModelProperty.Value.Visibility;
            }

            set
            {
                this.compareAudiogramViewModelProperty.Value.Visibility = value;
            }
        }

        public PatientInformationViewModel DemographicsViewModel
        {
            get
            {
                return this.demographicsViewModelProperty.Value;
            }
        }

        public TestInformationViewModel TestInformationViewModel
        {
            get
            {
                return this.testInformationViewModelProperty.Value;
            }
        }

        public SessionCommentsPreviewViewModel SessionCommentsPreviewViewModel
        {
            get
            {
                return this.sessionCommentsViewModelProperty.Value;
            }
        }

        public CompareAudiogramViewModel CompareAudiogramViewModel
        {
            get
            {
                return this.compareAudiogramViewModelProperty.Value;
            }
        }

        public SessionTestViewModel SessionTestViewModel
        {
            get
            {
                return this.sessionTestViewModelProperty.Value;
            }
        }

        /// <summary>
        /// Reacts to the session-test child. It saves the expansion state to user settings and
        /// forwards test selections.
        /// </summary>
        private void OnTestSelectionPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CompareAudiogramViewModel.IsExpandedPropertyName)
            {
                Settings.Default.InfoPanelSesstionTestsExpanded = this.sessionTestViewModelProperty.Value.IsExpanded;
                // Collapsing needs nothing further; only an expansion has to close the compare
                // panel.
                if (this.sessionTestViewModelProperty.Value.IsExpanded == false)
                {
                    return;
                }

                if (this.CompareAudiogramVisibility == Visibility.Visible && this.CompareAudiogramViewModel.IsExpanded)
                {
                    // Expanding the session tests while the compare view is open goes back to the
                    // pre-compare session. Collapsing the compare panel then runs its own handler,
                    // which may change the session-test expansion again, so the next line sets it
                    // back to true.
                    this.SessionSelectionChanged?.Invoke(this.lastTestSession);

                    this.CompareAudiogramViewModel.IsExpanded = false;
                    this.SessionTestViewModel.IsExpanded = true;

                    return;
                }
            }
            else if (e.PropertyName == SessionTestViewModel.SelectedTestViewModelPropertyName)
            {
                this.SelectedTestChanged?.Invoke(this.SessionTestViewModel.SelectedTestViewModel?.Test);
            }
        }

        /// <summary>
        /// Drives compare mode. An expansion change switches all children in or out of compare
        /// mode, a selection change re-raises the historical view, and a visibility change keeps
        /// the two panels from being expanded together.
        /// </summary>
        private void OnCompareAudiogramSelectorPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CompareAudiogramViewModel.IsExpandedPropertyName)
            {
                Settings.Default.InfoPanelHistoricalAudioExpanded = this.CompareAudiogramViewModel.IsExpanded;
                if (this.CompareAudiogramViewModel.IsExpanded)
                {
                    // Saved before any selection logic runs, because the default below and the
                    // restore on collapse both depend on it.
                    this.lastTestSession = this.SessionTestViewModel.Session;
                    var selCompareSession = this.CompareAudiogramViewModel.SelectedSession;
                    var compareSessions = this.CompareAudiogramViewModel.GetIncludedSessions();
                    // Prefers the selected session when it is included; otherwise it takes the
                    // first included session, or null if there are none.
                    var showSelectedSession = selCompareSession != null && selCompareSession.IsIncluded
                        ? this.CompareAudiogramViewModel.SelectedSession.Session
                        : compareSessions.FirstOrDefault();

                    // if nothing has been selected, default to the latest test 
                    if (compareSessions.Count == 0)
                    {
                        // Example: with no included sessions and session S showing,
                        // SelectedSession becomes a CompareSession for S marked as included, and
                        // showSelectedSession becomes S. The guard keeps that assignment from
                        // raising HistoricalSelectionChanged through the SelectedSession branch.
                        this.disableSelectedSessionChange = true;
                        this.CompareAudiogramViewModel.SelectedSession = new CompareSession()
                        {
                            Session = this.lastTestSession,
                            IsIncluded = true,
                        };
                        showSelectedSession = this.CompareAudiogramViewModel.SelectedSession.Session;
                        this.disableSelectedSessionChange = false;
                    }

                    // GetIncludedSessions is queried again rather than reusing compareSessions, so
                    // the event sees the list as it stands after the default selection above.
                    this.HistoricalSelectionChanged?.Invoke(
                                this.CompareAudiogramViewModel.GetIncludedSessions(),
                                showSelectedSession);

                    this.DemographicsViewModel.IsInComparedAudiogramMode = true;
                    this.TestInformationViewModel.IsComparedAudiogramMode = true;
                    this.TestInformationViewModel.IsEditable = false;
                    this.SessionCommentsPreviewViewModel.IsExpanded = true;
                }
                else
                {
                    this.SessionSelectionChanged?.Invoke(this.lastTestSession);
                    this.DemographicsViewModel.IsInComparedAudiogramMode = false;
                    this.TestInformationViewModel.IsComparedAudiogramMode = false;
                    this.TestInformationViewModel.IsEditable = true;
                    this.SessionCommentsPreviewViewModel.IsExpanded = false;
                }

                // Keeps the panels alternating: opening the compare panel collapses the session
                // tests, and closing it expands them again.
                this.SessionTestViewModel.IsExpanded = !this.CompareAudiogramViewModel.IsExpanded;
            }
            else if (e.PropertyName == CompareAudiogramViewModel.SelectedSessionPropertyName)
            {
                // Ignored while a default selection is being set, and while compare mode is off.
                if (this.disableSelectedSessionChange || !this.CompareAudiogramViewModel.IsExpanded)
                {
                    return;
                }

                var selSession = this.CompareAudiogramViewModel.SelectedSession;
                if (selSession == null)
                {
                    return;
                }

                // A selected but not included session changes nothing in the historical view.
                if (selSession.IsIncluded)
                {
                    this.HistoricalSelectionChanged?.Invoke(
                        this.CompareAudiogramViewModel.GetIncludedSessions(),
                        selSession.Session);
                }

                if (this.CompareAudiogramViewModel.IsExpanded)
                {
                    this.TestInformationViewModel.IsComparedAudiogramMode = true;
                    this.TestInformationViewModel.IsEditable = false;
                }
            }
            else if (e.PropertyName == CompareAudiogramViewModel.VisibilityPropertyName)
            {
                if (this.CompareAudiogramViewModel.Visibility == Visibility.Visible && this.CompareAudiogramViewModel.IsExpanded)
                {
                    this.SessionTestViewModel.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Runs when an item is included in or excluded from the comparison, and only while the
        /// compare panel is expanded. An inclusion is rejected when the compared tests would mix
        /// more than one symbol set.
        /// </summary>
        private void OnCompareAudiogramSelectionChanged(CompareSession selCompareSession)
        {
            if (!this.CompareAudiogramViewModel.IsExpanded)
            {
                return;
            }

            var selSession = this.CompareAudiogramViewModel.SelectedSession;
            var compareSessions = this.CompareAudiogramViewModel.GetIncludedSessions();

            if (selCompareSession.IsIncluded)
            {
                if (selSession?.Session?.Tests != null)
                {
                    // Collects the distinct non-null symbol sets of the selected session, when it
                    // is included, and of every included session. Example: the selected session
                    // uses set A and an included session uses set B, so the count is 2, the
                    // message is shown and the item is excluded again.
                    HashSet<SymbolSets> symbolSets = new HashSet<SymbolSets>();
                    if (selSession.IsIncluded)
                    {
                        foreach (var test in selSession.Session.Tests)
                        {
                            if (test.SymbolSet != null)
                            {
                                CollectionUtil.AddIfNotNull(symbolSets, test.SymbolSet);
                            }
                        }
                    }
                    foreach (var session in compareSessions)
                    {
                        foreach (var test in session.Tests)
                        {
                            if (test.SymbolSet != null)
                            {
                                CollectionUtil.AddIfNotNull(symbolSets, test.SymbolSet);
                            }
                        }
                    }
                    if (symbolSets.Count > 1)
                    {
                        MessageBox.Show(Resources.IncompatibleSessionCompareSymbolSet);
                        selCompareSession.IsIncluded = false;
                        return;
                    }
                }
            }
            // Removing the last included session while a selection exists clears the compare
            // display and closes the panel. Closing it runs the expansion handler, which restores
            // lastTestSession.
            if (!compareSessions.Any() && selSession != null)
            {
                this.CompareAudiogramsChanged?.Invoke(null, null);
                this.CompareAudiogramViewModel.IsExpanded = false;
                return;
            }

            Session showSelectedSession;
            // Picks the displayed session: the selected one if it is included; otherwise the
            // toggled item's session when the selected session is still among the included ones;
            // otherwise the first included session, or null.
            if (selSession != null && selSession.IsIncluded)
            {
                showSelectedSession = selSession.Session;
            }
            else if (selSession != null && compareSessions.Contains(selSession.Session))
            {
                showSelectedSession = selCompareSession.Session;
            }
            else
            {
                showSelectedSession = compareSessions.FirstOrDefault();
            }

            // An already expanded session-test panel is left alone; a collapsed one is expanded
            // only when no sessions remain included.
            if (!this.SessionTestViewModel.IsExpanded)
            {
                this.SessionTestViewModel.IsExpanded = !compareSessions.Any();
            }

            this.CompareAudiogramsChanged?.Invoke(compareSessions, showSelectedSession);
            if (this.CompareAudiogramViewModel.IsExpanded)
            {
                this.TestInformationViewModel.IsComparedAudiogramMode = true;
                this.TestInformationViewModel.IsEditable = false;
            }
        }

        private void MainOfficeOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MainOffice.PatientPropertyName)
            {
                this.OnPatientChanged();
            }
        }

        /// <summary>
        /// Swaps the held patient for MainOffice's current one. Data is reloaded, and the sessions
        /// handler registered, only when the new patient is non-null and differs from the previous
        /// one. A null patient just empties the holder, and the children keep their last data.
        /// </summary>
        private void OnPatientChanged()
        {
            Patient recentPatient = this.patientHolder.Principal;
            this.patientHolder.Principal = MainOffice.Instance?.Patient;

            if (this.patientHolder.Principal != null
                && !Object.Equals(recentPatient, this.patientHolder.Principal))
            {
                this.patientHolder.Add(x => x.Sessions, this.OnPatientSessionsChanged);
                this.UpdateData(this.patientHolder.Principal);
            }
        }

        /// <summary>
        /// Every session is shown in the session-test panel, but only non-compare sessions become
        /// the compare model's latest test session. A null session gives null == false, which is
        /// false, so it is not passed on.
        /// </summary>
        public void SetSession(Session session)
        {
            this.SessionTestViewModel.Session = session;
            if (session?.IsCompareSession == false)
            {
                this.CompareAudiogramViewModel.LatestTestSession = session;
            }
        }

        /// <summary>
        /// Requires a non-null patient, because patient.Sessions is read directly. Both callers
        /// pass the holder's Principal, and OnPatientChanged does so only after checking it for
        /// null.
        /// </summary>
        private void UpdateData(Patient patient)
        {
            this.demographicsViewModelProperty.Value.Patient = patient;

            // remove sessions without audiogram
            IEnumerable<Session> sessions = patient.Sessions.Where(s => s.FindTests<SoundAudiometry>(null).Count > 0);
            this.CompareAudiogramViewModel.RefreshOverlaySessions(sessions);
        }

        /// <summary>
        /// Reloads the whole panel data for the held patient whenever its sessions are reported as
        /// changed.
        /// </summary>
        private void OnPatientSessionsChanged(Object sender, PropertyChangedEventArgs e)
        {
            this.UpdateData(this.patientHolder.Principal);
        }

        private static String GetPropertyName(Expression<Func<InformationPanelViewModel, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
