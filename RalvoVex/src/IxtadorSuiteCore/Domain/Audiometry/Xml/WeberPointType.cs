using System;
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	public partial class WeberPointType
	{

		private double frequencyField;

		private double intensityField;

		private ThresholdStatusType thresholdStatusField;

		/// <remarks/>
		public double Frequency
		{
			get
			{
				return this.frequencyField;
			}
			set
			{
				this.frequencyField = value;
			}
		}

		/// <remarks/>
		public double Intensity
		{
			get
			{
				return this.intensityField;
			}
			set
			{
				this.intensityField = value;
			}
		}

		/// <remarks/>
		public ThresholdStatusType ThresholdStatus
		{
			get
			{
				return this.thresholdStatusField;
			}
			set
			{
				this.thresholdStatusField = value;
			}
		}
	}
}
