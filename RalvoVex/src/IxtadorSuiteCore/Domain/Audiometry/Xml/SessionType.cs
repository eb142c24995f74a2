using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(CombinedSessionType))]
	public partial class SessionType
	{

		private SessionTypePlatform platformField;

		private System.DateTime createdField;

		private bool createdFieldSpecified;

		private System.DateTime changedField;

		private bool changedFieldSpecified;

		private SessionTypeModule moduleField;

		private LanguageStringType protocolNameField;

		private SessionTypeSettings settingsField;

		/// <remarks/>
		public SessionTypePlatform Platform
		{
			get
			{
				return this.platformField;
			}
			set
			{
				this.platformField = value;
			}
		}

		/// <remarks/>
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

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CreatedSpecified
		{
			get
			{
				return this.createdFieldSpecified;
			}
			set
			{
				this.createdFieldSpecified = value;
			}
		}

		/// <remarks/>
		public System.DateTime Changed
		{
			get
			{
				return this.changedField;
			}
			set
			{
				this.changedField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ChangedSpecified
		{
			get
			{
				return this.changedFieldSpecified;
			}
			set
			{
				this.changedFieldSpecified = value;
			}
		}

		/// <remarks/>
		public SessionTypeModule Module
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

		/// <remarks/>
		public LanguageStringType ProtocolName
		{
			get
			{
				return this.protocolNameField;
			}
			set
			{
				this.protocolNameField = value;
			}
		}

		/// <remarks/>
		public SessionTypeSettings Settings
		{
			get
			{
				return this.settingsField;
			}
			set
			{
				this.settingsField = value;
			}
		}
	}
}
