// Stand-in for the Noah host's patient, sessions and actions (Himsa.Noah.Modules, not served): held
// in memory, set up by the caller of the stand-in. The host numbers sessions and actions as they are
// added and stamps a new action with its time and the connected module.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Himsa.Noah.Modules
{
    public class Patient
    {
        private Session currentSession;

        public Patient()
        {
            Sessions = new Sessions(this);
        }

        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Number { get; set; }

        public DateTime BirthDate { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string HomeTelephone { get; set; }

        public string Email { get; set; }

        /// <summary>1 male, 2 female, anything else unknown.</summary>
        public short Gender { get; set; }

        public Sessions Sessions { get; }

        /// <summary>Today's session, where new actions go; the host opens one when there is none.</summary>
        public Session CurrentSession
        {
            get
            {
                if (currentSession == null)
                {
                    currentSession = new Session();
                    Sessions.Add(currentSession);
                }
                return currentSession;
            }
        }

        /// <summary>The module connected to the host, which new actions are stamped with.</summary>
        internal int ModuleId { get; set; }

        /// <summary>Adds an action to the earlier session that holds the action group.</summary>
        public void AddNonCurrentAction(DateTime actionGroup, Action action)
        {
            var session = Sessions.All.FirstOrDefault(s => s.Actions.HasGroup(actionGroup));
            if (session == null)
            {
                throw new InvalidOperationException("No session holds the action group " + actionGroup.ToString("o") + ".");
            }

            action.ActionGroup = actionGroup;
            session.Actions.Add(action);
        }
    }

    public class SessionFilter
    {
        public DataTypes DataTypes { get; set; }
    }

    public class DataTypes : Collection<DataType>
    {
    }

    /// <summary>
    /// The patient's sessions. With a filter, only the sessions that hold an action of one of its
    /// data types (same code and format) are listed.
    /// </summary>
    public class Sessions : IEnumerable<Session>
    {
        private static int lastId;
        private readonly List<Session> sessions = new List<Session>();
        private readonly Patient patient;

        internal Sessions(Patient patient)
        {
            this.patient = patient;
        }

        public SessionFilter Filter { get; set; }

        internal IEnumerable<Session> All => sessions;

        public void Add(Session session)
        {
            session.Id = ++lastId;
            session.Patient = patient;
            sessions.Add(session);
        }

        public IEnumerator<Session> GetEnumerator()
        {
            var dataTypes = Filter?.DataTypes;
            return (dataTypes == null
                        ? sessions
                        : sessions.Where(s => s.Actions.Any(a => dataTypes.Any(d => d.Code == a.DataType?.Code && d.Format == a.DataType.Format))))
                .ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Session
    {
        public Session()
        {
            Actions = new Actions(this);
        }

        public int Id { get; internal set; }

        public Actions Actions { get; }

        internal Patient Patient { get; set; }
    }

    public class Actions : IEnumerable<Action>
    {
        private static int lastId;
        private readonly List<Action> actions = new List<Action>();
        private readonly HashSet<DateTime> groups = new HashSet<DateTime>();
        private readonly Session session;

        internal Actions(Session session)
        {
            this.session = session;
        }

        public int Count => actions.Count;

        /// <summary>
        /// Stores the action: it is numbered, dated now unless dated already, and stamped with the
        /// connected module unless it names its module.
        /// </summary>
        public void Add(Action action)
        {
            action.Id = ++lastId;
            action.Parent = this;
            if (action.CreateDate == default(DateTime))
            {
                action.CreateDate = DateTime.Now;
            }
            if (action.ModuleId == 0)
            {
                action.ModuleId = session.Patient?.ModuleId ?? 0;
            }
            groups.Add(action.ActionGroup);
            actions.Add(action);
        }

        public void Remove(int actionId)
        {
            actions.RemoveAll(a => a.Id == actionId);
        }

        internal bool HasGroup(DateTime actionGroup)
        {
            return groups.Contains(actionGroup);
        }

        public IEnumerator<Action> GetEnumerator()
        {
            return actions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DataType
    {
        public short Code { get; set; }

        public short Format { get; set; }

        public short FormatExt { get; set; }

        public DataType Copy()
        {
            return (DataType)MemberwiseClone();
        }
    }

    public class Action
    {
        /// <summary>Formats from 500 on are the XML data standards, whose public data is XML.</summary>
        private const short FirstXmlFormat = 500;

        private byte[] publicData;
        private byte[] privateData;

        public int Id { get; internal set; }

        public DateTime CreateDate { get; set; }

        /// <summary>The group of actions made together; DateTime.MinValue for none.</summary>
        public DateTime ActionGroup { get; set; }

        public string Description { get; set; }

        public int ModuleId { get; set; }

        public DataType DataType { get; set; }

        public Actions Parent { get; internal set; }

        public byte[] GetPublicData()
        {
            return publicData;
        }

        public void SetPublicData(byte[] data)
        {
            publicData = data;
        }

        public byte[] GetPrivateData()
        {
            return privateData;
        }

        public void SetPrivateData(byte[] data)
        {
            privateData = data;
        }

        /// <summary>The public data of an XML data standard must be XML.</summary>
        public void ValidateData()
        {
            if (DataType == null || DataType.Format < FirstXmlFormat)
            {
                return;
            }

            if (publicData == null || publicData.Length == 0)
            {
                throw new FormatException("The action holds no public data.");
            }

            try
            {
                using (var stream = new System.IO.MemoryStream(publicData))
                {
                    new XmlDocument().Load(stream);
                }
            }
            catch (XmlException ex)
            {
                throw new FormatException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The action in the format asked for. This host converts nothing between formats, so only
        /// an action already in that format is given.
        /// </summary>
        public Action ConvertData(short format)
        {
            if (DataType != null && DataType.Format == format)
            {
                return this;
            }

            throw new NotSupportedException("This host converts no action from format " + DataType?.Format + " to " + format + ".");
        }
    }
}
