using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// Instrument files written by the tests, read in as the suite reads them.
    /// </summary>
    internal static class InstrumentFiles
    {
        private static readonly XNamespace Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        /// <summary>
        /// A tone of one ear heard at 1 kHz, masked (its MT values) when a masking level is given.
        /// </summary>
        public static XElement Tone(string ear, string conduction, string level, string masking = null) =>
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
        /// An AudioStar Pro file of the patient (first name Ann, the last name if given) with the tones
        /// given, in the folder given.
        /// </summary>
        public static string InstrumentFile(string folder, string patientId, string lastName, params XElement[] tones)
        {
            var file = Path.Combine(folder, patientId + ".xml");
            new XElement(Ns + "Client",
                new XElement(Ns + "Id", patientId),
                new XElement(Ns + "FirstName", "Ann"),
                lastName == null ? null : new XElement(Ns + "LastName", lastName),
                new XElement(Ns + "Session",
                    new XElement(Ns + "Module", new XAttribute("ModuleName", "AudioStar Pro"), new XAttribute("ModuleVersion", "2.1.0")),
                    new XElement(Ns + "DeviceInfo", new XElement(Ns + "Serial", "AS1234")),
                    new XElement(Ns + "PureTone", new XElement(Ns + "Data", new XElement(Ns + "RecordedData", tones.Select(tone => new XElement(Ns + "Measured", tone))))))).Save(file);
            return file;
        }

        /// <summary>
        /// The suite's file import (the main screen's private instrument file processor) into the office.
        /// </summary>
        public static void ProcessInstrumentFile(MainOffice office, string file)
        {
            var processorType = typeof(PrimaryViewModel).GetNestedType("InstrumentFileProcessor", BindingFlags.NonPublic);
            var processor = Activator.CreateInstance(processorType, office);
            processorType.GetMethod("ProcessInstrumentFile", new[] { typeof(string) }).Invoke(processor, new object[] { file });
        }
    }
}
