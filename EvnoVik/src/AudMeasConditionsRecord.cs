using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EvnoVik
{
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9037.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = true)]
    public partial class AudMeasConditionsRecord : INotifyPropertyChanged
    {
        private bool isSelected = false;

        private EarSide earSideField;

        private SignalTypeDevice stimulusSignalTypeField;

        private SignalPresentationType stimulusSignalPresentationTypeField;

        private SignalOutputTypeDevice stimulusSignalOutputField;

        private HearingConditionDevice hearingConditionField;

        private SignalTypeDevice maskingSignalTypeField;

        private bool maskingSignalTypeFieldSpecified;

        private SignalPresentationType maskingSignalPresentationTypeField;

        private bool maskingSignalPresentationTypeFieldSpecified;

        private SignalOutputTypeDevice maskingSignalOutputField;

        private bool maskingSignalOutputFieldSpecified;

        private bool dualChannelBilateralStimulusField;

        private bool dualChannelBilateralStimulusFieldSpecified;

        private string gUIDField;

        /// <summary>
        /// This is the flag used to determine if the item is selected
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if ((this.isSelected.Equals(value) != true))
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsACConduction
        {
            get
            {
                return StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                   StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public AudTestType TestType { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool Masked
        {
            get
            {
                if (TestType != default(AudTestType))
                {
                    return false;
                }

                if (StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
                {
                    return MaskingSignalTypeSpecified && (MaskingSignalOutput != StimulusSignalOutput);
                }
                else
                {
                    return MaskingSignalTypeSpecified;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool MclUclTinnTenMasked
        {
            get
            {
                if (TestType == default(AudTestType))
                {
                    return false;
                }

                if (StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
                {
                    return MaskingSignalTypeSpecified && (MaskingSignalOutput != StimulusSignalOutput);
                }
                else
                {
                    return MaskingSignalTypeSpecified;
                }
            }
        }

        public bool IsSameBilateralStimulusStatus(bool otherDualChannelBilateralStimulus)
        {
            bool thisDualChannelBilateralStimulus = this.DualChannelBilateralStimulus;
            return (thisDualChannelBilateralStimulus == otherDualChannelBilateralStimulus);
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool ApplyBilateralLogic
        {
            get
            {
                if (this.DualChannelBilateralStimulus == true)
                {
                    if (this.StimulusSignalType.IsCertainTonePrimarySignal())
                    {
                        if ((this.TestType == default(AudTestType) && 
                            (this.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)) ||
                            (this.TestType == AudTestType.MCL ||
                             this.TestType == AudTestType.UCL ||
                             this.TestType == AudTestType.Tinn))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        #region Override ToString
        [System.Xml.Serialization.XmlIgnore()]
        public string DisplayName
        {
            get
            {
                return this.ToString();
            }
        }
        public override string ToString()
        {
            string name = TestType.ToString() + "-" + EarSide.ToString();

            name += "-" + StimulusSignalOutput.ToString() + "-" ;
            if (AudMeasConditionsRecord.HasMaskingSignalType(this))
            { 
                name += "Masked";
            }
            else
            {
                name += "Unmasked";   
            }

            if (HearingCondition == HearingConditionDevice.Aided || HearingCondition == HearingConditionDevice.CochlearImplant)
            {
                name += "-" + HearingCondition.ToString();
            }
            
            name += (ApplyBilateralLogic) ? "-Bilateral" : "";

            return name;
        }
        #endregion

        #region static Helper method
        [System.Xml.Serialization.XmlIgnore()]
        public EarSide OtherSide
        {
            get
            { 
                if (EarSide == EarSide.Left)
		        {
                    return EarSide.Right;
		        }
                else if (EarSide == EarSide.Right)
                {
                    return EarSide.Left;
                }
                else
                {
                    return EarSide.Both;
                }
            }
        }
        public static bool HLConditionHasMaskingSignalType(AudMeasConditionsRecord cond)
        {
            return cond.MaskingSignalType == SignalTypeDevice.NarrowBandNoise
                || cond.MaskingSignalType == SignalTypeDevice.WhiteNoise
                || cond.MaskingSignalType == SignalTypeDevice.AuxiliarySignal
                ;
        }
        public static bool TENConditionHasMaskingSignalType(AudMeasConditionsRecord cond)
        {
            return cond.MaskingSignalType == SignalTypeDevice.TEN_Noise
                ;
        }
        
        /// <summary>
        /// General purpose method to check if a AudMeasConditionsRecord has MaskingSignalType
        /// </summary>
        public static bool HasMaskingSignalType(AudMeasConditionsRecord cond)
        {
            return HLConditionHasMaskingSignalType(cond) || TENConditionHasMaskingSignalType(cond);
        }
        #endregion
        public EarSide EarSide
        {
            get
            {
                return this.earSideField;
            }
            set
            {
                if ((this.earSideField.Equals(value) != true))
                {
                    this.earSideField = value;
                    this.OnPropertyChanged("EarSide");
                }
            }
        }

        public SignalTypeDevice StimulusSignalType
        {
            get
            {
                return this.stimulusSignalTypeField;
            }
            set
            {
                if ((this.stimulusSignalTypeField.Equals(value) != true))
                {
                    this.stimulusSignalTypeField = value;
                    this.OnPropertyChanged("StimulusSignalType");
                }
            }
        }

        public SignalPresentationType StimulusSignalPresentationType
        {
            get
            {
                return this.stimulusSignalPresentationTypeField;
            }
            set
            {
                if ((this.stimulusSignalPresentationTypeField.Equals(value) != true))
                {
                    this.stimulusSignalPresentationTypeField = value;
                    this.OnPropertyChanged("StimulusSignalPresentationType");
                }
            }
        }

        public SignalOutputTypeDevice StimulusSignalOutput
        {
            get
            {
                return this.stimulusSignalOutputField;
            }
            set
            {
                if ((this.stimulusSignalOutputField.Equals(value) != true))
                {
                    this.stimulusSignalOutputField = value;
                    this.OnPropertyChanged("StimulusSignalOutput");
                }
            }
        }

        public HearingConditionDevice HearingCondition
        {
            get
            {
                return this.hearingConditionField;
            }
            set
            {
                if ((this.hearingConditionField.Equals(value) != true))
                {
                    this.hearingConditionField = value;
                    this.OnPropertyChanged("HearingCondition");
                }
            }
        }

        public SignalTypeDevice MaskingSignalType
        {
            get
            {
                return this.maskingSignalTypeField;
            }
            set
            {
                if ((this.maskingSignalTypeField.Equals(value) != true))
                {
                    this.maskingSignalTypeField = value;
                    this.OnPropertyChanged("MaskingSignalType");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingSignalTypeSpecified
        {
            get
            {
                return this.maskingSignalTypeFieldSpecified;
            }
            set
            {
                if ((this.maskingSignalTypeFieldSpecified.Equals(value) != true))
                {
                    this.maskingSignalTypeFieldSpecified = value;
                    this.OnPropertyChanged("MaskingSignalTypeSpecified");
                }
            }
        }

        public SignalPresentationType MaskingSignalPresentationType
        {
            get
            {
                return this.maskingSignalPresentationTypeField;
            }
            set
            {
                if ((this.maskingSignalPresentationTypeField.Equals(value) != true))
                {
                    this.maskingSignalPresentationTypeField = value;
                    this.OnPropertyChanged("MaskingSignalPresentationType");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingSignalPresentationTypeSpecified
        {
            get
            {
                return this.maskingSignalPresentationTypeFieldSpecified;
            }
            set
            {
                if ((this.maskingSignalPresentationTypeFieldSpecified.Equals(value) != true))
                {
                    this.maskingSignalPresentationTypeFieldSpecified = value;
                    this.OnPropertyChanged("MaskingSignalPresentationTypeSpecified");
                }
            }
        }

        public SignalOutputTypeDevice MaskingSignalOutput
        {
            get
            {
                return this.maskingSignalOutputField;
            }
            set
            {
                if ((this.maskingSignalOutputField.Equals(value) != true))
                {
                    this.maskingSignalOutputField = value;
                    this.OnPropertyChanged("MaskingSignalOutput");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingSignalOutputSpecified
        {
            get
            {
                return this.maskingSignalOutputFieldSpecified;
            }
            set
            {
                if ((this.maskingSignalOutputFieldSpecified.Equals(value) != true))
                {
                    this.maskingSignalOutputFieldSpecified = value;
                    this.OnPropertyChanged("MaskingSignalOutputSpecified");
                }
            }
        }

        public bool DualChannelBilateralStimulus
        {
            get
            {
                return this.dualChannelBilateralStimulusField;
            }
            set
            {
                if ((this.dualChannelBilateralStimulusField.Equals(value) != true))
                {
                    this.dualChannelBilateralStimulusField = value;
                    this.OnPropertyChanged("DualChannelBilateralStimulus");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DualChannelBilateralStimulusSpecified
        {
            get
            {
                return this.dualChannelBilateralStimulusFieldSpecified;
            }
            set
            {
                if ((this.dualChannelBilateralStimulusFieldSpecified.Equals(value) != true))
                {
                    this.dualChannelBilateralStimulusFieldSpecified = value;
                    this.OnPropertyChanged("DualChannelBilateralStimulusSpecified");
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID
        {
            get
            {
                return this.gUIDField;
            }
            set
            {
                if ((this.gUIDField == null) || (this.gUIDField.Equals(value) != true))
                {
                    this.gUIDField = value;
                    this.OnPropertyChanged("GUID");
                }
            }
        }
    }

    /// <summary>
    /// Implement INotifyPropertyChanged
    /// </summary>
    public partial class AudMeasConditionsRecord
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null))
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Implement XmlSerialization
    /// </summary>
    public partial class AudMeasConditionsRecord
    {
        /// <summary>
        /// Serializes current AudMeasConditionsRecord object into an XML document
        /// </summary>
        /// <returns>string XML value</returns>
        public virtual string Serialize(System.Text.Encoding encoding)
        {
            System.IO.StreamReader streamReader = null;
            System.IO.MemoryStream memoryStream = null;
            try
            {
                memoryStream = new System.IO.MemoryStream();
                System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.Encoding = encoding;
                System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memoryStream, xmlWriterSettings);
                AudMeasConditionsRecord.Serializer.Serialize(xmlWriter, this);
                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                streamReader = new System.IO.StreamReader(memoryStream);
                return streamReader.ReadToEnd();
            }
            finally
            {
                if ((streamReader != null))
                {
                    streamReader.Dispose();
                }
                if ((memoryStream != null))
                {
                    memoryStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes current AudMeasConditionsRecord object into an XML document
        /// </summary>
        /// <returns>string XML value</returns>
        public virtual string Serialize()
        {
            return Serialize(System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Deserializes workflow markup into an AudMeasConditionsRecord object
        /// </summary>
        /// <param name="xml">string workflow markup to deserialize</param>
        /// <param name="obj">Output AudMeasConditionsRecord object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool Deserialize(string xml, out AudMeasConditionsRecord obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Deserializes workflow markup into an AudMeasConditionsRecord object
        /// </summary>
        /// <param name="xml">string workflow markup to deserialize</param>
        /// <param name="obj">Output AudMeasConditionsRecord object</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool Deserialize(string xml, out AudMeasConditionsRecord obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static AudMeasConditionsRecord Deserialize(string xml)
        {
            System.IO.StringReader stringReader = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                return ((AudMeasConditionsRecord)(AudMeasConditionsRecord.Serializer.Deserialize(System.Xml.XmlReader.Create(stringReader))));
            }
            finally
            {
                if ((stringReader != null))
                {
                    stringReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes current AudMeasConditionsRecord object into file
        /// </summary>
        /// <param name="fileName">full path of outupt xml file</param>
        /// <param name="exception">output Exception value if failed</param>
        /// <returns>true if can serialize and save into file; otherwise, false</returns>
        public virtual bool SaveToFile(string fileName, System.Text.Encoding encoding, out System.Exception exception)
        {
            exception = null;
            try
            {
                SaveToFile(fileName, encoding);
                return true;
            }
            catch (System.Exception e)
            {
                exception = e;
                return false;
            }
        }

        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            return SaveToFile(fileName, System.Text.UTF8Encoding.UTF8, out exception);
        }

        public virtual void SaveToFile(string fileName)
        {
            SaveToFile(fileName, System.Text.UTF8Encoding.UTF8);
        }

        public virtual void SaveToFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.StreamWriter streamWriter = null;
            try
            {
                string xmlString = Serialize(encoding);
                streamWriter = new System.IO.StreamWriter(fileName, false, encoding);
                streamWriter.WriteLine(xmlString);
                streamWriter.Close();
            }
            finally
            {
                if ((streamWriter != null))
                {
                    streamWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes xml markup from file into an AudMeasConditionsRecord object
        /// </summary>
        /// <param name="fileName">string xml file to load and deserialize</param>
        /// <param name="obj">Output AudMeasConditionsRecord object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool LoadFromFile(string fileName, System.Text.Encoding encoding, out AudMeasConditionsRecord obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = LoadFromFile(fileName, encoding);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out AudMeasConditionsRecord obj, out System.Exception exception)
        {
            return LoadFromFile(fileName, System.Text.UTF8Encoding.UTF8, out obj, out exception);
        }

        public static bool LoadFromFile(string fileName, out AudMeasConditionsRecord obj)
        {
            System.Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        public static AudMeasConditionsRecord LoadFromFile(string fileName)
        {
            return LoadFromFile(fileName, System.Text.UTF8Encoding.UTF8);
        }

        public static AudMeasConditionsRecord LoadFromFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.FileStream file = null;
            System.IO.StreamReader sr = null;
            try
            {
                file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                sr = new System.IO.StreamReader(file, encoding);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                file.Close();
                return Deserialize(xmlString);
            }
            finally
            {
                if ((file != null))
                {
                    file.Dispose();
                }
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }
    }

    public partial class AudMeasConditionsRecord
    {
        private static System.Xml.Serialization.XmlSerializer serializer;

        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if ((serializer == null))
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(AudMeasConditionsRecord));
                }
                return serializer;
            }
        }

        public virtual AudMeasConditionsRecord Clone()
        {
            return ((AudMeasConditionsRecord)(this.MemberwiseClone()));
        }
    }
}
