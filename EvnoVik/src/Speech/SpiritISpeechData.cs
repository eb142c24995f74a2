/*
 * Holds the settings and results of one speech test and writes them into an XML tree. Callers fill
 * the properties and Curve, then call SaveData with a parent element. SaveData appends one
 * "Speech" child holding a fixed sequence of named value elements, then hands that child to each
 * curve point. Enum values are written by their names and numeric values through XmlConvert, so
 * the output does not depend on the current culture.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EvnoVik.Utilities;

namespace EvnoVik.Speech
{
    public class SpiritISpeechData
    {
        public EarSide EarSide { get; set; }
        public SpiritI_EarSide Ch1EarSide { get; set; } = SpiritI_EarSide.Undefined;
        public ThCondition ThCondition { get; set; } = ThCondition.Undefined;
        public ConductionTypes Conduction { get; set; } = ConductionTypes.None;
        public IXTADORSpeechMeasurementTypes MeasurementType { get; set; } = IXTADORSpeechMeasurementTypes.Undefined;
        public SubMeasurementTypes SubMeasurementType { get; set; } = SubMeasurementTypes.Undefined;
        public InputTypes SignalType { get; set; } = InputTypes.Undefined;
        public InputTypes SignalTypeMasking { get; set; } = InputTypes.Undefined;
        public string TransducerType { get; set; } = string.Empty;
        public SpiritI_WaveSpeechSyllabicTypes SyllabicTypes { get; set; } = SpiritI_WaveSpeechSyllabicTypes.Undefined;
        public SpiritI_WaveSpeechSyllabicTypes SyllabicTypesTrue { get; set; } = SpiritI_WaveSpeechSyllabicTypes.Undefined;
        public SpiritI_WaveSpeechType SpeechType { get; set; } = SpiritI_WaveSpeechType.Undefined;
        public string WrxComment { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to double.MinValue when never assigned, which SaveData writes as
        /// "-1.7976931348623157E+308".
        /// </summary>
        public double Pta { get; set; } = double.MinValue;
        public int PbMax { get; set; }
        public int PbMin { get; set; }
        public int RollOveIndex { get; set; }
        public Guid TestGuid { get; set; }

        /// <summary>
        /// Must be set before SaveData runs, because locking on a null reference throws
        /// ArgumentNullException.
        /// </summary>
        public IEnumerable<SpiritISpeechPoint> Curve { get; set; }

        public XmlElement SaveData(XmlElement parent)
        {
            // Holds the Curve object's monitor for the whole write, so other code that also locks
            // this object waits until the XML is complete.
            lock (Curve)
            {
                // XmlHelper creates every element with an empty prefix in XmlHelper.XmlNamespace,
                // so all children share that namespace.
                var speechElement = XmlHelper.AddElement(parent, "Speech");

                XmlHelper.AddElement(speechElement, "Earside", EarSide.ToString());
                XmlHelper.AddElement(speechElement, "EarSideCH1", Ch1EarSide.ToString());
                XmlHelper.AddElement(speechElement, "THCondidtion", ThCondition.ToString());
                XmlHelper.AddElement(speechElement, "ConductionTypes", Conduction.ToString());
                XmlHelper.AddElement(speechElement, "MeasurementType", MeasurementType.ToString());
                XmlHelper.AddElement(speechElement, "MeasurementSubtype", SubMeasurementType.ToString());
                XmlHelper.AddElement(speechElement, "SignalType", SignalType.ToString());
                XmlHelper.AddElement(speechElement, "SignalTypeMasking", SignalTypeMasking.ToString());
                XmlHelper.AddElement(speechElement, "TransducerType", TransducerType);
                // SpeechType and SyllabicTypes are stored under the names MaterialType1 and
                // MaterialType2.
                XmlHelper.AddElement(speechElement, "MaterialType1", SpeechType.ToString());
                XmlHelper.AddElement(speechElement, "MaterialType2", SyllabicTypes.ToString());
                XmlHelper.AddElement(speechElement, "WrxComment", WrxComment);
                XmlHelper.AddElement(speechElement, "PTA", XmlConvert.ToString(Pta));
                XmlHelper.AddElement(speechElement, "PbMax", XmlConvert.ToString(PbMax));
                XmlHelper.AddElement(speechElement, "PbMin", XmlConvert.ToString(PbMin));
                XmlHelper.AddElement(speechElement, "RollOverIndex", XmlConvert.ToString(RollOveIndex));
                var lc = XmlHelper.AddElement(speechElement, "LabelCoordinates");
                // Both coordinates are always written as double.MinValue, whatever this object's
                // state.
                XmlHelper.AddElement(lc, "X", XmlConvert.ToString(double.MinValue));
                XmlHelper.AddElement(lc, "Y", XmlConvert.ToString(double.MinValue));


                // Each point is given the Speech element to write into, in the order Curve
                // enumerates, once all scalar fields are already in place.
                foreach (var point in Curve)
                {
                    point.SaveToXml(speechElement);
                }
            }
            // Returns the parent that was passed in, not the new Speech element.
            return parent;
        }
    }
}
