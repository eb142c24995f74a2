namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AudSessionAudSettings {
        private AudSessionAudSettingsSymbolSet symbolSetField;

        private AudSessionAudSettingsFrequencyRange frequencyRangeField;

        private AudSessionAudSettingsGraphOrientation graphOrientationField;

        private System.Collections.Generic.List<int> pTAFrequenciesACField = new System.Collections.Generic.List<int>();

        private System.Collections.Generic.List<int> pTAFrequenciesBCField = new System.Collections.Generic.List<int>();

        private bool allowMaskedUnmaskedCohabitField;

        private SignalOutputTypeDevice bCSignalOutputField;

        private bool useColoredSFSymbolField;

        private bool connectBCSymbolField;

        private NormCurveType speechNormCurvesField;

        private AudCollectionMethodType collectionMethodField;

        private string testerField;

        private System.Collections.Generic.List<double> ptaAcFrequencyWeightsField = new System.Collections.Generic.List<double>();

        private System.Collections.Generic.List<double> ptaBcFrequencyWeightsField = new System.Collections.Generic.List<double>();

        private System.Collections.Generic.List<AudSetting> additionalSettingsField = new System.Collections.Generic.List<AudSetting>();

        public AudSessionAudSettingsSymbolSet SymbolSet {
            get {
                return this.symbolSetField;
            }
            set {
                this.symbolSetField = value;
            }
        }

        public AudSessionAudSettingsFrequencyRange FrequencyRange {
            get {
                return this.frequencyRangeField;
            }
            set {
                this.frequencyRangeField = value;
            }
        }

        public AudSessionAudSettingsGraphOrientation GraphOrientation {
            get {
                return this.graphOrientationField;
            }
            set {
                this.graphOrientationField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Frequency", IsNullable = false)]
        public System.Collections.Generic.List<int> PTAFrequenciesAC {
            get {
                return this.pTAFrequenciesACField;
            }
            set {
                this.pTAFrequenciesACField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Frequency", IsNullable = false)]
        public System.Collections.Generic.List<int> PTAFrequenciesBC {
            get {
                return this.pTAFrequenciesBCField;
            }
            set {
                this.pTAFrequenciesBCField = value;
            }
        }

        public bool AllowMaskedUnmaskedCohabit {
            get {
                return this.allowMaskedUnmaskedCohabitField;
            }
            set {
                this.allowMaskedUnmaskedCohabitField = value;
            }
        }

        public SignalOutputTypeDevice BCSignalOutput {
            get {
                return this.bCSignalOutputField;
            }
            set {
                this.bCSignalOutputField = value;
            }
        }

        public bool UseColoredSFSymbol {
            get {
                return this.useColoredSFSymbolField;
            }
            set {
                this.useColoredSFSymbolField = value;
            }
        }

        public bool ConnectBCSymbol {
            get {
                return this.connectBCSymbolField;
            }
            set {
                this.connectBCSymbolField = value;
            }
        }

        public NormCurveType SpeechNormCurves {
            get {
                return this.speechNormCurvesField;
            }
            set {
                this.speechNormCurvesField = value;
            }
        }

        public AudCollectionMethodType CollectionMethod {
            get {
                return this.collectionMethodField;
            }
            set {
                this.collectionMethodField = value;
            }
        }

        public string Tester {
            get {
                return this.testerField;
            }
            set {
                this.testerField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("FreqWeight", IsNullable = false)]
        public System.Collections.Generic.List<double> PtaAcFrequencyWeights {
            get {
                return this.ptaAcFrequencyWeightsField;
            }
            set {
                this.ptaAcFrequencyWeightsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("FreqWeight", IsNullable = false)]
        public System.Collections.Generic.List<double> PtaBcFrequencyWeights {
            get {
                return this.ptaBcFrequencyWeightsField;
            }
            set {
                this.ptaBcFrequencyWeightsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Setting", IsNullable = false)]
        public System.Collections.Generic.List<AudSetting> AdditionalSettings {
            get {
                return this.additionalSettingsField;
            }
            set {
                this.additionalSettingsField = value;
            }
        }
    }
}
