// AudData 2.0 XML class, written from AudData2Converter's use of it (the schema is not in the tree).
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
	public partial class DataType
	{
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Version { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Session")]
		public DataTypeSession[] Session { get; set; }
	}
}
