namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero
{
	using System.Xml.Serialization;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
	public partial class WbTympDataGroup
	{
		
		private EarSide earSideField;
		
		private TestErrorCode testErrorCodeField;
		
		private bool isCompleteField;
		
		private int startPressureField;
		
		private PressureRange pressureRangeField;
		
		private int sweepRateField;
		
		private BaselineConfiguration baselineConfigurationField;
		
		private bool baselineConfigurationFieldSpecified;
		
		private System.Nullable<ClientAge> clientAgeField;
		
		private bool clientAgeFieldSpecified;
		
		private WbClientAge wbClientAgeField;
		
		private string frequenciesField;
		
		private WbTympData1[] wbTympDatasField;
		
		private WbtPeak wbtAvgPeakField;
		
		private string wbtTabPeaksField;
		
		private string absTabAbsPeaksField;
		
		private string absTabReflPeaksField;
		
		private WbtTabData wbtDataField;
		
		private WbTympData tympDataField;
		
		private WbAbsTabData absDataField;
		
		private WbAsorbanceData[] wbAsorbanceMeasuredField;
		
		private WbAsorbanceData[] wbAsorbanceCalculatedField;
		
		private WbTympDataGroupWbTabData[] wbUserTabsField;
		
		private WbCustomFreq wbCustomFreqAvgField;
		
		private string guidField;
		
		private System.DateTime testTimeField;
		
		private bool testTimeFieldSpecified;

		public EarSide EarSide
		{
			get
			{
				return this.earSideField;
			}
			set
			{
				this.earSideField = value;
			}
		}
		
		public TestErrorCode TestErrorCode
		{
			get
			{
				return this.testErrorCodeField;
			}
			set
			{
				this.testErrorCodeField = value;
			}
		}
		
		public bool IsComplete
		{
			get
			{
				return this.isCompleteField;
			}
			set
			{
				this.isCompleteField = value;
			}
		}
		
		public int StartPressure
		{
			get
			{
				return this.startPressureField;
			}
			set
			{
				this.startPressureField = value;
			}
		}
		
		public PressureRange PressureRange
		{
			get
			{
				return this.pressureRangeField;
			}
			set
			{
				this.pressureRangeField = value;
			}
		}
		
		public int SweepRate
		{
			get
			{
				return this.sweepRateField;
			}
			set
			{
				this.sweepRateField = value;
			}
		}
		
		public BaselineConfiguration BaselineConfiguration
		{
			get
			{
				return this.baselineConfigurationField;
			}
			set
			{
				this.baselineConfigurationField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool BaselineConfigurationSpecified
		{
			get
			{
				return this.baselineConfigurationFieldSpecified;
			}
			set
			{
				this.baselineConfigurationFieldSpecified = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public System.Nullable<ClientAge> ClientAge
		{
			get
			{
				return this.clientAgeField;
			}
			set
			{
				this.clientAgeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ClientAgeSpecified
		{
			get
			{
				return this.clientAgeFieldSpecified;
			}
			set
			{
				this.clientAgeFieldSpecified = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public WbClientAge WbClientAge
		{
			get
			{
				return this.wbClientAgeField;
			}
			set
			{
				this.wbClientAgeField = value;
			}
		}
		
		public string Frequencies
		{
			get
			{
				return this.frequenciesField;
			}
			set
			{
				this.frequenciesField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("WbTympData", IsNullable=false)]
		public WbTympData1[] WbTympDatas
		{
			get
			{
				return this.wbTympDatasField;
			}
			set
			{
				this.wbTympDatasField = value;
			}
		}
		
		public WbtPeak WbtAvgPeak
		{
			get
			{
				return this.wbtAvgPeakField;
			}
			set
			{
				this.wbtAvgPeakField = value;
			}
		}
		
		public string WbtTabPeaks
		{
			get
			{
				return this.wbtTabPeaksField;
			}
			set
			{
				this.wbtTabPeaksField = value;
			}
		}
		
		public string AbsTabAbsPeaks
		{
			get
			{
				return this.absTabAbsPeaksField;
			}
			set
			{
				this.absTabAbsPeaksField = value;
			}
		}
		
		public string AbsTabReflPeaks
		{
			get
			{
				return this.absTabReflPeaksField;
			}
			set
			{
				this.absTabReflPeaksField = value;
			}
		}
		
		public WbtTabData WbtData
		{
			get
			{
				return this.wbtDataField;
			}
			set
			{
				this.wbtDataField = value;
			}
		}
		
		public WbTympData TympData
		{
			get
			{
				return this.tympDataField;
			}
			set
			{
				this.tympDataField = value;
			}
		}
		
		public WbAbsTabData AbsData
		{
			get
			{
				return this.absDataField;
			}
			set
			{
				this.absDataField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public WbAsorbanceData[] WbAsorbanceMeasured
		{
			get
			{
				return this.wbAsorbanceMeasuredField;
			}
			set
			{
				this.wbAsorbanceMeasuredField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public WbAsorbanceData[] WbAsorbanceCalculated
		{
			get
			{
				return this.wbAsorbanceCalculatedField;
			}
			set
			{
				this.wbAsorbanceCalculatedField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
		[System.Xml.Serialization.XmlArrayItemAttribute("WbTabData", IsNullable=false)]
		public WbTympDataGroupWbTabData[] WbUserTabs
		{
			get
			{
				return this.wbUserTabsField;
			}
			set
			{
				this.wbUserTabsField = value;
			}
		}
		
		public WbCustomFreq WbCustomFreqAvg
		{
			get
			{
				return this.wbCustomFreqAvgField;
			}
			set
			{
				this.wbCustomFreqAvgField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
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
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public System.DateTime TestTime
		{
			get
			{
				return this.testTimeField;
			}
			set
			{
				this.testTimeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool TestTimeSpecified
		{
			get
			{
				return this.testTimeFieldSpecified;
			}
			set
			{
				this.testTimeFieldSpecified = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class WbTympDataGroupWbTabData
	{
		
		private object itemField;

		[System.Xml.Serialization.XmlElementAttribute("AbsData", typeof(WbAbsTabData))]
		[System.Xml.Serialization.XmlElementAttribute("DiffData", typeof(WbDiffTabData))]
		[System.Xml.Serialization.XmlElementAttribute("TympData", typeof(WbTympData))]
		[System.Xml.Serialization.XmlElementAttribute("WbtData", typeof(WbtTabData))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
	public partial class ScreenerData
	{
		
		private EarSide earSideField;
		
		private ProbeToneFrequency probeToneFrequencyField;
		
		private bool markedField;
		
		private TestErrorCode testErrorCodeField;
		
		private TympanometryDataGroup[] tympanometryDataSetField;
		
		private ReflexDataGroup[][] reflexDataSetsField;
		
		private string guidField;
		
		private System.DateTime testTimeField;

		public EarSide EarSide
		{
			get
			{
				return this.earSideField;
			}
			set
			{
				this.earSideField = value;
			}
		}
		
		public ProbeToneFrequency ProbeToneFrequency
		{
			get
			{
				return this.probeToneFrequencyField;
			}
			set
			{
				this.probeToneFrequencyField = value;
			}
		}
		
		public bool Marked
		{
			get
			{
				return this.markedField;
			}
			set
			{
				this.markedField = value;
			}
		}
		
		public TestErrorCode TestErrorCode
		{
			get
			{
				return this.testErrorCodeField;
			}
			set
			{
				this.testErrorCodeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("TympanometryDataGroup", IsNullable=false)]
		public TympanometryDataGroup[] TympanometryDataSet
		{
			get
			{
				return this.tympanometryDataSetField;
			}
			set
			{
				this.tympanometryDataSetField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataSet", IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataGroup", IsNullable=false, NestingLevel=1)]
		public ReflexDataGroup[][] ReflexDataSets
		{
			get
			{
				return this.reflexDataSetsField;
			}
			set
			{
				this.reflexDataSetsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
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
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public System.DateTime TestTime
		{
			get
			{
				return this.testTimeField;
			}
			set
			{
				this.testTimeField = value;
			}
		}
	}
}
