/*
 * Writes patients, sessions and tests to XML and reads them back through an ObjectFactory that
 * knows NoteTest and links to the core factory. Reading starts a Patient or Session from an
 * ObjectSource that wraps an XmlDeserializer. It also checks upgrading of data that has no
 * version, refusal of a newer version, copy equality, and the rules Session keeps when tests and
 * infos are added or when it is locked.
 */
using TestSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace IXTADORCore.Tests
{
    public class PatientRoundTripTests
    {
        static PatientRoundTripTests() => MonoWpfTypes.Register();

        /// <summary>
        /// The smallest concrete test: Test is abstract and each module brings its own.
        /// </summary>
        private class NoteTest : Test
        {
            /// <summary>
            /// The same string names the serialized element and the factory key, so the two must
            /// match for a NoteTest to be read back.
            /// </summary>
            public const string Moniker = "NoteTest";

            public NoteTest() { }

            /// <summary>
            /// The factory calls this constructor while reading, passing the source of the element.
            /// </summary>
            public NoteTest(IObjectSource objectSource) : base(objectSource) { }

            /// <summary>
            /// The copy constructor hands the whole original to the base class.
            /// </summary>
            public NoteTest(NoteTest other) : base(other) { }

            public override string TestDescription => Moniker;

            public override ITest Clone() => new NoteTest();

            /// <summary>
            /// Any NoteTest counts as the same kind as any other.
            /// </summary>
            public override bool IsSameKind(IKind other) => other is NoteTest;

            public override void Serialize(ISerializer serializer)
            {
                base.Serialize(serializer);
                // The base writes its fields first, then the element is renamed to the moniker the
                // factory looks up.
                serializer.Name = Moniker;
            }
        }

        [Fact]
        public void PatientWrittenByXmlSerializerIsReadBackTheSame()
        {
            var patient = new Patient
            {
                FirstName = new ShortText("Ann"),
                LastName = new ShortText("Smith"),
                Identifier = new ShortText("ID-17"),
                Gender = Gender.Female,
                Birthdate = new DateTime(1970, 5, 17)
            };
            var session = new Session();
            session.Add(new NoteTest { InstrumentSerialNumber = new ShortText("SN-1") });
            session.Add(new ClinicalSessionInfo { Comments = "Wax removed" });
            patient.Add(session);

            // The root element takes Patient.Moniker as its name.
            var serializer = new XmlSerializer(Patient.Moniker);
            patient.Serialize(serializer);
            var factory = new ObjectFactory();
            factory.Add(NoteTest.Moniker, source => new NoteTest(source));
            factory.Add(CoreObjectFactory.Instance);
            // The XML goes through text and is parsed again, so reading works on a separate tree
            // and never on the serializer's own element.
            var read = new Patient(new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), factory));

            // The whole patient must compare equal. The next asserts also check that the nested
            // test and session info kept their own fields.
            Assert.Equal(patient, read);
            var readSession = read.Sessions.Single();
            Assert.Equal("SN-1", readSession.Tests.OfType<NoteTest>().Single().InstrumentSerialNumber.ToString());
            Assert.Equal("Wax removed", readSession.FindSessionInfo<ClinicalSessionInfo>().Comments);
        }

        [Fact]
        public void ACopiedTestIsFoundInAHashSetHoldingItsOriginal()
        {
            var test = new NoteTest { InstrumentSerialNumber = new ShortText("SN-1") };

            // A copy must equal its original and hash the same, or the set would not find it.
            Assert.Contains(new NoteTest(test), new HashSet<NoteTest> { test });
        }

        [Fact]
        public void UserDefinedFieldsOfASessionAreReadBack()
        {
            // The arguments are key, label, value and enabled, in the same order the assert reads
            // them back.
            var session = new Session { UserDefinedFields = new[] { new UserDefinedFieldData("Field1", "Referral", "GP", true) } };
            var serializer = new XmlSerializer(Session.Moniker);
            session.Serialize(serializer);

            var read = new Session(new ObjectSource(new XmlDeserializer(serializer.XElement), CoreObjectFactory.Instance));

            var field = read.UserDefinedFields.Single();
            Assert.Equal(new object[] { "Field1", "Referral", "GP", true }, new object[] { field.FieldKey, field.Label, field.Value, field.IsEnabled });
        }

        [Fact]
        public void PatientAndSessionWithoutVersionAreUpgradedWhileRead()
        {
            // No element carries a version attribute, so both the patient and the session are read
            // as data to be upgraded.
            var old = XElement.Parse(
                $"<Patient EntityId='{Guid.NewGuid()}' FirstName='Ann' LastName='Smith' Id='ID-17'>" +
                $"<Session EntityId='{Guid.NewGuid()}' Date='2001-02-03T04:05:06' Tester='Dr Lee' InstrumentSerialNumber='SN-9'>" +
                $"<NoteTest EntityId='{Guid.NewGuid()}' /></Session></Patient>");
            var factory = new ObjectFactory();
            factory.Add(NoteTest.Moniker, source => new NoteTest(source));
            factory.Add(CoreObjectFactory.Instance);

            var read = new Patient(new ObjectSource(new XmlDeserializer(old), factory));

            Assert.Equal("ID-17", read.Identifier.ToString());
            var session = read.Sessions.Single();
            var test = session.Tests.OfType<NoteTest>().Single();
            // After the upgrade the session is locked. Its date, tester and serial number move
            // into the test, and the test does not count as changed.
            Assert.True(session.IsLocked);
            Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), test.CreationDate);
            Assert.Equal("Dr Lee", test.ExaminerName);
            Assert.Equal("SN-9", test.InstrumentSerialNumber.ToString());
            Assert.False(test.IsChanged());
        }

        [Fact]
        public void SessionKeepsOneTestAndOneInfoOfEachKindAndTakesNoTestWhileLocked()
        {
            var session = new Session();
            var first = new NoteTest();
            var second = new NoteTest();
            session.Add(first);
            Assert.True(session.Add(second));
            // The first Add of second returned true, and adding it again returns false.
            Assert.False(session.Add(second));
            session.Add(new GeneralSessionInfo { Comments = "a" });
            session.Add(new GeneralSessionInfo { Comments = "b" });
            session.Add(new ClinicalSessionInfo { Comments = "c" });

            // Only the later test is left, so adding a second NoteTest put it in place of the
            // first. Of the two general infos, the later "b" is kept beside the clinical "c".
            Assert.Same(second, session.Tests.Single());
            Assert.Equal(new[] { "b", "c" }, session.SessionInfos.Select(info => info.Comments));

            session.Lock();
            // Adding with the second argument true is refused while locked. After Unlock it
            // succeeds, and this time both tests stay.
            Assert.False(session.Add(new NoteTest(), true));
            session.Unlock();
            Assert.True(session.Add(new NoteTest(), true));
            Assert.Equal(2, session.Tests.Count());
        }

        [Fact]
        public void PatientOfANewerVersionIsRefused()
        {
            var serializer = new XmlSerializer(Patient.Moniker);
            new Patient().Serialize(serializer);
            // Setting the version to 99.0 marks the data as newer than the reader can handle, so
            // construction must throw.
            serializer.XElement.SetAttributeValue(SerializableUtil.VersionMoniker, "99.0");

            var exception = Assert.Throws<FrameworkException>(() =>
                new Patient(new ObjectSource(new XmlDeserializer(serializer.XElement), CoreObjectFactory.Instance)));
            Assert.Contains("newer version", exception.Message);
        }
    }
}
