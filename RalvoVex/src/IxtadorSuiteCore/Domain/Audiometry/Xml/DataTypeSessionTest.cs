// AudData 2.0 XML class, written from AudData2Converter's use of it (the schema is not in the tree).
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class DataTypeSessionTest
	{
		/// <remarks/>
		public string TestName { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("RecordedData", IsNullable = false)]
		public TestDataTypeRecordedData[] Data { get; set; }
	}
}
