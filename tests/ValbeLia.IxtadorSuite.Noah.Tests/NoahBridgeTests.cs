/*
 * Tests a bridge between the host module API and the suite's patient model. A host patient with
 * sessions and actions is built in memory, and the bridge is activated. Its CurrentPatient text is
 * then deserialized into a suite patient, and a new suite session goes back through
 * UpdateCurrentPatient to be saved as host actions. AudiogramAction builds each audiogram action
 * with the same AudiometryDataConverter that the assertions use to read them back. The tests also
 * check that actions are split into visits by ActionGroup, and that the module's entry point
 * registers and unregisters itself.
 */
using System;
using System.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Noah.Audiometric;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Xunit;
using Host = Himsa.Noah.Modules;

namespace ValbeLia.IxtadorSuite.Noah.Tests
{
    /// <summary>
    /// The bridge over the Noah host stand-in, driven the way the suite drives it over remoting:
    /// the patient goes out as text, and a session comes back as text to be saved.
    /// </summary>
    public class NoahBridgeTests
    {
        /// <summary>
        /// Runs once before any test of the class, so MonoWpfTypes.Register has been called before
        /// the first bridge or converter call.
        /// </summary>
        static NoahBridgeTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Used both as ActionGroup and CreateDate of the first audiogram, so later tests can add
        /// actions to the same visit or, by offsetting it, to another one.
        /// </summary>
        private static readonly DateTime Earlier = new DateTime(2023, 11, 20, 9, 15, 0);

        private static Host.Patient NoahPatient()
        {
            // The first test expects Gender 2 to read back as Gender.Female and Number to come
            // back as the patient's Identifier.
            var patient = new Host.Patient { Id = 7, FirstName = "Ada", LastName = "Byron", Number = "P-7", BirthDate = new DateTime(1970, 5, 1), Gender = 2, City = "Leeds" };
            var earlierSession = new Host.Session();
            patient.Sessions.Add(earlierSession);

            // An audiogram another module saved at an earlier visit.
            earlierSession.Actions.Add(AudiogramAction(Earlier, Earlier, 35));
            return patient;
        }

        /// <summary>
        /// Builds one left-ear air-conduction audiogram with a single point at FrequencyUtil.F1000.
        /// actionGroup decides which visit the action belongs to, and created orders repeated saves
        /// within that visit.
        /// </summary>
        private static Host.Action AudiogramAction(DateTime actionGroup, DateTime created, double level)
        {
            var suiteSession = new Session();
            suiteSession.Add(AudiometryConversionTests.Audiogram(Ear.Left, ConductionType.Air,
                AudiometryConversionTests.Point(Ear.Left, ConductionType.Air, FrequencyUtil.F1000, level)));
            var audiogram = new Host.Action
            {
                ActionGroup = actionGroup, CreateDate = created, Description = "Audiogram", ModuleId = 1,
                DataType = new Host.DataType { Code = 1, Format = 502, FormatExt = 4 }
            };
            // The public data is the blob the converter makes from a suite session, so reading it
            // back tests the conversion both ways.
            audiogram.SetPublicData(AudiometryDataConverter.GetBlob(AudiometryDataConverter.CreateHimsaAudiometricStandard(suiteSession)));
            return audiogram;
        }

        [Fact]
        public void BridgeReadsTheNoahPatientAndSavesANewSessionsAudiogramAsAnAction()
        {
            var noahPatient = NoahPatient();
            var bridge = new NoahBridge(new Host.ModuleAPI { CurrentPatient = noahPatient });

            // Activate must return true before CurrentPatient is read.
            Assert.True(bridge.Activate());
            var patient = PatientUtil.Deserialize(bridge.CurrentPatient);

            Assert.Equal(new object[] { "Ada", "Byron", "P-7", Gender.Female, new DateTime(1970, 5, 1), "Leeds" },
                new object[] { (string)patient.FirstName, (string)patient.LastName, (string)patient.Identifier, patient.Gender, patient.Birthdate, patient.City });
            var earlier = patient.Sessions.Single();
            // The earlier session comes from another module's public data, and the test expects it
            // to be read as locked with its 35 dB threshold.
            Assert.True(earlier.IsLocked);
            Assert.Equal(new Decibel(35), earlier.FindTests<SoundAudiometry>().Single().TestDetails.Single().TestEarThreshold);

            // The suite records a new session and hands the patient back to be saved.
            var today = new Session { CreationDate = DateTime.Now };
            today.Add(AudiometryConversionTests.Audiogram(Ear.Right, ConductionType.Air,
                AudiometryConversionTests.Point(Ear.Right, ConductionType.Air, FrequencyUtil.F2000, 50)));
            patient.Add(today);
            // The whole patient goes back as text, together with the id of the session that is to
            // be saved.
            bridge.UpdateCurrentPatient(SerializableUtil.Serialize(patient), today.EntityId);

            // The module writes more than one action into the host's CurrentSession, so the
            // audiogram is picked by DataType.Code 1; the third test relies on the other action.
            var action = noahPatient.CurrentSession.Actions.Single(a => a.DataType.Code == 1);
            // The saved action carries the suite's module id and the description "Audiometry",
            // unlike the "Audiogram" actions built by this class.
            Assert.Equal(new object[] { NoahBridge.GetSuiteNoahModuleId(), (short)1, (short)502, "Audiometry" },
                new object[] { action.ModuleId, action.DataType.Code, action.DataType.Format, action.Description });
            // Decodes the published data back into tests to show that the right-ear 50 dB point
            // reached the public data.
            var published = AudiometryDataConverter.GetTests(AudiometryDataConverter.Deserialize(action.GetPublicData()), DateTime.Now);
            Assert.Equal(new Decibel(50), published.OfType<SoundAudiometry>().Single().TestDetails.Single().TestEarThreshold);

            // Read again, the new session comes from the module's own private data, open to recording.
            var reread = bridge.GetCurrentPatient().Sessions.Single(s => s.FindTests<SoundAudiometry>().Any(t => Equals(t.Ear, Ear.Right)));
            Assert.False(reread.IsLocked);
            Assert.Equal(new Decibel(50), reread.FindTests<SoundAudiometry>().Single().TestDetails.Single().TestEarThreshold);
        }

        [Fact]
        public void BridgeReadsTheLatestAudiogramOfEachVisit()
        {
            var noahPatient = NoahPatient();
            // The earlier visit's audiogram saved again a little later, and a later visit's audiogram.
            var later = Earlier.AddDays(30);
            // Same ActionGroup as the first audiogram but created five minutes later, so this 40
            // dB value is expected to replace the 35 dB one.
            noahPatient.Sessions.Single().Actions.Add(AudiogramAction(Earlier, Earlier.AddMinutes(5), 40));
            // A group thirty days later forms a second visit.
            noahPatient.Sessions.Single().Actions.Add(AudiogramAction(later, later, 45));
            var bridge = new NoahBridge(new Host.ModuleAPI { CurrentPatient = noahPatient });

            Assert.True(bridge.Activate());

            var sessions = PatientUtil.Deserialize(bridge.CurrentPatient).Sessions.OrderBy(s => s.CreationDate);
            // Ordered by CreationDate, the expected thresholds are 40 then 45, and the first 35 dB
            // save is not read at all.
            Assert.Equal(new[] { new Decibel(40), new Decibel(45) }, sessions.Select(s => s.FindTests<SoundAudiometry>().Single().TestDetails.Single().TestEarThreshold));
        }

        [Fact]
        public void AVisitWithOnlyTheModulesDeviceDataTakesNoTestsOfAnotherVisit()
        {
            var noahPatient = NoahPatient();
            var bridge = new NoahBridge(new Host.ModuleAPI { CurrentPatient = noahPatient });
            Assert.True(bridge.Activate());
            var patient = PatientUtil.Deserialize(bridge.CurrentPatient);
            var today = new Session { CreationDate = DateTime.Now };
            today.Add(AudiometryConversionTests.Audiogram(Ear.Right, ConductionType.Air,
                AudiometryConversionTests.Point(Ear.Right, ConductionType.Air, FrequencyUtil.F2000, 50)));
            patient.Add(today);
            bridge.UpdateCurrentPatient(SerializableUtil.Serialize(patient), today.EntityId);
            // The module's device-data action stands in a visit of its own, after the audiogram's.
            noahPatient.CurrentSession.Actions.Single(a => a.DataType.Code != 1).ActionGroup = DateTime.Now.AddDays(1);

            // Exactly one session may hold the right-ear test. If the device-data visit also took
            // the audiogram visit's tests, two sessions would match.
            Assert.Single(bridge.GetCurrentPatient().Sessions.Where(s => s.FindTests<SoundAudiometry>().Any(t => Equals(t.Ear, Ear.Right))));
        }

        [Fact]
        public void ModuleStartRegistersTheModuleWithNoahAndUnregistersIt()
        {
            const int manufacturerId = 32, moduleId = 2;

            // The Registration is disposed at the end of the test.
            using (var registration = new Host.Registration())
            {
                Assert.Equal(0, NoahModuleApp.Main(new[] { "-register" }));
                // Returns true only if the "-register" run left an entry for these ids, and it
                // also removes that entry again.
                Assert.True(registration.UnRegisterModule(manufacturerId, moduleId));

                NoahModuleApp.Main(new[] { "-register" });
                Assert.Equal(0, NoahModuleApp.Main(new[] { "-unregister" }));
                // After "-unregister", nothing is left to remove, so the call returns false.
                Assert.False(registration.UnRegisterModule(manufacturerId, moduleId));
            }
        }
    }
}
