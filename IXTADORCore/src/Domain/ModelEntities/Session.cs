/*
 * Holds a session's tests and session infos, plus its creation date, lock, compare,
 * user-defined-field and SpiritIIAudData values, as change-tracked properties built by a
 * PropertyFactory. Each property's start value comes from an IValueChooser: an Initializer for a
 * fresh session, the session being cloned, or a deserializer picked by the stored version. Later
 * test and info edits go to the private working lists first and are then copied into new lists
 * assigned to the tracked properties, so change tracking sees them; most such edits then raise
 * SessionUpdateComplete. Locking, merge and compare flags gate editing. Data is written as version
 * "1.5", and older versions are read through nested converters whose OnCompletion fills defaults
 * after the properties exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// Equality, hashing and change state combine the base entity's values with those held by the
    /// property factory.
    /// </summary>
    public class Session : DomainEntity, ISession<Test>
    {
        /// <summary>
        /// Raised after test and session-info edits, after Refresh, and whenever the attached
        /// SpiritIIAudData reports a property change; handlers get no arguments.
        /// </summary>
        public event Action SessionUpdateComplete;

        #region Fields

        /// <summary>
        /// Working copy of the tests, filled once from testsProperty in CtorHelper; edits land here
        /// and UpdateTestsProperty then pushes a sorted copy into testsProperty.
        /// </summary>
        private readonly List<Test> tests = new List<Test>();
        /// <summary>
        /// Working copy of the session infos; each add or remove is followed by assigning a fresh
        /// SequenceList copy of it to sessionInfosProperty.
        /// </summary>
        private readonly List<ISessionInfo> sessionInfos = new List<ISessionInfo>();

        /// <summary>
        /// Created in CtorHelper; owns the tracked properties below and supplies their change
        /// detection, editability, equality, hashing and serialization.
        /// </summary>
        private PropertyFactory<Session> propertyFactory;
        private Property<DateTime> creationDateProperty;
        private Property<List<Test>> testsProperty;
        private Property<List<ISessionInfo>> sessionInfosProperty;
        private Property<bool> isCompareSessionProperty;
        private Property<bool> isLockedProperty;
        private Property<List<UserDefinedFieldData>> userDefinedFieldsProperty;
        private Property<SpiritIIAudData> spiritIIAudDataProperty;
        #endregion

        #region Public Properties

        public static readonly string GenericDescriptionPhrase = Resources.SessionPhrase;
        /// <summary>
        /// The names come from lambda expressions, so they follow the properties' names; they key
        /// property creation and IsChanged(string).
        /// </summary>
        public static readonly String CreationDatePropertyName = GetPropertyName(p => p.CreationDate);
        public static readonly string TestsPropertyName = GetPropertyName(p => p.Tests);
        public static readonly string SessionInfosPropertyName = GetPropertyName(p => p.SessionInfos);
        public static readonly string IsCompareSessionPropertyName = GetPropertyName(p => p.IsCompareSession);
        public static readonly string IsLockedPropertyName = GetPropertyName(p => p.IsLocked);
        public static readonly string UserDefinedFieldsPropertyName = GetPropertyName(p => p.UserDefinedFields);
        public static readonly string SpiritIIAudDataPropertyName = GetPropertyName(x => x.SpiritIIAudData);

        /// <summary>
        /// Written as the serializer's name at the end of Serialize and SerializeForOtoAccess.
        /// </summary>
        public const string Moniker = "Session";

        /// <summary>
        /// Written with every serialization; CreateValueChooser reads data of this version directly
        /// and routes older versions through the converter classes.
        /// </summary>
        private const string VersionValue = "1.5";

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Builds a new session from an Initializer whose only assigned value is CreationDate, set
        /// to the current local time; every other member keeps its Initializer default.
        /// </summary>
        public Session()
        {
            CtorHelper(new DelegateValueChooser<ISession<Test>>(
                new Initializer
                {
                    CreationDate = DateTime.Now
                }));
        }

        /// <summary>
        /// Create a new Session based on a session that is to be cloned.
        /// </summary>
        /// <param name="sessionToClone"></param>
        public Session(Session sessionToClone, bool cloneSessionInfos = false)
            : base(sessionToClone)
        {
            // Every property's start value is read from the source session; with cloneSessionInfos
            // true, CtorHelper gives the clone its own general and clinical info objects.
            CtorHelper(new DelegateValueChooser<ISession<Test>>(
                           sessionToClone.VerifyMandatoryArgument("sessionToClone")), cloneSessionInfos);

            // By default, sessions are not in Noah data format.
            IsSessionFromNoah = false;

            // Use the source session's value for being in Noah format if we are cloning it.
            if (sessionToClone != null)
            {
                // IsSessionFromNoah is a plain auto-property outside the property factory, so the
                // chooser does not carry it and it is copied by hand.
                IsSessionFromNoah = sessionToClone.IsSessionFromNoah;
            }
        }
        
        public Session(IObjectSource objectSource)
            : base(objectSource)
        {
            // Picks the reader for the stored version; an unknown version throws
            // FrameworkException before any property is built.
            var deserializer = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));

            CtorHelper(deserializer);

            // OnCompletion has to run after CtorHelper, because converters assign SpiritIIAudData,
            // change the loaded tests and may call Lock on this session.
            deserializer.OnCompletion(this);
            // Resetting after OnCompletion makes the loaded state, including converter defaults
            // and a converter's lock, count as unchanged.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// This allows for tests to be included in addition to whatever is contained in the serialized form.
        /// </summary>
        public Session(IObjectSource objectSource, IEnumerable<Test> extraTestsAssociatedWithThisSession)
            : base(objectSource)
        {
            var deserializer = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));

            CtorHelper(deserializer);

            // Extra tests go into both testsProperty's list and the working list so the two stay
            // in step; they are appended as given, without the sorting, duplicate check or
            // same-kind replacement that Add applies.
            if (extraTestsAssociatedWithThisSession != null)
            {
                var newTests = extraTestsAssociatedWithThisSession.ToList();
                testsProperty.Value.AddRange(newTests);
                tests.AddRange(newTests);
            }


            // The extra tests are already in Tests here, so the version 1.0 converter stamps its
            // session-level values onto them as well.
            deserializer.OnCompletion(this);
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Creates the property factory and each tracked property from the chooser, then copies the
        /// lists into the working copies and applies a stored lock. It has to run before any
        /// property accessor, since those dereference the fields it assigns.
        /// </summary>
        private void CtorHelper(IValueChooser<ISession<Test>> initialValueChooser, bool cloneSessionInfos = false)
        {
            // Changes to any tracked property are reported through OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<Session>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(CreationDatePropertyName, out creationDateProperty,
                                           initialValueChooser.Choose(p => p.CreationDate));

            propertyFactory.CreateProperty(TestsPropertyName, out testsProperty,
                initialValueChooser.Choose(p => p.Tests));

            propertyFactory.CreateProperty(SessionInfosPropertyName, out sessionInfosProperty,
                initialValueChooser.Choose(p => p.SessionInfos));

            propertyFactory.CreateProperty(IsLockedPropertyName, out isLockedProperty,
                                           initialValueChooser.Choose(p => p.IsLocked));

            propertyFactory.CreateProperty(IsCompareSessionPropertyName, out isCompareSessionProperty,
                                           initialValueChooser.Choose(p => p.IsCompareSession));

            propertyFactory.CreateProperty(UserDefinedFieldsPropertyName, out userDefinedFieldsProperty, initialValueChooser.Choose(o => o.UserDefinedFields));
            propertyFactory.CreateProperty(SpiritIIAudDataPropertyName, out spiritIIAudDataProperty, initialValueChooser.ChooseSerializable(x => x.SpiritIIAudData));

            // Ensures a SpiritIIAudData object exists and, through the setter, has PropertyChanged
            // hooked; a non-null value taken from the source is not hooked here, only when the
            // setter runs later, for example from a converter's OnCompletion.
            if (SpiritIIAudData == null)
            {
                SpiritIIAudData = new SpiritIIAudData();
            }

            // The working list gets the same test objects as the property's list but is a separate
            // List instance.
            tests.AddRange(testsProperty.Value);

            // The default path shares the source's info objects with this session.
            if (cloneSessionInfos == false)
            {
                sessionInfos.AddRange(sessionInfosProperty.Value);
            }
            else
            {
                // NOTE: We are ignoring the case when general/clincial exist and are empty, since a
                // a session can only be cloned from within a test.
                if (sessionInfosProperty?.Value?.Count >= 4)
                {
                    string generalComments = sessionInfosProperty.Value[2].Comments == null ? null : string.Copy(sessionInfosProperty.Value[2].Comments);
                    var generalInfo = new GeneralSessionInfo
                    {
                        Comments = generalComments,
                    };

                    string clinicalComments = sessionInfosProperty.Value[3].Comments == null ? null : string.Copy(sessionInfosProperty.Value[3].Comments);
                    var clinicalInfo = new ClinicalSessionInfo
                    {
                        Comments = clinicalComments,
                    };

                    sessionInfos.Add(sessionInfosProperty.Value[0]);
                    sessionInfos.Add(sessionInfosProperty.Value[1]);
                    sessionInfos.Add(generalInfo);
                    sessionInfos.Add(clinicalInfo);
                }
                else if (sessionInfosProperty?.Value != null)
                {
                    sessionInfos.AddRange(sessionInfosProperty.Value);
                }
            }

            // A stored lock makes every property and the entity read-only at once; Unlock reverses
            // both.
            if (isLockedProperty.Value)
            {
                propertyFactory.SetAllPropertiesIsEditable(false);
                base.IsEditable = false;
            }
        }

        /// <summary>
        /// Maps the stored version string to a chooser. The current version is read directly, a
        /// missing version or one of the listed older versions gets its converter, and any other
        /// string is rejected as newer data. For example "1.2" returns Version12ToVersion15, while
        /// an unlisted "1.6" throws.
        /// </summary>
        private static DeserializerValueChooser<ISession<Test>> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<ISession<Test>>(objectSource);
            }

            // A missing version is treated as the oldest format, 1.0.
            if (version == null || version == Version10ToVersion15.OldVersionValue)
            {
                return new Version10ToVersion15(objectSource);
            }

            if (version == Version11ToVersion15.OldVersionValue)
            {
                return new Version11ToVersion15(objectSource);
            }

            if (version == Version12ToVersion15.OldVersionValue)
            {
                return new Version12ToVersion15(objectSource);
            }

            if (version == Version13ToVersion15.OldVersionValue)
            {
                return new Version13ToVersion15(objectSource);
            }

            if (version == Version14ToVersion15.OldVersionValue)
            {
                return new Version14ToVersion15(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// The setter refills the existing tracked list in place instead of assigning a new one;
        /// value must be non-null, since List.AddRange throws on null.
        /// </summary>
        public IEnumerable<UserDefinedFieldData> UserDefinedFields
        {
            get { return userDefinedFieldsProperty.Value; }
            set
            {
                userDefinedFieldsProperty.Value.Clear();
                userDefinedFieldsProperty.Value.AddRange(value);
            }
        }

        /// <summary>
        /// Returns the tracked list itself, typed as IEnumerable; changes are meant to go through
        /// Add and Remove, which keep the working list in step.
        /// </summary>
        public IEnumerable<ISessionInfo> SessionInfos
        {
            get { return sessionInfosProperty.Value; }
        }

        /// <summary>
        /// Returns the tracked list, which UpdateTestsProperty keeps sorted by TestComparer; the
        /// working list stays in insertion order.
        /// </summary>
        public IEnumerable<Test> Tests
        {
            get { return testsProperty.Value; }
        }

        public DateTime CreationDate
        {
            get { return creationDateProperty.Value; }
            set { creationDateProperty.Value = value; }
        }

        /// <summary>
        /// Reads true only when the session is unlocked, the base entity is editable, and the
        /// session is neither merged nor a compare session. A set is ignored in any of the blocked
        /// states; otherwise the value goes to every property and to the base.
        /// </summary>
        public override bool IsEditable
        {
            get { return (isLockedProperty.Value == false) && base.IsEditable && !IsMergedSession && !IsCompareSession; }
            set
            {
                // The Session is never editable if the test is marked as history or is a compare session.
                if (isLockedProperty.Value || IsMergedSession || IsCompareSession)
                {
                    return;
                }

                propertyFactory.SetAllPropertiesIsEditable(value);
                base.IsEditable = value;
            }
        }

        /// <summary>
        /// Plain flag outside the property factory, so it is neither change-tracked nor serialized
        /// here; setting it true makes IsEditable read false.
        /// </summary>
        public bool IsMergedSession { get; set; }

        public bool IsCompareSession
        {
            get { return isCompareSessionProperty.Value; }
            set { isCompareSessionProperty.Value = value; }
        }

        public bool IsLocked
        {
            get { return isLockedProperty.Value; }
        }

        /// <summary>
        /// Plain flag outside the property factory; it is not change-tracked or serialized here.
        /// </summary>
        public bool IsNewSessionWithoutTest { get; set; }

        public bool IsSessionFromNoah { get; set; }
        public bool SessionContainsEvnoVik
        {
            get { return spiritIIAudDataProperty.Value?.DeviceAudSession != null && spiritIIAudDataProperty.Value.DeviceAudSession.HasData && !spiritIIAudDataProperty.Value.WasAutoGenerated; }
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old object to the new one, so
        /// only the current object raises SessionUpdateComplete; value is dereferenced after
        /// assignment and must not be null.
        /// </summary>
        public SpiritIIAudData SpiritIIAudData {
            get => spiritIIAudDataProperty.Value;
            set {
                if (spiritIIAudDataProperty.Value != null)
                {
                    spiritIIAudDataProperty.Value.PropertyChanged -= SpiritIIAudData_PropertyChanged;
                }
                spiritIIAudDataProperty.Value = value;
                spiritIIAudDataProperty.Value.PropertyChanged += SpiritIIAudData_PropertyChanged;
            }
        }

        /// <summary>
        /// Overwrites the base entity's identifier field directly, outside change tracking.
        /// </summary>
        public void SetEntityId(Guid uniqueId)
        {
            entityId = uniqueId;
        }

        /// <summary>
        /// The flag is set while the properties are still editable and only then is editing
        /// switched off, so the write to isLockedProperty takes effect.
        /// </summary>
        public void Lock()
        {
            isLockedProperty.Value = true;
            propertyFactory.SetAllPropertiesIsEditable(false);
            base.IsEditable = false;
        }

        public void Unlock()
        {
            // An unlocked session is left as it is, so Unlock never turns editing on for a session
            // that was not locked.
            if (!isLockedProperty.Value)
            {
                return;
            }

            // Properties are made editable before the flag is cleared, the reverse of Lock, so the
            // write to isLockedProperty happens while it is editable; merge and compare flags are
            // not checked here.
            propertyFactory.SetAllPropertiesIsEditable(true);
            base.IsEditable = true;
            isLockedProperty.Value = false;
        }

        /// <summary>
        /// Public trigger for the event; the SpiritIIAudData change handler also goes through it.
        /// </summary>
        public void InvokeSessionUpdateCompleteAction()
        {
            SessionUpdateComplete?.Invoke();
        }

        private void SpiritIIAudData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeSessionUpdateCompleteAction();
        }

        private void UpdateTestsProperty()
        {
            // A new sorted SequenceList is assigned instead of sorting the tracked list in place,
            // so the property sees a new value and records the change.
            var newTests = new SequenceList<Test>(tests);
            newTests.Sort(new TestComparer());
            testsProperty.Value = newTests;
        }

        public virtual bool Add(Test testToAdd)
        {
            // Defaults to replacing any held test of the same kind.
            return Add(testToAdd, false);
        }

        /// <summary>
        /// <para>Allows the addition of a new test corresponding to <paramref name="testToAdd"/>. 
        /// If this test already exists within this session, it is not added again.</para>
        /// <para>If there is a test already instantiated that matches <paramref name="testToAdd"/> 
        /// by kind, it is removed and the added test is lefts as the only one. If this behavior 
        /// is not desired, <paramref name="allowSameKind"/> can be set to <c>true</c> (default is 
        /// <c>false</c>).</para>
        /// </summary>
        /// <param name="testToAdd"></param>
        /// <param name="allowSameKind"></param>
        /// <returns></returns>
        public virtual bool Add(Test testToAdd, bool allowSameKind)
        {
            // Rejects null, a non-editable session, or the very same instance already held; the
            // check compares references, so an equal but distinct test still gets in.
            if (testToAdd == null || !IsEditable ||
                tests.Contains(testToAdd, new ReferenceComparer<Test>()))
            {
                return false;
            }

            if (allowSameKind == false)
            {
                // Every held test of the same kind is dropped first; with A of kind X held, adding
                // B of kind X leaves only B.
                tests.RemoveAll(x => x.IsSameKind(testToAdd));
            }

            tests.Add(testToAdd);
            UpdateTestsProperty();

            SessionUpdateComplete?.Invoke();
            return true;
        }

        public void AddHistoricalTest(Test testToAdd)
        {
            // Skips the null, IsEditable, duplicate and same-kind checks that Add applies.
            tests.Add(testToAdd);
            // testsProperty is opened briefly so the new list is written even on a locked or
            // compare session, and it ends non-editable whatever its state was before.
            testsProperty.IsEditable = true;
            UpdateTestsProperty();
            testsProperty.IsEditable = false;

            SessionUpdateComplete?.Invoke();
        }

        /// <summary>
        /// Bulk add for tests from a history session to a comparison session
        /// Avoid reuse for other means
        /// </summary>
        /// <param name="testsToAdd"></param>
        public void AddHistoricalTests(IEnumerable<Test> testsToAdd)
        {
            // No null or duplicate checks, and unlike AddHistoricalTest no SessionUpdateComplete
            // is raised.
            foreach (var testToAdd in testsToAdd)
            {
                tests.Add(testToAdd);
            }
            testsProperty.IsEditable = true;
            UpdateTestsProperty();
            testsProperty.IsEditable = false;
        }

        public void AddHistoricalSessionInfos(Session historicalSession)
        {
            // Reads the other session's working list; each info goes through Add(ISessionInfo),
            // which has no IsEditable check, replaces same-kind infos and raises
            // SessionUpdateComplete once per info.
            foreach (var sessionInfo in historicalSession.sessionInfos)
            {
                Add(sessionInfo);
            }
        }

        public virtual void Add(IEnumerable<Test> testsToAdd)
        {
            // Defaults to replacing held tests of the same kind.
            Add(testsToAdd, false);
        }

        /// <summary>
        /// Adds all of the items in <paramref name="testsToAdd"/> to the session.
        /// </summary>
        /// <param name="testsToAdd">The list of tests to add.</param>
        /// <param name="allowSameKind">Defaults to <c>false</c>, which eliminates old tests with the same kind as those
        /// being created.  If <c>true</c> and there are tests with names that match those being
        /// added, both the old and new tests will be associated with the session.</param>
        public void Add(IEnumerable<Test> testsToAdd, bool allowSameKind)
        {
            // Reject if we're locked, or if we got no tests
            IList<Test> toAdd = testsToAdd as IList<Test> ?? testsToAdd.ToList();
            // The input is materialized once so it is not enumerated twice; a non-editable session
            // or an empty input changes nothing and raises no event.
            if (!IsEditable || !toAdd.Any())
            {
                return;
            }

            var comparer = new ReferenceComparer<Test>();
            // Don't want any that we already have
            var filteredTestsToAdd = toAdd.Distinct(comparer).ToList();

            // If we don't have any left after the filtering, don't do anything
            if (!filteredTestsToAdd.Any())
            {
                return;
            }

            // Except drops instances already held and yields each remaining one once. Same-kind
            // removal runs per incoming test, so two incoming tests of one kind leave only the
            // later one: holding [A:X] and adding [B:X, C:X] gives [B] after B and [C] after C.
            foreach (Test test in filteredTestsToAdd.Except(tests, comparer))
            {
                Test test1 = test;
                if (allowSameKind == false)
                {
                    tests.RemoveAll(x => x.IsSameKind(test1));
                }

                tests.Add(test);
            }

            // The property is rebuilt once for the whole batch, and the event is raised even when
            // every incoming test was already held.
            UpdateTestsProperty();
            SessionUpdateComplete?.Invoke();
        }

        public bool Remove(Test testToRemove)
        {
            // On a non-editable session it returns false without raising the event.
            if (!IsEditable)
            {
                return false;
            }

            // List.Remove matches with Equals, unlike the reference comparison used by Add;
            // SessionUpdateComplete below is raised whether or not a test was removed.
            bool removed = testToRemove != null && tests.Remove(testToRemove);
            if (removed)
            {
                UpdateTestsProperty();
            }

            SessionUpdateComplete?.Invoke();
            return removed;
        }

        public void Remove(IEnumerable<Test> testsToRemove)
        {
            // Materialized once; an array input is used as it is.
            Test[] toRemove = testsToRemove as Test[] ?? testsToRemove.ToArray();
            if ((toRemove.Any() == false) || (IsEditable == false))
            {
                return;
            }

            // initialize to false, or it won't compile
            bool removedAny = false;
            foreach (Test test in toRemove)
            {
                // The |= keeps true once any single removal succeeds: removing [held, absent]
                // gives true, then true | false = true.
                removedAny |= tests.Remove(test);
            }

            if (removedAny)
            {
                UpdateTestsProperty();
            }

            SessionUpdateComplete?.Invoke();
        }

        public TType FindTest<TType>(Predicate<TType> predicate = null)
            where TType : Test
        {
            // Searches the working list in insertion order, not the sorted order of Tests; with no
            // match the result is null.
            var testsOfFoundType = tests.OfType<TType>();
            if(predicate != null)
            {
                return new List<TType>(testsOfFoundType).Find(predicate);
            }
            return testsOfFoundType.FirstOrDefault();
        }

        public List<TType> FindTests<TType>(Predicate<TType> predicate = null)
            where TType : Test
        {
            // Returns a new list, so callers can change it without touching the session.
            List<TType> testsOfFoundType = new List<TType>(tests.OfType<TType>());
            if (predicate != null)
            {
                return testsOfFoundType.FindAll(predicate);
            }
            return testsOfFoundType;
        }

        public bool Add(ISessionInfo sessionInfoToAdd)
        {
            // Unlike test changes there is no IsEditable check, so infos can be added to a locked
            // session; only the same instance counts as a duplicate.
            if ((sessionInfoToAdd == null) ||
                sessionInfos.Contains(sessionInfoToAdd, new ReferenceComparer<ISessionInfo>()))
            {
                return false;
            }

            // A session keeps at most one info of each kind: any same-kind info is dropped before
            // the new one is appended.
            sessionInfos.RemoveAll(x => x.IsSameKind(sessionInfoToAdd));
            sessionInfos.Add(sessionInfoToAdd);
            sessionInfosProperty.Value = new SequenceList<ISessionInfo>(sessionInfos);
            SessionUpdateComplete?.Invoke();

            return true;
        }

        public bool Remove(ISessionInfo sessionInfoToRemove)
        {
            // Removal is gated by editability and matches with Equals through List.Remove.
            if ((sessionInfoToRemove == null) ||
                !IsEditable ||
                !sessionInfos.Remove(sessionInfoToRemove))
            {
                return false;
            }

            sessionInfosProperty.Value = new SequenceList<ISessionInfo>(sessionInfos);
            SessionUpdateComplete?.Invoke();
 
            return true;
        }

        public TType FindSessionInfo<TType>(Predicate<TType> predicate = null)
            where TType : ISessionInfo
        {
            // Searches the working info list in stored order; with no match the result is the
            // type's default value.
            var testsOfFoundType = sessionInfos.OfType<TType>();
            if (predicate != null)
            {
                return new List<TType>(testsOfFoundType).Find(predicate);
            }
            return testsOfFoundType.FirstOrDefault();
        }

        private static string GetPropertyName(
           System.Linq.Expressions.Expression<Func<Session, object>> propertyExpression)
        {
            // Used only by the static property-name fields above.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Refresh(ITestBattery testBattery)
        {
            // A null battery or a non-editable session leaves everything as it is and raises no
            // event.
            if (testBattery == null || !IsEditable)
            {
                return;
            }

            // The battery receives the working list itself and may change it in place; the tracked
            // property is rebuilt only when it returns true, but the event fires either way.
            if (testBattery.Refresh(tests))
            {
                UpdateTestsProperty();
            }

            SessionUpdateComplete?.Invoke();
        }

        public void ForEach<TType>(Action<TType> action)
            where TType : ITest
        {
            if (action == null)
            {
                return;
            }

            // Iterates a copy taken from the tracked, sorted list rather than the working list, so
            // the action can add or remove tests without breaking the loop.
            var testsOfFoundType = new List<TType>(testsProperty.Value.OfType<TType>());
            testsOfFoundType.ForEach(action);
        }

        public virtual Session Clone()
        {
            // Uses the clone constructor with cloneSessionInfos false, so the clone shares the
            // info objects.
            return new Session(this);
        }

        public override bool IsChanged()
        {
            // A compare session always reports unchanged; the per-name overload below does not
            // apply this rule.
            return !IsCompareSession && propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        public override bool Equals(object obj)
        {
            // Same reference is equal at once; otherwise the base entity values and all tracked
            // property values must match, the same inputs GetHashCode combines.
            if (this == obj)
            {
                return true;
            }

            var session = obj as Session;
            return (session != null) && (base.Equals(obj) && propertyFactory.Equals(session.propertyFactory));
        }

        /// <summary>
        /// Represents the session by its type name and entity id.
        /// </summary>
        /// <returns>session type name and entity id</returns>
        public override string ToString()
        {
            return $"{typeof(Session).Name}: Id = {EntityId}";
        }

        /// <summary>
        /// Represents session meta data, tests, entity id and changed state.
        /// <see cref="IsChanged"/> is <c>True</c> if changed state.
        /// <see cref="Equals"/> if only session meta data is the same.
        /// </summary>
        /// <returns>session meta data, tests, entity id and changed state</returns>
        public string CreateStateSnapshot()
        {
            // Joins the base entity's text and the property factory's text with a comma, giving
            // more detail than ToString.
            return base.ToString().CommaSeparate(propertyFactory.ToString());
        }
        
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(),
                                                propertyFactory.GetHashCode());
        }

        #endregion Public Methods

        #region IPersistable Members

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer makes this a no-op.
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            if (this.SessionContainsEvnoVik) 
            { 
                propertyFactory.Serialize(serializer);
            }
            else
            {
                foreach (var item in propertyFactory.Properties)
                {
                    if (!Equals(item.Name, SpiritIIAudDataPropertyName))
                    {
                        item.Serialize(serializer);
                    }
                }
            }

            // Name and version are written after the properties; CreateValueChooser reads this
            // version to pick a reader.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }
        #endregion IPersistable Members

        public void SerializeForOtoAccess(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            // Writes a subset: the tests are left out, and the audio data follows the same
            // condition as Serialize.
            base.Serialize(serializer);

            //properties we want public from suite application
            creationDateProperty.Serialize(serializer);
            sessionInfosProperty.Serialize(serializer);
            isCompareSessionProperty.Serialize(serializer);
            isLockedProperty.Serialize(serializer);
            userDefinedFieldsProperty.Serialize(serializer);
            if (SessionContainsEvnoVik)
            {
                spiritIIAudDataProperty.Serialize(serializer);
            }

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #region event unsubscription

        public override void Dispose()
        {
            // The audio handler is unhooked first so disposal raises no further
            // SessionUpdateComplete from it.
            if (SpiritIIAudData != null)
            {
                SpiritIIAudData.PropertyChanged -= SpiritIIAudData_PropertyChanged;
            }
            // Tests, infos and user fields are disposed, then the working lists and the tracked
            // lists are cleared, before the factory and the base are disposed.
            tests.ForEach(test => test.Dispose());
            tests.Clear();
            testsProperty.Value?.Clear();
            sessionInfos.ForEach(info => info.Dispose());            
            sessionInfos.Clear();
            sessionInfosProperty.Value?.Clear();
            userDefinedFieldsProperty.Value?.ForEach(item => item.Dispose());
            userDefinedFieldsProperty.Value?.Clear();
            propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion event unsubscription


        ////
        //// Private classes
        ////

        private class Initializer : ISession<Test>
        {
            /// <summary>
            /// Value source for a new session: CtorHelper reads only its properties, and every test
            /// and info operation below throws NotSupportedException.
            /// </summary>
            public Guid EntityId { get; private set; }

            #region ISession

            public DateTime CreationDate { get; set; }

            public IEnumerable<ISessionInfo> SessionInfos { get; private set; }

            public IEnumerable<Test> Tests { get; private set; }

            public bool IsCompareSession { get; set; }

            public bool IsLocked { get; private set; }

            public IEnumerable<UserDefinedFieldData> UserDefinedFields { get; private set; }
            public SpiritIIAudData SpiritIIAudData { get; set; }


            #endregion ISession

            #region ISession<Test>

            public void Lock()
            {
                // Sets only this object's own flag through its private setter.
                IsLocked = true;
            }

            public bool Add(Test testToAdd)
            {
                throw new NotSupportedException();
            }

            public void Add(IEnumerable<Test> testsToAdd)
            {
                throw new NotSupportedException();
            }

            public bool Remove(Test test)
            {
                throw new NotSupportedException();
            }

            public void Remove(IEnumerable<Test> testsToRemove)
            {
                throw new NotSupportedException();
            }

            public T FindTest<T>(Predicate<T> predicate)
                where T : Test
            {
                throw new NotSupportedException();
            }

            public List<T> FindTests<T>(Predicate<T> predicate)
                where T : Test
            {
                throw new NotSupportedException();
            }

            public bool Add(ISessionInfo sessionInfoToAdd)
            {
                throw new NotSupportedException();
            }

            public bool Remove(ISessionInfo sessionInfoToRemove)
            {
                throw new NotSupportedException();
            }

            public T FindSessionInfo<T>(Predicate<T> predicate)
                where T : ISessionInfo
            {
                throw new NotSupportedException();
            }

            #endregion ISession<Test>
        }

        /// <summary>
        /// Didn't include FacilityName in this version
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private class Version10ToVersion15 : DeserializerValueChooser<ISession<Test>>
        {
            /// <summary>
            /// Version 1.0 kept date, examiner, instrument, reliability and facility values at
            /// session level, under the names below; OnCompletion copies them onto each test.
            /// </summary>
            public const string OldVersionValue = "1.0";
            private const string OldFacilityNamePropertyName = "CompanyLocationTester";
            private const string OldDatePropertyName = "Date";
            private const string OldExaminerNamePropertyName = "Tester";
            private const string OldInstrumentSerialNumberPropertyName = "InstrumentSerialNumber";
            private const string OldInstrumentDescriptionPropertyName = "InstrumentDescription";
            private const string OldReliabilityPropertyName = "Reliability";

            public Version10ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                // Kept for OnCompletion, which reads the old session-level values from it.
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");

                var version = SerializableUtil.ReadVersion(objectSource);
                // A missing version is accepted here, matching CreateValueChooser, which treats it
                // as 1.0.
                if ((version != null) && (version != OldVersionValue))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
                }
            }

            public override Func<string, List<TResult>> Choose<TResult>(Func<ISession<Test>, IEnumerable<TResult>> f)
            {
                Func<string, List<TResult>> choose = base.Choose(f);
                // For the Tests property this returns ChooseAll instead of a lookup by name; every
                // other name goes to the base chooser.
                return name => (TestsPropertyName == name) ? ChooseAll<TResult>() : choose(name);
            }

            /// <summary>
            /// Copies the 1.0 session-level values onto each loaded test and resets each test's
            /// change state, so the upgrade does not count as an edit. An empty or null examiner
            /// name becomes null rather than a ShortText.
            /// </summary>
            public override void OnCompletion(ISession<Test> session)
            {
                DateTime date;
                objectSource.Choose(OldDatePropertyName, out date);

                string examinerName;
                objectSource.Choose(OldExaminerNamePropertyName, out examinerName);
                var examName = String.IsNullOrEmpty(examinerName) ? null : new ShortText(examinerName);

                var instrumentSerialNumber = CreateShortText(OldInstrumentSerialNumberPropertyName);
                var instrumentDescription = CreateShortText(OldInstrumentDescriptionPropertyName);
                var reliability = CreateShortText(OldReliabilityPropertyName);
                var facilityName = CreateShortText(OldFacilityNamePropertyName);

                foreach (var test in session.Tests)
                {
                    test.CreationDate = date;
                    test.ExaminerName = examName;
                    test.InstrumentSerialNumber = instrumentSerialNumber;
                    test.InstrumentDescription = instrumentDescription;
                    test.Reliability = reliability;
                    test.FacilityName = facilityName;

                    test.ResetIsChanged();
                }

                session.SpiritIIAudData = new SpiritIIAudData
                {
                    DeviceAudSession = null,
                    WasAutoGenerated = true
                };

                // Sessions read from 1.0 end up locked; the constructor's ResetIsChanged
                // afterwards also clears the lock flag's changed state.
                session.Lock();
            }

            private ShortText CreateShortText(string name)
            {
                // The raw string is read from the stored data and passed to
                // ShortText.CreateShortText.
                string value;
                objectSource.Choose(name, out value);
                return ShortText.CreateShortText(value);
            }
        }

        // ReSharper disable once InconsistentNaming
        private class Version11ToVersion15 : DeserializerValueChooser<ISession<Test>>
        {
            public const string OldVersionValue = "1.1";

            public Version11ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                var version = SerializableUtil.ReadVersion(objectSource);
                // Unlike the 1.0 converter, a missing version is rejected here; CreateValueChooser
                // sends only "1.1" to this class.
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(ISession<Test> session)
            {
                //// NOTE: We are adding SpiritIIAudData as an empty but set Audiosessiondata.
                //// When WasAutoGenerated = true then the SpiritIIAudSession is discarded when writing to the 
                //// file slots.
                session.SpiritIIAudData = new SpiritIIAudData
                {
                    DeviceAudSession = null,
                    WasAutoGenerated = true
                };
            }
        }

        private class Version12ToVersion15 : DeserializerValueChooser<ISession<Test>>
        {
            public const string OldVersionValue = "1.2";

            public Version12ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                // Accepts only "1.2", the version CreateValueChooser routes here.
                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(ISession<Test> session)
            {
                //// NOTE: We are adding SpiritIIAudData as an empty but set Audiosessiondata.
                //// When WasAutoGenerated = true then the SpiritIIAudSession is discarded when writing to the 
                //// file slots.
                session.SpiritIIAudData = new SpiritIIAudData
                {
                    DeviceAudSession = null,
                    WasAutoGenerated = true
                };
            }
        }

        private class Version13ToVersion15 : DeserializerValueChooser<ISession<Test>>
        {
            public const string OldVersionValue = "1.3";

            public Version13ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                // Accepts only "1.3", the version CreateValueChooser routes here.
                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(ISession<Test> session)
            {
                //// NOTE: We are adding SpiritIIAudData as an empty but set Audiosessiondata.
                //// When WasAutoGenerated = true then the SpiritIIAudSession is discarded when writing to the 
                //// file slots.
                session.SpiritIIAudData = new SpiritIIAudData
                {
                    DeviceAudSession = null,
                    WasAutoGenerated = true
                };
            }
        }

        private class Version14ToVersion15 : DeserializerValueChooser<ISession<Test>>
        {
            public const string OldVersionValue = "1.4";

            public Version14ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                // Accepts only "1.4", the version CreateValueChooser routes here.
                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(ISession<Test> session)
            {
                //// NOTE: We are adding SpiritIIAudData as an empty but set Audiosessiondata.
                //// When WasAutoGenerated = true then the SpiritIIAudSession is discarded when writing to the 
                //// file slots.
                session.SpiritIIAudData = new SpiritIIAudData
                {
                    DeviceAudSession = null,
                    WasAutoGenerated = true
                };
            }
        }
    }
}
