namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One
{
	using System.Xml.Serialization;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
	public partial class Client
	{
		
		private string guidField;
		
		private string firstNameField;
		
		private string lastNameField;
		
		private string idField;
		
		private Gender genderField;
		
		private System.DateTime dateOfBirthField;
		
		private Session sessionField;

		public string Guid
		{
			get
			{
				return this.guidField;
			}
			set
			{
				this.guidField = value;
			}
		}
		
		public string FirstName
		{
			get
			{
				return this.firstNameField;
			}
			set
			{
				this.firstNameField = value;
			}
		}
		
		public string LastName
		{
			get
			{
				return this.lastNameField;
			}
			set
			{
				this.lastNameField = value;
			}
		}
		
		public string Id
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
			}
		}
		
		public Gender Gender
		{
			get
			{
				return this.genderField;
			}
			set
			{
				this.genderField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="date")]
		public System.DateTime DateOfBirth
		{
			get
			{
				return this.dateOfBirthField;
			}
			set
			{
				this.dateOfBirthField = value;
			}
		}
		
		public Session Session
		{
			get
			{
				return this.sessionField;
			}
			set
			{
				this.sessionField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
	public partial class Session
	{
		
		private string guidField;
		
		private DeviceInfo deviceInfoField;
		
		private string reportField;
		
		private Module moduleField;
		
		private string reliabilityField;
		
		private string examinerField;
		
		private string probeSerialNumberField;
		
		private TestDataSettings testDataSettingsField;
		
		private TestDataSet testDataSetField;
		
		private ScreenerData[] screenerTestDataSetField;
		
		private System.DateTime createdField;

		public string Guid
		{
			get
			{
				return this.guidField;
			}
			set
			{
				this.guidField = value;
			}
		}
		
		public DeviceInfo DeviceInfo
		{
			get
			{
				return this.deviceInfoField;
			}
			set
			{
				this.deviceInfoField = value;
			}
		}
		
		public string Report
		{
			get
			{
				return this.reportField;
			}
			set
			{
				this.reportField = value;
			}
		}
		
		public Module Module
		{
			get
			{
				return this.moduleField;
			}
			set
			{
				this.moduleField = value;
			}
		}
		
		public string Reliability
		{
			get
			{
				return this.reliabilityField;
			}
			set
			{
				this.reliabilityField = value;
			}
		}
		
		public string Examiner
		{
			get
			{
				return this.examinerField;
			}
			set
			{
				this.examinerField = value;
			}
		}
		
		public string ProbeSerialNumber
		{
			get
			{
				return this.probeSerialNumberField;
			}
			set
			{
				this.probeSerialNumberField = value;
			}
		}
		
		public TestDataSettings TestDataSettings
		{
			get
			{
				return this.testDataSettingsField;
			}
			set
			{
				this.testDataSettingsField = value;
			}
		}
		
		public TestDataSet TestDataSet
		{
			get
			{
				return this.testDataSetField;
			}
			set
			{
				this.testDataSetField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("ScreenerData", IsNullable=false)]
		public ScreenerData[] ScreenerTestDataSet
		{
			get
			{
				return this.screenerTestDataSetField;
			}
			set
			{
				this.screenerTestDataSetField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public System.DateTime Created
		{
			get
			{
				return this.createdField;
			}
			set
			{
				this.createdField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
	public partial class DeviceInfo
	{
		
		private string serialField;
		
		private string licenseNumberField;
		
		private string deviceNameField;
		
		private string lastCalDateField;

		public string Serial
		{
			get
			{
				return this.serialField;
			}
			set
			{
				this.serialField = value;
			}
		}
		
		public string LicenseNumber
		{
			get
			{
				return this.licenseNumberField;
			}
			set
			{
				this.licenseNumberField = value;
			}
		}
		
		public string DeviceName
		{
			get
			{
				return this.deviceNameField;
			}
			set
			{
				this.deviceNameField = value;
			}
		}
		
		public string LastCalDate
		{
			get
			{
				return this.lastCalDateField;
			}
			set
			{
				this.lastCalDateField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class Shift
	{
		
		private Admittance admittanceField;
		
		private double dapaField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public Admittance Admittance
		{
			get
			{
				return this.admittanceField;
			}
			set
			{
				this.admittanceField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public double Dapa
		{
			get
			{
				return this.dapaField;
			}
			set
			{
				this.dapaField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class Position
	{
		
		private PositionPositions positionsField;
		
		private double precisionField;
		
		private double intervalsField;

		public PositionPositions Positions
		{
			get
			{
				return this.positionsField;
			}
			set
			{
				this.positionsField = value;
			}
		}
		
		public double Precision
		{
			get
			{
				return this.precisionField;
			}
			set
			{
				this.precisionField = value;
			}
		}
		
		public double Intervals
		{
			get
			{
				return this.intervalsField;
			}
			set
			{
				this.intervalsField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class PositionPositions
	{
		
		private string valuesField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Values
		{
			get
			{
				return this.valuesField;
			}
			set
			{
				this.valuesField = value;
			}
		}
	}
}
