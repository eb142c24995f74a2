// AudData 2.0 XML class, written from AudData2Converter's use of it (the schema is not in the tree).
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class SpeechPointType
	{
		/// <remarks/>
		public double Intensity1 { get; set; }

		/// <remarks/>
		public double Intensity1Masked { get; set; }

		/// <remarks/>
		public ThresholdStatusType Status1 { get; set; }

		/// <remarks/>
		public int Score { get; set; }

		/// <remarks/>
		public int WordsRepeatedCorrect { get; set; }

		/// <remarks/>
		public string ISF440ListName { get; set; }

		/// <remarks/>
		public string Comment { get; set; }
	}
}
