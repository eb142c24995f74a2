namespace EvnoVik {
    using System.Linq;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AudSessionAudData {
        private PureToneData pureToneDataField;

        private SpeechData speechDataField;

        private SisiData sisiDataField;

        private BkbSinData bkbSinDataField;

        private QuickSinData quickSinDataField;

        private ACTData aCTDataField;

        private string commentField;

        private string reliabilityField;

        private AudSessionAudDataAuditLog auditLogField;

        public PureToneData PureToneData {
            get {
                return this.pureToneDataField;
            }
            set {
                this.pureToneDataField = value;
            }
        }

        public SpeechData SpeechData {
            get {
                return this.speechDataField;
            }
            set {
                this.speechDataField = value;
            }
        }

        public SisiData SisiData {
            get {
                return this.sisiDataField;
            }
            set {
                this.sisiDataField = value;
            }
        }

        public BkbSinData BkbSinData {
            get {
                return this.bkbSinDataField;
            }
            set {
                this.bkbSinDataField = value;
            }
        }

        public QuickSinData QuickSinData {
            get {
                return this.quickSinDataField;
            }
            set {
                this.quickSinDataField = value;
            }
        }

        public ACTData ACTData {
            get {
                return this.aCTDataField;
            }
            set {
                this.aCTDataField = value;
            }
        }

        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        public string Reliability {
            get {
                return this.reliabilityField;
            }
            set {
                this.reliabilityField = value;
            }
        }

        public AudSessionAudDataAuditLog AuditLog {
            get {
                return this.auditLogField;
            }
            set {
                this.auditLogField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasPureToneData {
            get {
                return this.PureToneData?.PureToneTest?.Any(t => t?.AudTonePoint?.Any() == true) == true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasSpeechData {
            get {
                return this.SpeechData?.SpeechTest?.Any(t => t?.SpeechResultPoint?.Any() == true) == true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasQuickSinData {
            get {
                return this.QuickSinData != null;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasBkbSinData {
            get {
                return this.BkbSinData != null;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AudSessionAudDataAuditLog {
        private System.Collections.Generic.List<AudSessionAudDataAuditLogAuditEntry> auditEntryField = new System.Collections.Generic.List<AudSessionAudDataAuditLogAuditEntry>();

        [System.Xml.Serialization.XmlElementAttribute("AuditEntry")]
        public System.Collections.Generic.List<AudSessionAudDataAuditLogAuditEntry> AuditEntry {
            get {
                return this.auditEntryField;
            }
            set {
                this.auditEntryField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AudSessionAudDataAuditLogAuditEntry {
        private string examinerNameField;

        private System.DateTime entryTimeStampField;

        private int entryTypeField;

        public string ExaminerName {
            get {
                return this.examinerNameField;
            }
            set {
                this.examinerNameField = value;
            }
        }

        public System.DateTime EntryTimeStamp {
            get {
                return this.entryTimeStampField;
            }
            set {
                this.entryTimeStampField = value;
            }
        }

        public int EntryType {
            get {
                return this.entryTypeField;
            }
            set {
                this.entryTypeField = value;
            }
        }
    }
}
