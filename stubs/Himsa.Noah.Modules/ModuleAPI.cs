// Stand-in for the Noah host's module API (Himsa.Noah.Modules, not served), with only the members
// that the Noah module's code calls. It is a plain host held in memory: its caller sets up the
// current patient with its sessions and actions; the module connects, reads and adds actions.
// Nothing reaches a Noah installation, its database or its user interface.
using System;
using System.Diagnostics;

namespace Himsa.Noah.Modules
{
    /// <summary>A module that connects to the host.</summary>
    public interface ICallbackHandler
    {
    }

    public enum NotificationType
    {
        PatientChange,
        PostCurrentPatientChange
    }

    public class NotifyEventArgs : EventArgs
    {
        public NotificationType Notification { get; }
    }

    /// <summary>Where the host announces its notifications to the connected module.</summary>
    public class EventPublisher
    {
        public event EventHandler Notify;
    }

    /// <summary>What the host launched the module for: to print, or to show an action.</summary>
    public class LaunchInfo
    {
        public bool Print { get; }

        public Action Action { get; }
    }

    public class NoahProperties
    {
        public FileVersionInfo ClientVersion { get; set; }

        public FileVersionInfo ServerVersion { get; set; }

        /// <summary>The largest private data, in bytes, that the host stores with an action.</summary>
        public int MaxSmallBlobSize { get; set; }
    }

    public class ModuleAPI
    {
        /// <summary>The private data room of this host: 1 MiB per action.</summary>
        private const int SmallBlobSize = 1024 * 1024;

        private readonly LaunchInfo launchInfo = new LaunchInfo();
        private Patient currentPatient;
        private ICallbackHandler callbackHandler;
        private int connectedModuleId;

        public ModuleAPI()
        {
            EventPublisher = new EventPublisher();
        }

        /// <summary>The patient open in the host; the caller of the stand-in sets it.</summary>
        public Patient CurrentPatient
        {
            get { return currentPatient; }
            set
            {
                currentPatient = value;
                if (currentPatient != null)
                {
                    currentPatient.ModuleId = connectedModuleId;
                }
            }
        }

        public EventPublisher EventPublisher { get; }

        /// <summary>Whether the host lets a module change actions of earlier sessions.</summary>
        public bool EditOldActionsAllowed { get; }

        private bool IsConnected => callbackHandler != null;

        /// <summary>Connects a module; a module that is connected already is refused.</summary>
        public void Connect(int moduleId, ICallbackHandler handler, bool asPrintHandler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            if (IsConnected)
            {
                throw new InvalidOperationException("The module is already active.");
            }

            callbackHandler = handler;
            connectedModuleId = moduleId;
            if (currentPatient != null)
            {
                currentPatient.ModuleId = moduleId;
            }
        }

        public void Disconnect()
        {
            callbackHandler = null;
            connectedModuleId = 0;
        }

        /// <summary>What the module was launched for; a plain start by default.</summary>
        public LaunchInfo GetLaunchInfo()
        {
            return launchInfo;
        }

        /// <summary>
        /// With no info the host asks its user to pick a patient; this host has no user to ask, so
        /// no patient is set.
        /// </summary>
        public bool SetPatientByInfo(object info, out int result)
        {
            result = -1;
            return false;
        }

        /// <summary>The host's versions are those of this assembly.</summary>
        public static NoahProperties GetNoahProperties()
        {
            var version = FileVersionInfo.GetVersionInfo(typeof(ModuleAPI).Assembly.Location);
            return new NoahProperties
                   {
                       ClientVersion = version,
                       ServerVersion = version,
                       MaxSmallBlobSize = SmallBlobSize
                   };
        }
    }
}
