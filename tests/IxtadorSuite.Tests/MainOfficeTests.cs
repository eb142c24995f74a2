/*
 * Runs a MainOffice of its own, not the singleton, over a file repository in a fresh temporary
 * folder. Questions stands in for the message box and NoSelection for the patient picker. Tests
 * open a patient and feed it an instrument file through the shared InstrumentFiles helpers. They
 * then save, read back through a second repository over the same folder, or switch patient.
 * Questions records each message and answers yes or no as the test sets it, so a test can count
 * the office's prompts and decide whether a switch goes ahead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Services;
using Xunit;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// The office over a file repository in a folder made by the test: a patient, a session, the
    /// tests of an instrument file, saving, and switching patient with unsaved work.
    /// </summary>
    public class MainOfficeTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, so tests never share a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SuiteTests" + Guid.NewGuid().ToString("N"));
        private readonly Questions questions = new Questions();
        private readonly MainOffice office;

        private readonly NoInstruments noInstruments = new NoInstruments();

        public MainOfficeTests()
        {
            Directory.CreateDirectory(folder);

            // The stubs go in through the constructor, so the office's prompts and patient
            // selection never open a window.
            office = new MainOffice(questions, Configuration.Instance, new NoSelection()) { Repository = NewRepository() };
        }

        public void Dispose()
        {
            noInstruments.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Each call makes a separate repository over the same folder, so a second one can read
        /// back what the office saved.
        /// </summary>
        private IPatientRepository<Patient> NewRepository() =>
            new FileSystemPatientRepository(Path.Combine(folder, "Patients"), new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);

        /// <summary>
        /// An AudioStar Pro file of the patient Ann Smith: right ear air conduction heard at 30 dB at 1000 Hz.
        /// </summary>
        private string InstrumentFile(string patientId) =>
            InstrumentFiles.InstrumentFile(folder, patientId, "Smith", InstrumentFiles.Tone("Right", "AC", "30"));

        private void ProcessInstrumentFile(string file) => InstrumentFiles.ProcessInstrumentFile(office, file);

        /// <summary>
        /// A new patient without a session: the file's tests get a new session of their own (into a
        /// session already open they would go through the comments' RTF, which needs WPF).
        /// </summary>
        private void NewPatient(string patientId)
        {
            // The id and last name match what InstrumentFile writes, so the file and the open
            // patient agree.
            office.CreateNewPatient(new PatientDemographics
            {
                Identifier = ShortText.CreateShortText(patientId),
                FirstName = ShortText.CreateShortText("Ann"),
                LastName = ShortText.CreateShortText("Smith")
            });
        }

        [Fact]
        public void TheTestsOfAnInstrumentFileAreSavedWithThePatientAndFoundAgain()
        {
            NewPatient("P1");
            ProcessInstrumentFile(InstrumentFile("P1"));

            // Processing leaves exactly one audiometry test, selects it and marks the session
            // changed, so saving has something to write.
            var transferred = office.Session.FindTests<SoundAudiometry>();
            Assert.Single(transferred);
            Assert.Same(transferred[0], office.CurrentSelectedTest);
            Assert.True(office.Session.IsChanged());
            Assert.True(office.SavePatient());

            // A fresh repository reads the saved files rather than the office's own repository
            // instance.
            var found = NewRepository().Find("P1");
            var session = found.Sessions.Single(s => s.EntityId == office.Session.EntityId);
            var audiometry = session.FindTest<SoundAudiometry>();
            Assert.Equal("Ann", (string)found.FirstName);
            // The threshold is compared to one decimal place; 30 is the tone's level in the file.
            Assert.Equal(30, (double)audiometry.TestDetails.Single().TestEarThreshold, 1);
        }

        [Fact]
        public void AnUnsavedDeletionIsReportedBeforeAnotherPatientIsOpened()
        {
            NewPatient("P1");
            ProcessInstrumentFile(InstrumentFile("P1"));
            // Saving first makes the later deletion the only unsaved work.
            Assert.True(office.SavePatient());
            var first = office.Patient;
            var other = PatientWithId("P2");

            // The deletion asks first; a yes lets it go ahead, which is question one.
            questions.Answer = true;
            office.DeleteAudiometryTests(TestType.PureToneLowFrequency);
            Assert.Empty(office.Session.FindTests<SoundAudiometry>());

            // A no to the unsaved-work question on switching keeps the first patient in place,
            // which is question two.
            questions.Answer = false;
            office.SetPatient(other);

            Assert.Equal(2, questions.Asked.Count);
            Assert.Same(first, office.Patient);

            // A yes lets the switch happen, which is question three; the other patient has no
            // session, so none is open.
            questions.Answer = true;
            office.SetPatient(other);

            Assert.Equal(3, questions.Asked.Count);
            Assert.Same(other, office.Patient);
            Assert.Null(office.Session);
        }

        /// <summary>
        /// The audiogram redraws when the session's device data is attached (SessionUpdateComplete):
        /// by then every tone point has its drawing record.
        /// </summary>
        [Fact]
        public void AFiledInstrumentFilesTonePointsAreDrawableWhenItsDeviceDataIsAttached()
        {
            NewPatient("P1");
            var drawable = new List<bool>();
            // Each time a non-null session is set, the handler subscribes to that session's
            // update-complete event, so the check runs after the device data is attached.
            office.PropertyChanged += (sender, e) =>
            {
                var session = office.Session;
                if (e.PropertyName == MainOffice.SessionPropertyName && session != null)
                {
                    // The null-conditional chain yields true when the session has no device data,
                    // so only a tone point without its Wrapper can record false.
                    session.SessionUpdateComplete += () => drawable.Add(session.SpiritIIAudData?.DeviceAudSession?.AudData.PureToneData.PureToneTest
                        .SelectMany(t => t.AudTonePoint).All(p => p.Wrapper != null) ?? true);
                }
            };

            ProcessInstrumentFile(InstrumentFile("P1"));

            // NotEmpty proves the update event fired at least once, so the All check is not met
            // trivially.
            Assert.NotEmpty(drawable);
            Assert.All(drawable, Assert.True);
        }

        private static Patient PatientWithId(string patientId) =>
            ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics { Identifier = ShortText.CreateShortText(patientId) });

        /// <summary>
        /// Answers the office's questions as the test says and keeps what was asked.
        /// </summary>
        private sealed class Questions : IMessageBoxService
        {
            public bool Answer { get; set; }

            public List<string> Asked { get; } = new List<string>();

            /// <summary>
            /// Write-only from outside: the office sets the message and the yes and no actions
            /// before showing, and ShowDialog reads them.
            /// </summary>
            public string Message { private get; set; }

            public Action Yes { private get; set; }

            public Action No { private get; set; }

            public Window Owner { private get; set; }

            public string Title { private get; set; }

            public bool ShowDialog() => ShowDialog(MessageBoxButton.OK);

            /// <summary>
            /// Every button choice is answered the same way: the message is recorded, then the
            /// matching action runs and the answer is returned.
            /// </summary>
            public bool ShowDialog(MessageBoxButton buttonOption)
            {
                Asked.Add(Message);
                if (Answer)
                {
                    Yes?.Invoke();
                }
                else
                {
                    No?.Invoke();
                }

                return Answer;
            }

            /// <summary>
            /// A yes maps to Yes or OK; a no maps to Cancel in both variants.
            /// </summary>
            public MessageBoxResult ShowDialogWithCancel() => ShowDialog() ? MessageBoxResult.Yes : MessageBoxResult.Cancel;

            public MessageBoxResult ShowDialogWithOkOnly() => ShowDialog() ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        private sealed class NoSelection : IPatientSelectionService
        {
            public bool ForceSelectMode { get; set; }

            /// <summary>
            /// The picker never confirms a choice.
            /// </summary>
            public bool ShowDialog() => false;
        }
    }
}
