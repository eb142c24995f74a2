using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen;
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
        private static readonly XNamespace Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SuiteTests" + Guid.NewGuid().ToString("N"));
        private readonly NoInstruments noInstruments = new NoInstruments();
        private readonly MainOffice office = MainOffice.Instance;
        private readonly IPatientRepository<Patient> repository;

        static AudiometryTabTests()
        {
            // The audiogram's overlay pictures are named by pack URIs, a scheme WPF registers as it
            // loads: here the scheme is registered as WPF registers it.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        public AudiometryTabTests()
        {
            Directory.CreateDirectory(folder);
            repository = office.Repository;
            office.Repository = new FileSystemPatientRepository(Path.Combine(folder, "Patients"), new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);
            // The office as the program starts it: an empty patient, nothing to save.
            office.SetPatientAndSessionAndTest(ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(null), Guid.Empty, askIfUnsavedWork: false);
        }

        public void Dispose()
        {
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
            Assert.True(panel.IsEditable);
            panel.Identifier = "N1";
            Assert.True(office.SavePatient());
            Assert.False(panel.IsEditable);

            office.CreateNewPatient();
            office.SetPatient(office.Repository.Find("N1"));
            Assert.False(panel.IsEditable);
            Assert.Contains(nameof(panel.IsEditable), raised);
        }

        [Fact]
        public void AnInstrumentSessionOpensOnTheAudiogramWithItsMaskingValues()
        {
            office.CreateNewPatient(new PatientDemographics { Identifier = ShortText.CreateShortText("A1"), FirstName = ShortText.CreateShortText("Ann") });
            ProcessInstrumentFile(InstrumentFile("A1",
                Tone("Right", "AC", "30"),
                Tone("Left", "AC", "20"),
                Tone("Right", "BC", "25", "45")));

            var tab = new AudiometryViewModel(Configuration.Instance);

            var right = tab.AudiometryToneViewModel.AudiogramViewModel.CombinedViewModel.MaskingGridViewModel;
            var column = right.MaskingValues.Single(v => v.LogicalFrequency == 1000);
            Assert.Equal(45, column.BcMaskingLevel);
        }

        /// <summary>
        /// A tone of one ear heard at 1 kHz, masked (its MT values) when a masking level is given.
        /// </summary>
        private static XElement Tone(string ear, string conduction, string level, string masking = null) =>
            new XElement(Ns + "Tone",
                new XElement(Ns + "Earside", ear),
                new XElement(Ns + "ConductionTypes", conduction),
                new XElement(Ns + "MeasurementType", "HL"),
                new XElement(Ns + "THCondidtion", "Unaided"),
                new XElement(Ns + "TonePoint",
                    new XElement(Ns + "Frequency", "1000"),
                    new XElement(Ns + (masking == null ? "StatusUT" : "StatusMT"), "Heard"),
                    new XElement(Ns + (masking == null ? "IntensityUT" : "IntensityMT"), level),
                    masking == null ? null : new XElement(Ns + "IntensityMTMasked", masking),
                    new XElement(Ns + "Transducer", conduction == "AC" ? "Headphones" : "Bone")));

        /// <summary>
        /// An AudioStar Pro file of the patient with the tones given.
        /// </summary>
        private string InstrumentFile(string patientId, params XElement[] tones)
        {
            var file = Path.Combine(folder, patientId + ".xml");
            new XElement(Ns + "Client",
                new XElement(Ns + "Id", patientId),
                new XElement(Ns + "FirstName", "Ann"),
                new XElement(Ns + "Session",
                    new XElement(Ns + "Module", new XAttribute("ModuleName", "AudioStar Pro"), new XAttribute("ModuleVersion", "2.1.0")),
                    new XElement(Ns + "DeviceInfo", new XElement(Ns + "Serial", "AS1234")),
                    new XElement(Ns + "PureTone", new XElement(Ns + "Data", new XElement(Ns + "RecordedData", tones.Select(tone => new XElement(Ns + "Measured", tone))))))).Save(file);
            return file;
        }

        /// <summary>
        /// The suite's file import (the main screen's private instrument file processor).
        /// </summary>
        private void ProcessInstrumentFile(string file)
        {
            var processorType = typeof(PrimaryViewModel).GetNestedType("InstrumentFileProcessor", BindingFlags.NonPublic);
            var processor = Activator.CreateInstance(processorType, office);
            processorType.GetMethod("ProcessInstrumentFile", new[] { typeof(string) }).Invoke(processor, new object[] { file });
        }

        [Fact]
        public void ThePatientListShowsTheStoredPatientsInNameOrder()
        {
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
