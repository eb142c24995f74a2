using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    /// <summary>
    /// Static entry points for converting between suite test sessions and the metadata standard
    /// object, and between that object and XML.
    /// </summary>
    public class AudiogramMetadataConverter
    {
        /// <summary>
        /// Converts a Ixtador Classification Session (a.k.a. ISession&lt;IxtadorTest&gt; ) to an HIMSAAudiogramMetadataStandard object that can then be serialized to XML.
        /// </summary>
        /// <param name="suiteSession">The ISession&lt;IxtadorTest&gt; to be converted.</param>
        /// <returns>A converted session which can be serialized.</returns>
        public static HIMSAAudiogramMetadataStandard ConvertToHimsaAudiogramMetadataStandard(ISession<Test> suiteSession)
        {
            // Both flags are set so the serializer writes AutomatedMeasurement; without the
            // Specified flag the value would be omitted.
            return new HIMSAAudiogramMetadataStandard()
                       {
                           AutomatedMeasurement = true,
                           AutomatedMeasurementSpecified = true,
                           PredictedAccuracies = SuiteToNoahPredictedAccuraciesConverter.Convert(suiteSession).ToArray(),
                           AudiogramClassifications = SuiteToNoahAudiogramClassificationsConverter.Convert(suiteSession).ToArray(),
                       };
        }

        /// <summary>
        /// Converts an HIMSAAudiogramMetadataStandard object to a List of IxtadorTests
        /// </summary>
        /// <param name="publicSession">The HIMSAAudiogramMetadataStandard to be deserialized.</param>
        /// <param name="testCreatedDate">Date set for test creation</param>
        public static List<Test> ConvertToIxtadorTests(HIMSAAudiogramMetadataStandard publicSession,
                                                                                 System.DateTime testCreatedDate)
        {
            var tests = new List<Test>();

            // The classification converter always yields exactly one test, so the returned list
            // always has one entry.
            tests.AddRange(NoahToSuiteAudiometryClassificationConverter.Convert(publicSession, testCreatedDate));

            return tests;
        }

        /// <summary>
        /// Serializes a XML Document from a public audiogram metadata session
        /// </summary>
        public static XmlDocument Serialize(HIMSAAudiogramMetadataStandard session)
        {
            var doc = new XmlDocument();

            // The writer must be disposed before the document is returned, or the serialized
            // content may not be fully appended.
            using (var writer = doc.CreateNavigator().AppendChild())
            {
                var serializer = new XmlSerializer(typeof (HIMSAAudiogramMetadataStandard));
                serializer.Serialize(writer, session);
            }

            return doc;
        }

        /// <summary>
        /// Expects the whole XML document as bytes; malformed XML or an unexpected root makes
        /// Deserialize throw.
        /// </summary>
        public static HIMSAAudiogramMetadataStandard Deserialize(byte[] data)
        {
            using (Stream memoryStream = new MemoryStream(data))
            using (var xmlReader = XmlReader.Create(memoryStream))
            {
                var serializer = new XmlSerializer(typeof (HIMSAAudiogramMetadataStandard));
                return (HIMSAAudiogramMetadataStandard) serializer.Deserialize(xmlReader);
            }
        }

        public static byte[] GetBlob(HIMSAAudiogramMetadataStandard session)
        {
            // Encodes with the machine's default ANSI code page rather than UTF-8, so Deserialize
            // on another machine may read non-ASCII characters differently.
            return Encoding.Default.GetBytes(Serialize(session).OuterXml);
        }
    }
}
