/*
 * Exposes a remoting singleton through which a Noah hub registers and unregisters itself with the
 * running application. Register and UnRegister record the hub at once on the calling thread, then
 * queue the repository swap on the UI dispatcher. Registering replaces the main office repository
 * with one backed by the hub and loads its current patient; unregistering restores the repository
 * that was there before. The other public methods ask the user on the UI thread before a patient
 * change or disconnect goes ahead, and some of them can queue application shutdown.
 */
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using NLog;
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Threading;
using AutomationRepository = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation.NoahRepository;
using MainOfficeModel = ValbeLia.IxtadorSuite.Domain.ModelEntities.MainOffice;
using MessageBoxUtil = Ixtador.Wpf.Services.MessageBoxUtil;
using Patient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;
using Properties = ValbeLia.IxtadorSuiteCore.Properties;
using RemotingConfiguration = System.Runtime.Remoting.RemotingConfiguration;
using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;
using WellKnownObjectMode = System.Runtime.Remoting.WellKnownObjectMode;

namespace ValbeLia.IxtadorSuite.Automation
{
    public class RegisterNoahService : MarshalByRefObject, IRegisterNoah, IPropertyChangeListener
    {
        /// <summary>
        /// URI under which Activate publishes the singleton; a client has to use the same name to
        /// reach it.
        /// </summary>
        public const string ServiceMoniker = "RegisterNoah.rem";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Hub currently accepted, written on the caller's thread so that queued dispatcher actions
        /// can tell whether their hub is still current.
        /// </summary>
        private INoah noah;

        /// <summary>
        /// Repository that was in place before the swap, put back by UnRegister's queued action.
        /// </summary>
        private IPatientRepository<Patient> previousRepository;
        private AutomationRepository noahRepository;

        /// <summary>
        /// Raised on the UI thread once a registration has taken effect, after the current patient
        /// has been loaded.
        /// </summary>
        public static event Action RegisterEvent;

        public void Register(INoah iNoah)
        {
            // Stored before queuing so a later UnRegister can match and cancel this hub; a null
            // hub only clears the field, which also makes any pending register action skip.
            noah = iNoah;
            if(noah == null)
            {
                return;
            }

            Action action = () =>
            {
                // A hub that unregistered before this ran is not taken.
                if(noah != iNoah)
                {
                    return;
                }

                var model = MainOfficeModel.Instance;
                noahRepository = new AutomationRepository(noah);
                previousRepository = model.Repository;
                model.Repository = noahRepository;
                PostChange();
                noah.AddCurrentPatientListener(this);
                RegisterEvent?.Invoke();
            };

            // Queued asynchronously, so Register returns before the repository swap happens.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, action);
        }

        public void UnRegister(INoah iNoah)
        {
            Logger.Debug("In UnRegister");
            // A hub that is not the one currently registered is ignored.
            if(noah == null || noah != iNoah)
            {
                return;
            }

            // Queued on the UI thread after any pending register action, so the swap is undone in order.
            Action action = () =>
            {
                // Nothing to undo when the register action did not take the hub.
                if(noahRepository == null)
                {
                    return;
                }

                MainOfficeModel.Instance.Repository = previousRepository;
                previousRepository = null;
                noahRepository = null;

                iNoah.RemoveCurrentPatientListener(this);
            };
            // Cleared at once so a register action still waiting in the queue skips its swap.
            noah = null;
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, action);
        }

        public bool PreChange()
        {
            // Runs the unsaved-work check and may queue shutdown; its result is passed straight
            // back.
            return Terminate();
        }

        public void PostChange()
        {
            // Looked up with an empty key; with no hub repository installed the patient is null
            // and nothing is loaded.
            var patient = noahRepository?.Find(string.Empty);
            if(patient == null)
            {
                return;
            }

            // Newest first, preferring the newest unlocked session: if sessions were created A, B,
            // C and C is locked, B is chosen, and if all three are locked, C is chosen.
            var sessions = patient.Sessions?.OrderByDescending(x => x.CreationDate).ToList();
            var session = sessions?.FirstOrDefault(x => !x.IsLocked) ?? sessions?.FirstOrDefault();
            var sessionThatWasSelected = noah.SelectedSession;
            // A non-empty selection from the hub overrides the choice above; if no session has
            // that id, none is chosen and only the patient is set.
            if(sessionThatWasSelected != Guid.Empty)
            {
                session = sessions?.FirstOrDefault(x => x.EntityId == sessionThatWasSelected);
            }

            if(session == null)
            {
                MainOfficeModel.Instance.SetPatient(patient);
            }
            else
            {
                MainOfficeModel.Instance.SetPatientAndSessionAndTest(patient, session.EntityId, Guid.Empty);
            }
        }

        private static bool Terminate()
        {
            var isClosing = false;
            // Invoke blocks until the check has run on the UI thread, so the flag is set before it
            // is returned; with no application it stays false.
            Application.Current?.Dispatcher?.Invoke(() => { isClosing = TerminateHelper(); });
            return isClosing;
        }

        private static bool TerminateHelper()
        {
            var isTerminating = true;
            // If the callback is invoked, no shutdown is queued and false is returned.
            MainOfficeModel.Instance.IfUnsavedWorkAskBeforeDoing(() => { isTerminating = false; });
            if(!isTerminating)
            {
                return isTerminating;
            }

            var application = Application.Current;
            // Shutdown is queued rather than called, so it runs after the current dispatcher work
            // and after this method has returned true.
            application?.Dispatcher?.BeginInvoke(new Action(application.Shutdown));
            return isTerminating;
        }

        public bool OkToChangePatient()
        {
            // A No answer stops here without checking for unsaved work.
            if(!AskMessage(string.Format(IxtadorSuiteCore.Properties.Resources.SwitchPatientPhrase, IxtadorSuiteCore.Properties.Resources.NoahPhrase)))
            {
                return false;
            }

            var okToChange = true;
            var application = Application.Current;
            if(application is null)
            {
                return true;
            }

            // The unsaved-work check runs synchronously on the UI thread, and the change is
            // refused if it invokes its callback.
            application.Dispatcher?.Invoke(() =>
            {
                MainOfficeModel.Instance.IfUnsavedWorkAskBeforeDoing(() => { okToChange = false; });
            });
            if(!okToChange)
            {
                return false;
            }

            // Clears the current session's changed flag before the change is allowed.
            MainOfficeModel.Instance.Session.ResetIsChanged();
            return true;
        }

        public bool OkToDisconnectNoah()
        {
            // Because && short-circuits, PreChange runs only after a Yes, and it may queue
            // application shutdown.
            return AskMessage(IxtadorSuiteCore.Properties.Resources.NoahModuleRequest) && PreChange();
        }

        private static bool AskMessage(string message)
        {
            // Starts at No, so with no application or dispatcher the question counts as declined.
            var result = MessageBoxResult.No;
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                result = MessageBoxUtil.ShowQuestion(message, MessageBoxButton.YesNo);
            });
            return result == MessageBoxResult.Yes;
        }

        public static void Activate()
        {
            // Singleton mode gives every client the same instance, which keeps the registered hub
            // and the saved repository between calls.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RegisterNoahService), ServiceMoniker,
                WellKnownObjectMode.Singleton);
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoted singleton alive for the life of the process instead
            // of letting it expire between calls.
            return null;
        }
    }
}
