// AudData 2.0 XML class, written from AudData2Converter's use of it (the schema is not in the tree).
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class MeasuredDataTypeSpeech
	{
		/// <remarks/>
		public EarSide Earside { get; set; }

		/// <remarks/>
		public ConductionType ConductionTypes { get; set; }

		/// <remarks/>
		public THCondidtionType THCondidtion { get; set; }

		/// <remarks/>
		public SpeechMeasurementType MeasurementType { get; set; }

		/// <remarks/>
		public SubMeasurementType MeasurementSubtype { get; set; }

		/// <remarks/>
		public InputType SignalType { get; set; }

		/// <remarks/>
		public InputType SignalTypeMasking { get; set; }

		/// <remarks/>
		public string TransducerType { get; set; }

		/// <remarks/>
		public SpeechMaterialType MaterialType1 { get; set; }

		/// <remarks/>
		public SyllabicType MaterialType2 { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SpeechPoint")]
		public SpeechPointType[] SpeechPoint { get; set; }
	}
}
