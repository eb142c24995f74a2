/*
 * Exercises the main screen's view models over the shared MainOffice singleton. For each test the
 * singleton is pointed at a patient repository in a fresh temporary folder. The constructor swaps
 * in that repository and opens an empty patient. Dispose closes the patient, restores the earlier
 * repository, disposes NoInstruments and deletes the folder, so every test leaves the singleton as
 * it found it. The view models are given no office, yet they show what the test does to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
using ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Xunit;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// The main screen over the office as the program opens it: a new patient in the information
    /// panel, and an instrument file's session on the audiometry tab.
    /// </summary>
    public class AudiometryTabTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, so tests never share a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SuiteTests" + Guid.NewGuid().ToString("N"));
        private readonly NoInstruments noInstruments = new NoInstruments();
        private readonly MainOffice office = MainOffice.Instance;
        /// <summary>
        /// The repository the singleton held before, put back in Dispose.
        /// </summary>
        private readonly IPatientRepository<Patient> repository;

        public AudiometryTabTests()
        {
            Directory.CreateDirectory(folder);
            repository = office.Repository;
            // Patients are stored under a Patients subfolder, so deleting the test folder removes
            // them all.
            office.Repository = new FileSystemPatientRepository(Path.Combine(folder, "Patients"), new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);
            // The office as the program starts it: an empty patient, nothing to save.
            office.SetPatientAndSessionAndTest(ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(null), Guid.Empty, askIfUnsavedWork: false);
        }

        public void Dispose()
        {
            // The reverse of the constructor: the patient is closed before the earlier repository
            // returns, and the folder is deleted only after everything using it is released.
            office.SetPatientAndSessionAndTest(null, Guid.Empty, askIfUnsavedWork: false);
            office.Repository = repository;
            noInstruments.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ANewPatientIsGivenItsIdentifierInThePanelAndSaved()
        {
            var panel = new PatientInformationViewModel();
            var raised = new List<string>();
            panel.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            office.CreateNewPatient();
            // A new patient is editable until it is saved; after saving it is not.
            Assert.True(panel.IsEditable);
            panel.Identifier = "N1";
            Assert.True(office.SavePatient());
            Assert.False(panel.IsEditable);

            office.CreateNewPatient();
            // Reopening the stored patient through the repository shows that a saved patient stays
            // locked, not just the one in hand after saving.
            office.SetPatient(office.Repository.Find("N1"));
            Assert.False(panel.IsEditable);
            // The panel must announce the change, so bound views update.
            Assert.Contains(nameof(panel.IsEditable), raised);
        }

        [Fact]
        public void AnInstrumentSessionOpensOnTheAudiogramWithItsMaskingValues()
        {
            office.CreateNewPatient(new PatientDemographics { Identifier = ShortText.CreateShortText("A1"), FirstName = ShortText.CreateShortText("Ann") });
            // The right bone conduction tone carries a fourth value, 45, which the test expects
            // back as the masking level at 1000 Hz.
            InstrumentFiles.ProcessInstrumentFile(office, InstrumentFiles.InstrumentFile(folder, "A1", null,
                InstrumentFiles.Tone("Right", "AC", "30"),
                InstrumentFiles.Tone("Left", "AC", "20"),
                InstrumentFiles.Tone("Right", "BC", "25", "45")));

            var tab = new AudiometryViewModel(Configuration.Instance);

            var right = tab.AudiometryToneViewModel.AudiogramViewModel.CombinedViewModel.MaskingGridViewModel;
            // Single also fails the test if the grid holds no 1000 Hz column or more than one.
            var column = right.MaskingValues.Single(v => v.LogicalFrequency == 1000);
            Assert.Equal(45, column.BcMaskingLevel);
        }

        [Fact]
        public void ThePatientListShowsTheStoredPatientsInNameOrder()
        {
            // Smith is stored before Adams, so the expected order, P2 first, can only come from
            // sorting by last name.
            foreach (var (id, last) in new[] { ("P1", "Smith"), ("P2", "Adams") })
            {
                office.Repository.Save(ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics
                    { Identifier = ShortText.CreateShortText(id), FirstName = ShortText.CreateShortText("Ann"), LastName = ShortText.CreateShortText(last) }));
            }

            var list = new PatientListSelectorViewModel();

            Assert.Equal(new[] { "P2", "P1" }, list.Patients.Select(p => (string)p.PatientDemographics.Identifier));
        }
    }
}
