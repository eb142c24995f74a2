using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

using NLog;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using Audiometry = ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry;
    using Tympanometry = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry;

    /// <summary>
    /// The aggregate root for Suite. This entity is home to many Tests and AuditItems.
    /// All objects that are that are added to the session are considered part of the session.
    /// </summary>
    public class SuiteSession : Session, ISuiteSession
    {
        public const string Moniker = "SuiteSession";
        /// <summary>
        /// Saved files always carry this version. When the format changes, this value and the
        /// upgraders below must move together.
        /// </summary>
        private const string VersionValue = "1.4";
        public static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private PropertyFactory<SuiteSession> transientPropertyFactory;

        private Property<Guid> alternativeIdProperty;
        private Property<Guid> audiometrySessionIdProperty;
        private Property<Guid> tympanometrySessionIdProperty;
        private Property<Guid> oaeScreenerSessionIdProperty;

        /// <summary>
        /// The name is taken from the property expression, so renaming the property keeps this
        /// string in step.
        /// </summary>
        public static readonly string AlternativeIdPropertyName = GetPropertyName(x => x.AlternativeId);

        private List<Hertz> airConductionPureToneAverageFrequencies;
        private List<Hertz> boneConductionPureToneAverageFrequencies;

        /// <summary>
        /// Default constructor for the SuiteSession.
        /// </summary>
        public SuiteSession()
        {
            CtorHelper(new DelegateValueChooser<ISuiteSession>((ISuiteSession)null));
        }

        public SuiteSession(SuiteSession sessionToClone)
            : base(sessionToClone, true)
        {
            // Clone all the session level properties from sessionToClone here..

            CtorHelper(new DelegateValueChooser<ISuiteSession>(ArgumentUtil.VerifyMandatoryArgument(sessionToClone, "sessionToClone")));
        }

        /// <summary>
        /// The main constructor used to deserialize the SuiteSession for a *.ixtador file.
        /// </summary>
        public SuiteSession(IObjectSource objectSource) : base(objectSource)
        {
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(valueChooser);
            // OnCompletion runs after CtorHelper because the upgraders add session infos and
            // convert tests on a fully built session. ResetIsChanged then makes sure loading does
            // not count as a property edit.
            valueChooser.OnCompletion(this);
            transientPropertyFactory.ResetIsChanged();
        }

        public SuiteSession(IObjectSource objectSource, IEnumerable<Test> extraTestsAssociatedWithThisSession)
            : base(objectSource, extraTestsAssociatedWithThisSession)
        {
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
            transientPropertyFactory.ResetIsChanged();
        }

        private void CtorHelper(IValueChooser<ISuiteSession> initialValueChooser)
        { 
            transientPropertyFactory = new PropertyFactory<SuiteSession>(OnPropertyChangedEvent);

            transientPropertyFactory.CreateProperty(AlternativeIdPropertyName, out alternativeIdProperty, initialValueChooser.Choose(x => x.AlternativeId));
            transientPropertyFactory.CreateProperty(GetPropertyName(x => x.AudiometrySessionId), out audiometrySessionIdProperty, initialValueChooser.Choose(x => x.AudiometrySessionId));
            transientPropertyFactory.CreateProperty(GetPropertyName(x => x.TympanometrySessionId), out tympanometrySessionIdProperty, initialValueChooser.Choose(x => x.TympanometrySessionId));
            transientPropertyFactory.CreateProperty(GetPropertyName(x => x.OaeScreenerSessionId), out oaeScreenerSessionIdProperty, initialValueChooser.Choose(x => x.OaeScreenerSessionId));

            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// The connection between a SuiteSession and its AltSession. 
        /// Without this, getting out of Noah would be a nightmare. 
        /// This feature is exporting the SuiteSession while also exporting its AltSession.
        /// This ID will be used when loading in the corresponding Noah chart. (Once the SuiteSession is loaded).
        /// </summary>
        public Guid AlternativeId
        {
            get { return alternativeIdProperty.Value; }
            set { alternativeIdProperty.Value = value; }
        }

        /// <summary>
        /// The SessionId of the AudiometrySession associated with this ISuiteSession.
        /// </summary>
        public Guid AudiometrySessionId
        {
            get { return audiometrySessionIdProperty.Value; }
            set { audiometrySessionIdProperty.Value = value; }
        }

        /// <summary>
        /// The SessionId of the TympanometrySession associated with this ISuiteSession.
        /// </summary>
        public Guid TympanometrySessionId
        {
            get { return tympanometrySessionIdProperty.Value; }
            set { tympanometrySessionIdProperty.Value = value; }
        }

        /// <summary>
        /// The SessionId of the OaeScreenerSession associated with this ISuiteSession.
        /// </summary>
        public Guid OaeScreenerSessionId
        {
            get { return oaeScreenerSessionIdProperty.Value; }
            set { oaeScreenerSessionIdProperty.Value = value; }
        }

        /// <summary>
        /// The porr man's way to saving the rendered canvas with the grasffs. This string is a Base64 string
        /// that can be read back into an ImageSource using a converter (if bound).
        /// </summary>
        public String ImageString { get; set; }

        private static String GetPropertyName(Expression<Func<SuiteSession, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Overridding base class method to prevent multiple tympanometry tests of the same 
        /// type getting added to the same session.
        /// </summary>
        public override Boolean Add(Test testToAdd)
        {
            var tests = new List<Test>(Tests);
            var tympanometryTestToAdd = testToAdd as Tympanometry;

            // A tympanometry test whose kind is already present is refused and the method returns
            // false without calling the base. Every other test goes straight to the base Add.
            return (tympanometryTestToAdd == null) ? base.Add(testToAdd) :
                tests.Contains(tympanometryTestToAdd, KindComparer.Instance) ? false : base.Add(tympanometryTestToAdd);
        }

        public override void Add(IEnumerable<Test> testsToAdd)
        {
            // Null input or a non-editable session leaves the session unchanged.
            if (testsToAdd == null || !IsEditable)
            {
                return;
            }

            var referenceComparer = new ReferenceComparer<Test>();
            var distinctTestsToAdd = testsToAdd.Distinct(KindComparer.Instance).Distinct(referenceComparer);

            // If nothing is left to add, the method returns before the session is touched.
            if (distinctTestsToAdd.Count() <= 0)
            {
                return;
            }

            var tests = new List<Test>(Tests);
            var testsToAddThatAreNotCurrentlyAssociatedWithThisSession = distinctTestsToAdd.Except(tests, referenceComparer);
            bool hasSessionBeenModified = false;

            // A tympanometry test is added only when no test of the same kind is in the working
            // list. Tests already in the session are left out by reference before this, so they
            // are never added twice.
            foreach (var tympanometry in testsToAddThatAreNotCurrentlyAssociatedWithThisSession.OfType<Tympanometry>().Where(tympanometry => !tests.Contains(tympanometry, KindComparer.Instance)))
            {
                tests.Add(tympanometry);
                hasSessionBeenModified = true;
            }

            // Tympanometry tests were already handled by the loop above, so they are stripped
            // here. Only the remaining tests go through the replace-by-kind step below.
            var nonTympanometricTestsToAdd = testsToAddThatAreNotCurrentlyAssociatedWithThisSession.ToList();
            foreach (var tympanometry in testsToAddThatAreNotCurrentlyAssociatedWithThisSession.OfType<Tympanometry>())
            {
                nonTympanometricTestsToAdd.Remove(tympanometry);
            }

            foreach (var test in nonTympanometricTestsToAdd)
            {
                var test1 = test;
                // A non-tympanometry test replaces any test of the same kind, so the newest one
                // wins. This is the reverse of the tympanometry rule, where the test already in
                // the session is kept and the new one is dropped.
                tests.RemoveAll(x => x.IsSameKind(test1));
                tests.Add(test);
                hasSessionBeenModified = true;
            }
            
            if (hasSessionBeenModified)
            {
                // The whole merged list is passed to the base class, not only the new tests. That
                // list holds the existing tests minus the replaced ones, plus the additions.
                // Nothing is passed when no test was added.
                base.Add(tests);
            }
        }

        /// <summary>
        /// This function was needed by the Diagnostic Tympanometry team. In the old ST200, every item in Noah was directly tied
        /// to each other. Therefore when a single tympanometry test was deleted (through the Noah gui), this would cause a cascading
        /// effect of entities being deleted in Noah. No other application that uses NoahLink does this.
        /// 
        /// This function collects DiagnosticTympanometry and ReflexTympanometry tests associated with the given ProbeTone and deletes them.
        /// </summary>
        public void DeleteDiagnosticTestFamily(ProbeTone probeTone)
        {
            if (probeTone == null || !IsEditable)
            {
                return;
            }

            var tests = new List<Test>(Tests);
            var testsToRemove = new List<Test>(tests.OfType<DiagnosticTympanometry>().Where(x => x.ProbeTone == probeTone));

            // Reflex tests of the same probe tone belong to the diagnostic family and are removed
            // together with it.
            testsToRemove.AddRange(tests.OfType<ReflexTympanometry>().Where(x => Object.Equals(x.ProbeTone, probeTone)));

            Remove(testsToRemove);
        }

        /// <summary>
        /// Deletes all EtfIntactTympanometry tests associated with the given probe tone.
        /// </summary>
        public void DeleteEtfIntactTestFamily(ProbeTone probeTone)
        {
            if (probeTone == null || !IsEditable)
            {
                return;
            }

            var testsToRemove = new List<Test>(new List<Test>(Tests).OfType<EtfIntactTympanometry>().Where(x => Object.Equals(x.ProbeTone, probeTone)));

            Remove(testsToRemove);
        }

        /// <summary>
        /// Deletes all tests in the current session that are considered part of the same family.
        /// </summary>
        public void DeleteTestFamily(TestType testType)
        {
            if (testType == null || !IsEditable)
            {
                return;
            }

            // The work is done on a copy, so the lazy Speech filter and the removal never
            // enumerate Tests while it changes.
            var tests = new List<Test>(Tests);

            // Speech is handled on its own, and the sound-audiometry filter below never runs for
            // it.
            if (testType == TestType.Speech)
            {
                Remove(tests.OfType<Speech>());

                return;
            }

            var testsToRemove = new List<Test>(tests.OfType<SoundAudiometry>().Where(x => x.TestType == testType));

            // Removing low-frequency pure tone also removes every Stenger test in the session.
            if (testType == TestType.PureToneLowFrequency)
            {
                testsToRemove.AddRange(tests.OfType<StengerTest>());
            }

            Remove(testsToRemove);
        }

        /// <summary>
        /// Running into a bit of a design issue here. Even though air conduction pta calculations are SUITE specific, the language
        /// 'SuiteSession' does not appear anywhere in the GaldaLin code. So this is the safest way to inject the right algorithm.
        /// </summary>
        public void CalculateAirConductionPta(IEnumerable<Hertz> frequencies)
        {
            // The frequencies are kept as a copy, so later changes by the caller do not affect
            // them. OnMyPropertyChanged reuses them to recompute when the test list changes.
            // Passing null clears them and turns off that recompute.
            airConductionPureToneAverageFrequencies = frequencies == null ? null : new List<Hertz>(frequencies);
            CalculateAirConductionPta();
        }

        /// <summary>
        /// The actual calculation.
        /// </summary>
        private void CalculateAirConductionPta()
        {
            // When the session is not editable nothing is recomputed, but the stored frequencies
            // stay for later test changes.
            if (airConductionPureToneAverageFrequencies == null || !IsEditable)
            {
                return;
            }

            FindTests<SuiteSoundAudiometry>().ForEach(x => x.CalculateAirConductionPta(airConductionPureToneAverageFrequencies));
        }

        /// <summary>
        /// Running into a bit of a design issue here. Even though bone conduction pta calculations are SUITE specific, the language
        /// 'SuiteSession' does not appear anywhere in the GaldaLin code. So this is the safest way to inject the right algorithm.
        /// </summary>
        public void CalculateBoneConductionPta(IEnumerable<Hertz> frequencies)
        {
            // Kept as a copy for recompute on test changes, in the same way as the air conduction
            // frequencies. Null turns the recompute off.
            boneConductionPureToneAverageFrequencies = frequencies == null ? null : new List<Hertz>(frequencies);
            CalculateBoneConductionPta();
        }

        /// <summary>
        /// The actual calculation.
        /// </summary>
        private void CalculateBoneConductionPta()
        {
            if (boneConductionPureToneAverageFrequencies == null || !IsEditable)
            {
                return;
            }

            FindTests<SuiteSoundAudiometry>().ForEach(x => x.CalculateBoneConductionPta(boneConductionPureToneAverageFrequencies));
        }

        private void OnMyPropertyChanged(String obj)
        {
            // Only a change of the test list triggers a new average. Both averages are redone
            // because either kind of test may have been added or removed.
            if (TestsPropertyName != obj)
            {
                return;
            }

            CalculateAirConductionPta();
            CalculateBoneConductionPta();
        }

        /// <summary>
        /// This function is primarily used in CompareWorkflow to evaluate the compability of two sessions against each other.
        /// Cloning will disconnect all the events.
        /// </summary>
        public SuiteSession Clone()
        {
            var session = new SuiteSession(this);
            // The copy constructor brings over the source tests, which are removed here. Each test
            // is then added again as its own clone.
            session.Remove(session.Tests);

            foreach (var test in FindTests<Test>())
            {
                session.Add(test.Clone() as Test, true);
            }

            session.Add(FindSessionInfo<ClinicalSessionInfo>());
            session.Add(FindSessionInfo<GeneralSessionInfo>());

            // The flag is set only when it differs.
            if (session.IsSessionFromNoah != IsSessionFromNoah)
            {
                session.IsSessionFromNoah = IsSessionFromNoah;
            }

            // The clone starts unchanged, so the work of building it does not show as an edit.
            session.ResetIsChanged();

            return session;
        }

        private class KindComparer : IEqualityComparer<Test>
        {
            private KindComparer()
            { }

            public static readonly KindComparer Instance = new KindComparer();

            public Boolean Equals(Test x, Test y)
            {
                return x.IsSameKind(y);
            }

            public Int32 GetHashCode(Test obj)
            {
                return obj.GetHashCode();
            }
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as SuiteSession;

            // Equality also compares the transient ID properties, so two sessions with the same
            // base data but different linked IDs are not equal. GetHashCode mixes in the same
            // values.
            return other != null
                   && base.Equals(obj)
                   && transientPropertyFactory.Equals(other.transientPropertyFactory);
        }

        public override Int32 GetHashCode()
        {
            return
                ObjectUtil.CalculateHashCode(
                    base.GetHashCode(),
                    transientPropertyFactory.GetHashCode());
        }

        private static DeserializerValueChooser<SuiteSession> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource, Moniker);

            if (version == VersionValue)
            {
                return new DeserializerValueChooser<SuiteSession>(objectSource);
            }
            // A missing version is read as 1.0, so files saved before versions were written still
            // open. Any version not listed here, including newer ones, ends in the exception
            // below.
            if (version == null || Version10ToVersion14.OldVersionValue == version)
            {
                return new Version10ToVersion14(objectSource);
            }
            if (Version11ToVersion14.OldVersionValue == version)
            {
                return new Version11ToVersion14(objectSource);
            }
            if (Version12ToVersion14.OldVersionValue == version)
            {
                return new Version12ToVersion14(objectSource);
            }
            if (Version13ToVersion14.OldVersionValue == version)
            {
                return new Version13ToVersion14(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Session.GenericDescriptionPhrase);
        }

        /// <summary>
        /// Upgrades the old version of the ixtador files to 1.4
        /// </summary>
        private class Version10ToVersion14 : DeserializerValueChooser<SuiteSession>
        {
            public const string OldVersionValue = "1.0";
            private const string OldCommentsPropertyName = "Comments";

            public Version10ToVersion14(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                var value = SerializableUtil.ReadVersion(objectSource);
                // This upgrader accepts a null version as well as "1.0". The other upgraders need
                // an exact match.
                if (value != null && value != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Session.GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(SuiteSession session)
            {
                string comments;

                objectSource.Choose(OldCommentsPropertyName, out comments);

                // With no old comments this returns before any session info is added and before
                // the converters run. Such a 1.0 file is kept as it was read.
                if (String.IsNullOrEmpty(comments))
                {
                    return;
                }

                // A locked session is unlocked only so the upgrade can add infos and convert
                // tests. It is locked again afterwards, so the lock state of the file is kept.
                bool useUnLock = session.IsLocked;

                if (useUnLock)
                {
                    session.Unlock();
                }
                // The contents of the Comments field did not have a rtf syntax in this version of the ixtador files.
                session.Add(new AudiometrySessionInfo());
                session.Add(new TympanometrySessionInfo());
                session.Add(new GeneralSessionInfo());
                session.Add(new ClinicalSessionInfo { Comments = comments });

                ThresholdConverter.Convert(session, true);
                ReflexDecayConverter.Convert(session, true);

                if (useUnLock)
                {
                    session.Lock();
                }
                // The upgrade must not leave the loaded session marked as changed. Otherwise
                // opening an old file would look like an edit.
                session.ResetIsChanged();
            }
        }

        /// <summary>
        /// Upgrades the old version of the ixtador files to 1.4
        /// </summary>
        private class Version11ToVersion14 : DeserializerValueChooser<SuiteSession>
        {
            public const string OldVersionValue = "1.1";
            private const string OldCommentsPropertyName = "Comments";
            private const string SessionInfosElementName = "SessionInfos";
            // Test types were not verified at this point.
            // So it's possible to have several instances of tym sessions.

            public Version11ToVersion14(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Session.GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(SuiteSession session)
            {
                string comments;

                objectSource.Choose(OldCommentsPropertyName, out comments);

                var collection = default(ObservableCollection<SessionInfo>);

                objectSource.ChooseCollection(SessionInfosElementName, out collection);
                // This means that the session is empty, nothing was done under it.
                if (collection == null || collection.Count == 0)
                {
                    return;
                }

                // Version 1.1 had two session infos with two fields of rtf comments for both x.
                // Probably shouldn't be this way. Let's merge these two infos into one clinical info, and assign
                // that information to the appropriate test type session.

                var audioSessionInfo = collection.FirstOrDefault(x => x.GetType() == typeof(AudiometrySessionInfo));
                // Defaults to empty, so a missing info counts as empty text in the merge. Null
                // reaches the branches below only when a found info holds null comments.
                string audioSessionComments = String.Empty;
                
                if (audioSessionInfo != null)
                {
                    audioSessionComments = audioSessionInfo.Comments;
                    // The text is cleared on the old info so it ends up only in the clinical info
                    // and is not kept twice.
                    audioSessionInfo.Comments = String.Empty;
                }
                
                var tympSessionInfo = collection.FirstOrDefault(x => x.GetType() == typeof(TympanometrySessionInfo));
                string tympSessionComments = String.Empty;

                if (tympSessionInfo != null)
                {
                    tympSessionComments = tympSessionInfo.Comments;
                    tympSessionInfo.Comments = String.Empty;
                }

                // When both texts are non-null, including empty defaults, the two RTF strings are
                // merged. When one is null the other is used alone. When both are null, the
                // Comments value read from the file stands.
                if (audioSessionComments != null && tympSessionComments != null)
                {
                    comments = RtfUtil.MergeRtfStrings(audioSessionComments, tympSessionComments);
                }
                else if (audioSessionComments != null)
                {
                    comments = audioSessionComments;
                }
                else if (tympSessionComments != null)
                {
                    comments = tympSessionComments;
                }
                
                bool useUnLock = session.IsLocked;

                if (useUnLock)
                {
                    session.Unlock();
                }

                var audiometry = session.FindTest<Audiometry>();
                var tympanometry = session.FindTest<Tympanometry>();

                // Infos are added only when the session holds an audiometry or a tympanometry
                // test. If it has neither, no infos are added, but the converters below still run.
                if (audiometry != null)
                {
                    session.Add(new AudiometrySessionInfo());
                    session.Add(new TympanometrySessionInfo());
                    session.Add(new GeneralSessionInfo());
                    session.Add(new ClinicalSessionInfo { Comments = comments });
                }
                else if (tympanometry != null)
                {
                    session.Add(new TympanometrySessionInfo());
                    session.Add(new AudiometrySessionInfo());
                    session.Add(new GeneralSessionInfo());
                    session.Add(new ClinicalSessionInfo { Comments = comments });
                }
                
                ThresholdConverter.Convert(session, true);
                ReflexDecayConverter.Convert(session, true);

                if (useUnLock)
                {
                    session.Lock();
                }
                session.ResetIsChanged();
            }
        }

        /// <summary>
        /// Upgrades the old version of the ixtador files to 1.4
        /// </summary>
        private class Version12ToVersion14 : DeserializerValueChooser<SuiteSession>
        {
            public const string OldVersionValue = "1.2";
            private const string OldCommentsPropertyName = "Comments";
            private const string SessionInfosElementName = "SessionInfos";
            // Test types were not verified at this point.
            // So it's possible to have several instances of tym sessions.

            public Version12ToVersion14(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Session.GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(SuiteSession session)
            {
                string comments;

                objectSource.Choose(OldCommentsPropertyName, out comments);

                var collection = default(ObservableCollection<SessionInfo>);

                objectSource.ChooseCollection(SessionInfosElementName, out collection);
                // This means that the session is empty, nothing was done under it.
                if (collection == null || collection.Count == 0)
                {
                    return;
                }

                // Version 1.1 had two session infos with two fields of rtf comments for both x.
                // Probably shouldn't be this way. Let's merge these two infos into one clinical info, and assign
                // that information to the appropriate test type session.

                var audioSessionInfo = collection.FirstOrDefault(x => x.GetType() == typeof(AudiometrySessionInfo));
                string audioSessionComments = String.Empty;

                if (audioSessionInfo != null)
                {
                    audioSessionComments = audioSessionInfo.Comments;
                    audioSessionInfo.Comments = String.Empty;
                }

                var tympSessionInfo = collection.FirstOrDefault(x => x.GetType() == typeof(TympanometrySessionInfo));
                string tympSessionComments = String.Empty;

                if (tympSessionInfo != null)
                {
                    tympSessionComments = tympSessionInfo.Comments;
                    tympSessionInfo.Comments = String.Empty;
                }

                if (audioSessionComments != null && tympSessionComments != null)
                {
                    comments = RtfUtil.MergeRtfStrings(audioSessionComments, tympSessionComments);
                }
                else if (audioSessionComments != null)
                {
                    comments = audioSessionComments;
                }
                else if (tympSessionComments != null)
                {
                    comments = tympSessionComments;
                }

                bool useUnLock = session.IsLocked;

                if (useUnLock)
                {
                    session.Unlock();
                }

                var audiometry = session.FindTest<Audiometry>();
                var tympanometry = session.FindTest<Tympanometry>();

                if (audiometry != null)
                {
                    session.Add(new AudiometrySessionInfo());
                    session.Add(new TympanometrySessionInfo());
                    session.Add(new GeneralSessionInfo());
                    session.Add(new ClinicalSessionInfo { Comments = comments });
                }
                else if (tympanometry != null)
                {
                    session.Add(new TympanometrySessionInfo());
                    session.Add(new AudiometrySessionInfo());
                    session.Add(new GeneralSessionInfo());
                    session.Add(new ClinicalSessionInfo { Comments = comments });
                }

                ThresholdConverter.Convert(session, true);
                ReflexDecayConverter.Convert(session, true);

                if (useUnLock)
                {
                    session.Lock();
                }
                session.ResetIsChanged();
            }
        }

        /// <summary>
        /// Upgrades the old version of the ixtador files to 1.4
        /// </summary>
        private class Version13ToVersion14 : DeserializerValueChooser<SuiteSession>
        {
            public const string OldVersionValue = "1.3";

            public Version13ToVersion14(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Session.GenericDescriptionPhrase);
                }
            }

            public override void OnCompletion(SuiteSession session)
            {
                bool useUnLock = session.IsLocked;

                if (useUnLock)
                {
                    session.Unlock();
                }

                // 1.3 files only need the threshold conversion, run with the flag false. Older
                // versions pass true and also run the reflex decay conversion.
                ThresholdConverter.Convert(session, isVersion12OrEarlier: false);

                if (useUnLock)
                {
                    session.Lock();
                }

                session.ResetIsChanged();
            }
        }

        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            // The name is set after the base has written its data, so the saved element is always
            // named by Moniker.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue, Moniker);
        }

        public void SerializeForOtoAccess(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.SerializeForOtoAccess(serializer);

            // Unlike Serialize, this writes the version but does not set the serializer name.
            SerializableUtil.WriteVersion(serializer, VersionValue, Moniker);
        }

        public XElement GetSerializedValue()
        {
            var serializer = new XmlSerializer(Moniker);
            ((Entity) this).Serialize(serializer);

            return serializer.XElement;
        }
    }
}
