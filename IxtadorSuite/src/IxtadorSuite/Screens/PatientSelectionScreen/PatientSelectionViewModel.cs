/*
 * Drives the patient chooser. Setting SelectedPatient reloads Sessions from the repository's copy
 * of that patient and selects the newest session. Ok looks the patient up again by identifier.
 * Each session's ticked test families become a list of MergeSession entries. A non-empty list is
 * handed to MainOffice as a merge; otherwise the selected session alone is opened. The Sessions
 * wrappers are owned here and disposed whenever they are replaced and on Dispose.
 */
namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorOAEScreener.ModelEntity;
    using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Services;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the patient and session chooser: the searched patients, the sessions of the
    /// chosen one (newest first, with the test families each holds), and Select, which opens the
    /// chosen session or, where families of several sessions are ticked, a session merged from them.
    /// </summary>
    public class PatientSelectionViewModel : SearchablePatientViewModel
    {
        /// <summary>
        /// Owner type under which the class's routed commands are registered.
        /// </summary>
        private static readonly Type ClassType = typeof(PatientSelectionViewModel);

        /// <summary>
        /// Routed command shared by all instances; its binding in the constructor enables it only
        /// with a selected patient and an edit service.
        /// </summary>
        public static readonly RoutedUICommand EditPatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.EditPatientPhrase);

        private PatientDemographicsViewModel selectedPatient;
        private PatientSelectionSession selectedSession;

        public PatientSelectionViewModel()
        {
            // Without PatientEditService the edit command stays disabled, which keeps EditPatient
            // from running with no service.
            RegisterClassCommandBinding(ClassType, EditPatientCommand, (s, e) => EditPatient(), (s, e) => e.CanExecute = SelectedPatient != null && PatientEditService != null);
        }

        /// <summary>
        /// Set by whoever creates this view model; EditPatient fills it with the patient and the
        /// repository before showing it.
        /// </summary>
        internal PatientEditService PatientEditService { get; set; }

        public bool SelectOnlyMode { get; set; }

        /// <summary>
        /// True while only the patient list shows (the collapsed chooser), false while the sessions show too.
        /// </summary>
        public bool IsPatientSelection { get; set; }

        public PatientDemographicsViewModel SelectedPatient
        {
            get => selectedPatient;
            set
            {
                // Every set, including to null, disposes and rebuilds Sessions and reselects the
                // newest session.
                selectedPatient = value;
                RaisePropertyChangedEvent(nameof(SelectedPatient));
                LoadSessions();
            }
        }

        /// <summary>
        /// Holds wrappers created by LoadSessions; they are disposed here before the collection is
        /// cleared and in Dispose.
        /// </summary>
        public ObservableCollection<PatientSelectionSession> Sessions { get; } = new ObservableCollection<PatientSelectionSession>();

        public PatientSelectionSession SelectedSession
        {
            get => selectedSession;
            set
            {
                selectedSession = value;
                RaisePropertyChangedEvent(nameof(SelectedSession));
            }
        }

        /// <summary>
        /// Static handlers for the patient expander, forwarding collapse and expand to
        /// PatientSelectionService.
        /// </summary>
        public static void RadExpanderPatientCollapsed(object sender, RoutedEventArgs e)
        {
            PatientSelectionService.Collapse();
        }

        public static void RadExpanderPatientExpanded(object sender, RoutedEventArgs e)
        {
            PatientSelectionService.Expand();
        }

        /// <summary>
        /// Opens the chosen patient with the chosen session, or with a session merged from the
        /// families ticked on several sessions.
        /// </summary>
        protected override void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // An unknown or missing patient returns before the base handler runs, so nothing is
            // opened.
            var patient = FindSelectedPatient();
            if (patient == null)
            {
                return;
            }

            // Each session contributes one entry per ticked family. For example, session A with
            // Audiometry and Otoscopy ticked and session B with Tympanometry ticked give three
            // entries, so they are merged. With nothing ticked, the selected session opens, or
            // Guid.Empty when there is none.
            var merges = Sessions.SelectMany(GetMergeSessions).ToList();
            if (merges.Any())
            {
                MainOffice.Instance.MergePatientSessions(patient, merges);
            }
            else
            {
                MainOffice.Instance.SetPatientAndSessionAndTest(patient, SelectedSession?.EntityId ?? Guid.Empty);
            }

            base.OkExecuted(sender, e);
        }

        private static IEnumerable<MergeSession> GetMergeSessions(PatientSelectionSession session)
        {
            // Pairs each tick flag with the test type it selects; order here sets the order of the
            // entries for one session.
            var families = new[]
            {
                (session.IsAudiometrySelected, typeof(Audiometry)),
                (session.IsTympanometrySelected, typeof(Tympanometry)),
                (session.IsOaeSelected, typeof(OAEScreenerTest)),
                (session.IsOtoscopySelected, typeof(Otoscopy))
            };
            return families.Where(f => f.Item1).Select(f => new MergeSession { SelectedSession = session.Session, SelectedTestType = f.Item2 });
        }

        private Patient FindSelectedPatient()
        {
            // Null when no patient is selected, so callers get null instead of a repository
            // lookup.
            var identifier = (string)SelectedPatient?.PatientDemographics.Identifier;
            return identifier == null ? null : MainOffice.Instance.Repository.Find(identifier);
        }

        private void LoadSessions()
        {
            foreach (var session in Sessions)
            {
                session.Dispose();
            }

            Sessions.Clear();
            var patient = FindSelectedPatient();
            // Compare sessions are left out, and the rest are listed newest first by CreationDate;
            // with no patient the list stays empty.
            foreach (var session in patient?.Sessions.Where(s => !s.IsCompareSession).OrderByDescending(s => s.CreationDate) ?? Enumerable.Empty<Session>())
            {
                Sessions.Add(new PatientSelectionSession(session));
            }

            // Null when the patient has no sessions, which makes Ok open the patient with
            // Guid.Empty.
            SelectedSession = Sessions.FirstOrDefault();
        }

        /// <summary>
        /// Hands the current patient and the repository to the edit dialog. After the dialog
        /// closes, it reloads the sessions so that the list reflects the repository again.
        /// </summary>
        private void EditPatient()
        {
            PatientEditService.Patient = FindSelectedPatient();
            PatientEditService.PatientRepository = MainOffice.Instance.Repository;
            PatientEditService.ShowDialog();
            LoadSessions();
        }

        public override void Dispose()
        {
            foreach (var session in Sessions)
            {
                session.Dispose();
            }

            base.Dispose();
        }
    }
}
