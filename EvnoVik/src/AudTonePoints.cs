using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EvnoVik
{
    /// <summary>
    /// Tone point holds one point on the taudiometric plotting
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = true)]
    public class AudTonePointRecord : System.ComponentModel.INotifyPropertyChanged
    {
        #region BackingFields

        private bool isSelected = false;
        private bool isHFPhone = false;

        private string audMeasConditionGUIDField;

        private int creationIndexField;

        private int stimulusFrequencyField;

        private int stimulusLevelField;

        private int stimulusLevelSplField;

        private bool stimulusLevelSplFieldSpecified;

        private PointStatus tonePointStatusField;

        private EarSide maskingEarSideField;

        private bool maskingEarSideFieldSpecified;

        private int maskingFrequencyField;

        private bool maskingFrequencyFieldSpecified;

        private int maskingLevelField;

        private bool maskingLevelFieldSpecified;

        private int maskingLevelSplField;

        private bool maskingLevelSplFieldSpecified;

        private string transducerGuidField;

        private string maskingTransducerGuidField;

        private bool vibroTactileField;

        private bool vibroTactileFieldSpecified;

        private System.DateTime createDateField;

        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (!isSelected.Equals(value))
                {
                    isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        [XmlIgnore]
        public bool IsHFPhone
        {
            get { return isHFPhone; }
            set
            {
                if (!isHFPhone.Equals(value))
                {
                    isHFPhone = value;
                    this.OnPropertyChanged("IsHFPhone");
                }
            }
        }

        [XmlIgnore]
        public string Tag { get; set; }

        //RightEar
        [XmlIgnore]
        public SymbolImages.TEST_SYMBOL_RightEar RightImageIndex { get; set; } 
        //LeftEar
        [XmlIgnore]
        public SymbolImages.TEST_SYMBOL_LeftEar LeftImageIndex { get; set; }

        [XmlIgnore]
        public bool IsDashedLine { get; set; }

        [XmlIgnore]
        public bool IsBlackLine { get; set; }

        [XmlIgnore]
        public SymbolConductionTypes ConductionType
        {
            get
            {
                if (Wrapper == null)
                    return SymbolConductionTypes.UnDefined;

                if (Wrapper is InsertPhoneRecord)
                    return SymbolConductionTypes.InsertPhone;

                if (Wrapper is HFPhoneRecord)
                    return SymbolConductionTypes.HFPhone;

                if (Wrapper is PhoneRecord)
                    return SymbolConductionTypes.Phone;

                if (Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
                    return SymbolConductionTypes.BC;

                if (Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                    return SymbolConductionTypes.BCForehead;

                if (Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && Wrapper.Condition.HearingCondition == HearingConditionDevice.Unaided)
                    return SymbolConductionTypes.FF;

                if (Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && Wrapper.Condition.HearingCondition == HearingConditionDevice.Aided)
                    return SymbolConductionTypes.FFAided;

                if (Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && Wrapper.Condition.HearingCondition == HearingConditionDevice.CochlearImplant)
                    return SymbolConductionTypes.FFCI;


                return SymbolConductionTypes.UnDefined;
            }
        }

        [XmlIgnore]
        public AudLogicRecord Wrapper { get; set; }

        [XmlIgnore]
        public string PointSelectionInfo { get; set; }

        [XmlIgnore]
        public bool IsACConduction
        {
            get
            {
                return SignalOutputTypeExtion.ToSymbolConductionTypes(Wrapper.Condition.StimulusSignalOutput, HearingConditionDevice.Unaided).IsACConduction();
            }
        }
      
        [XmlIgnore]
        public bool IsBCConduction
        {
            get
            {
                return SignalOutputTypeExtion.ToSymbolConductionTypes(Wrapper.Condition.StimulusSignalOutput, HearingConditionDevice.Unaided).IsBCConduction();
            }
        }

        [XmlIgnore]
        public bool IsBCUnassigned
        {
            get
            {
                return Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor && 
                    (TonePointStatus == PointStatus.Unassigned || TonePointStatus == PointStatus.UnassignedNoResponse);
            }
        }

        [XmlIgnore]
        public bool IsBCAssginedUnmaskedMastoid
        {
            get
            {
                return Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor
                        && !IsBCUnassigned && !Wrapper.Condition.Masked;
            }
        }

        [XmlIgnore]
        public bool IsBCUnmaskedForehead
        {
            get
            {
                return Wrapper.Condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead && !Wrapper.Condition.Masked;
            }
        }

        [XmlIgnore]
        public bool IsFFConduction
        {
            get
            {
                return SignalOutputTypeExtion.ToSymbolConductionTypes(Wrapper.Condition.StimulusSignalOutput, Wrapper.Condition.HearingCondition).IsFFConduction();
            }
        }

        public bool UsingBlackSymbol(AudTestType testType)
        {
            var isBlack = false;
            switch (testType)
            {
                case AudTestType.MCL:
                case AudTestType.UCL:
                case AudTestType.Tinn:
                    isBlack = Wrapper.Condition.ApplyBilateralLogic || (IsFFConduction && (TonePointStatus == PointStatus.Normal || TonePointStatus == PointStatus.NoResponse));
                    break;
                case AudTestType.HL:
                    isBlack = IsFFConduction && !Wrapper.Condition.Masked && (Wrapper.Condition.ApplyBilateralLogic || (TonePointStatus == PointStatus.Normal || TonePointStatus == PointStatus.NoResponse));
                    break;
            }

            return isBlack;
        }

        /// <summary>
        /// This will check to see if the curve is masked 
        /// or the curve is a TEN test that has a masking level set
        /// </summary>
        [XmlIgnore]
        public bool IsMaskedOrTENTestWithNoise
        {
            get
            {
                return Wrapper.Condition.Masked || 
                    (Wrapper.Condition.TestType == AudTestType.Ten && maskingLevelFieldSpecified);
            }
        }

        [XmlIgnore]
        public bool IsTENPoint
        {
            get
            {
                return Wrapper.Condition.TestType == AudTestType.Ten;
            }
        }

        #endregion

        #region Properties

        public string AudMeasConditionGUID
        {
            get
            {
                return this.audMeasConditionGUIDField;
            }
            set
            {
                if ((this.audMeasConditionGUIDField != null))
                {
                    if ((this.audMeasConditionGUIDField.Equals(value) != true))
                    {
                        this.audMeasConditionGUIDField = value;
                        this.OnPropertyChanged("AudMeasConditionGUID");
                    }
                }
                else
                {
                    this.audMeasConditionGUIDField = value;
                    this.OnPropertyChanged("AudMeasConditionGUID");
                }
            }
        }

        public int CreationIndex
        {
            get
            {
                return this.creationIndexField;
            }
            set
            {
                if ((this.creationIndexField.Equals(value) != true))
                {
                    this.creationIndexField = value;
                    this.OnPropertyChanged("CreationIndex");
                }
            }
        }

        public int StimulusFrequency
        {
            get
            {
                return this.stimulusFrequencyField;
            }
            set
            {
                if ((this.stimulusFrequencyField.Equals(value) != true))
                {
                    this.stimulusFrequencyField = value;
                    this.OnPropertyChanged("StimulusFrequency");
                }
            }
        }

        public int StimulusLevel
        {
            get
            {
                return this.stimulusLevelField;
            }
            set
            {
                if ((this.stimulusLevelField.Equals(value) != true))
                {
                    this.stimulusLevelField = value;
                    this.OnPropertyChanged("StimulusLevel");
                }
            }
        }

        public int StimulusLevelSpl
        {
            get
            {
                return this.stimulusLevelSplField;
            }
            set
            {
                if ((this.stimulusLevelSplField.Equals(value) != true))
                {
                    this.stimulusLevelSplField = value;
                    this.OnPropertyChanged("StimulusLevelSpl");
                }
            }
        }

        [XmlIgnore]
        public bool StimulusLevelSplSpecified
        {
            get
            {
                return this.stimulusLevelSplFieldSpecified;
            }
            set
            {
                if ((this.stimulusLevelSplFieldSpecified.Equals(value) != true))
                {
                    this.stimulusLevelSplFieldSpecified = value;
                    this.OnPropertyChanged("StimulusLevelSplSpecified");
                }
            }
        }

        public PointStatus TonePointStatus
        {
            get
            {
                return this.tonePointStatusField;
            }
            set
            {
                if ((this.tonePointStatusField.Equals(value) != true))
                {
                    this.tonePointStatusField = value;
                    this.OnPropertyChanged("TonePointStatus");
                }
            }
        }

        public EarSide MaskingEarSide
        {
            get
            {
                return this.maskingEarSideField;
            }
            set
            {
                if ((this.maskingEarSideField.Equals(value) != true))
                {
                    this.maskingEarSideField = value;
                    this.OnPropertyChanged("MaskingEarSide");
                }
            }
        }

        [XmlIgnore]
        public bool MaskingEarSideSpecified
        {
            get
            {
                return this.maskingEarSideFieldSpecified;
            }
            set
            {
                if ((this.maskingEarSideFieldSpecified.Equals(value) != true))
                {
                    this.maskingEarSideFieldSpecified = value;
                    this.OnPropertyChanged("MaskingEarSideSpecified");
                }
            }
        }

        public int MaskingFrequency
        {
            get
            {
                return this.maskingFrequencyField;
            }
            set
            {
                if ((this.maskingFrequencyField.Equals(value) != true))
                {
                    this.maskingFrequencyField = value;
                    this.OnPropertyChanged("MaskingFrequency");
                }
            }
        }

        [XmlIgnore]
        public bool MaskingFrequencySpecified
        {
            get
            {
                return this.maskingFrequencyFieldSpecified;
            }
            set
            {
                if ((this.maskingFrequencyFieldSpecified.Equals(value) != true))
                {
                    this.maskingFrequencyFieldSpecified = value;
                    this.OnPropertyChanged("MaskingFrequencySpecified");
                }
            }
        }

        public int MaskingLevel
        {
            get
            {
                return this.maskingLevelField;
            }
            set
            {
                if ((this.maskingLevelField.Equals(value) != true))
                {
                    this.maskingLevelField = value;
                    this.OnPropertyChanged("MaskingLevel");
                }
            }
        }

        [XmlIgnore]
        public bool MaskingLevelSpecified
        {
            get
            {
                return this.maskingLevelFieldSpecified;
            }
            set
            {
                if ((this.maskingLevelFieldSpecified.Equals(value) != true))
                {
                    this.maskingLevelFieldSpecified = value;
                    this.OnPropertyChanged("MaskingLevelSpecified");
                }
            }
        }

        public int MaskingLevelSpl
        {
            get
            {
                return this.maskingLevelSplField;
            }
            set
            {
                if ((this.maskingLevelSplField.Equals(value) != true))
                {
                    this.maskingLevelSplField = value;
                    this.OnPropertyChanged("MaskingLevelSpl");
                }
            }
        }

        [XmlIgnore]
        public bool MaskingLevelSplSpecified
        {
            get
            {
                return this.maskingLevelSplFieldSpecified;
            }
            set
            {
                if ((this.maskingLevelSplFieldSpecified.Equals(value) != true))
                {
                    this.maskingLevelSplFieldSpecified = value;
                    this.OnPropertyChanged("MaskingLevelSplSpecified");
                }
            }
        }

        public string TransducerGuid
        {
            get
            {
                return this.transducerGuidField;
            }
            set
            {
                if ((this.transducerGuidField != null))
                {
                    if ((this.transducerGuidField.Equals(value) != true))
                    {
                        this.transducerGuidField = value;
                        this.OnPropertyChanged("TransducerGuid");
                    }
                }
                else
                {
                    this.transducerGuidField = value;
                    this.OnPropertyChanged("TransducerGuid");
                }
            }
        }

        public string MaskingTransducerGuid
        {
            get
            {
                return this.maskingTransducerGuidField;
            }
            set
            {
                if ((this.maskingTransducerGuidField != null))
                {
                    if ((this.maskingTransducerGuidField.Equals(value) != true))
                    {
                        this.maskingTransducerGuidField = value;
                        this.OnPropertyChanged("MaskingTransducerGuid");
                    }
                }
                else
                {
                    this.maskingTransducerGuidField = value;
                    this.OnPropertyChanged("MaskingTransducerGuid");
                }
            }
        }

        public bool VibroTactile
        {
            get
            {
                return this.vibroTactileField;
            }
            set
            {
                if ((this.vibroTactileField.Equals(value) != true))
                {
                    this.vibroTactileField = value;
                    this.OnPropertyChanged("VibroTactile");
                }
            }
        }

        [XmlIgnore]
        public bool VibroTactileSpecified
        {
            get
            {
                return this.vibroTactileFieldSpecified;
            }
            set
            {
                if ((this.vibroTactileFieldSpecified.Equals(value) != true))
                {
                    this.vibroTactileFieldSpecified = value;
                    this.OnPropertyChanged("VibroTactileSpecified");
                }
            }
        }

        [XmlAttribute()]
        public System.DateTime CreateDate
        {
            get
            {
                return this.createDateField;
            }
            set
            {
                if ((this.createDateField.Equals(value) != true))
                {
                    this.createDateField = value;
                    this.OnPropertyChanged("CreateDate");
                }
            }
        }

        #endregion

        #region Serialization

        private static System.Xml.Serialization.XmlSerializer serializer;

        /// <summary>
        /// The XmlSerializer used to (de)serialize the object.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if ((serializer == null))
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(AudTonePointRecord));
                }

                return serializer;
            }
        }

        #endregion

        #region ConstructorsHelperMethods

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChanged event for a given Property.
        /// </summary>
        /// <param name="propertyName">The name of the property that raised the event.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null))
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Serializes current instance of the object.
        /// </summary>
        /// <param name="encoding">The encoding to use.</param>
        /// <returns>A string containing the XML Document.</returns>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual string Serialize(System.Text.Encoding encoding)
        {
            System.IO.StreamReader streamReader = null;
            System.IO.MemoryStream memoryStream = null;
            try
            {
                memoryStream = new System.IO.MemoryStream();
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = encoding;
                System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memoryStream, settings);
                Serializer.Serialize(xmlWriter, this);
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
        /// Serializes current instance of the object.
        /// </summary>
        /// <returns>A string containing the XML Document.</returns>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual string Serialize()
        {
            return Serialize(System.Text.Encoding.UTF8);
        }

        public static bool Deserialize(string xml, out AudTonePointRecord obj, out System.Exception exception)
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

        public static bool Deserialize(string xml, out AudTonePointRecord obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static AudTonePointRecord Deserialize(string xml)
        {
            System.IO.StringReader stringReader = null;
            try
            {
                stringReader = new System.IO.StringReader(xml);
                return ((AudTonePointRecord)(Serializer.Deserialize(XmlReader.Create(stringReader))));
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
        /// Saves the current instance of the object to the specified file.
        /// </summary>
        /// <param name="fileName">The name of the file to save object to.</param>
        /// <param name="encoding">The encoding to use.</param>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual bool SaveToFile(string fileName, System.Text.Encoding encoding, out System.Exception exception)
        {
            exception = null;
            try
            {
                SaveToFile(fileName, encoding);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Saves the current instance of the object to the specified file using UTF8
        /// </summary>
        /// <param name="fileName">The name of the file to save object to.</param>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            return SaveToFile(fileName, System.Text.Encoding.UTF8, out exception);
        }

        /// <summary>
        /// Saves the current instance of the object to the specified file using UTF8
        /// </summary>
        /// <param name="fileName">The name of the file to save object to.</param>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual void SaveToFile(string fileName)
        {
            SaveToFile(fileName, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Saves the current instance of the object to the specified file.
        /// </summary>
        /// <param name="fileName">The name of the file to save object to.</param>
        /// <param name="encoding">The encoding to use.</param>
        /// <exception cref="System.InvalidOperationException">An error occured during the serialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public virtual void SaveToFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.StreamWriter streamWriter = null;
            try
            {
                string xmlString = this.Serialize(encoding);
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

        public static bool LoadFromFile(string fileName, System.Text.Encoding encoding, out AudTonePointRecord obj, out System.Exception exception)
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

        public static bool LoadFromFile(string fileName, out AudTonePointRecord obj, out System.Exception exception)
        {
            return LoadFromFile(fileName, System.Text.Encoding.UTF8, out obj, out exception);
        }

        public static bool LoadFromFile(string fileName, out AudTonePointRecord obj)
        {
            System.Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        public static AudTonePointRecord LoadFromFile(string fileName)
        {
            return LoadFromFile(fileName, System.Text.Encoding.UTF8);
        }

        public static AudTonePointRecord LoadFromFile(string fileName, System.Text.Encoding encoding)
        {
            System.IO.FileStream file = null;
            System.IO.StreamReader sr = null;
            try
            {
                file = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new System.IO.StreamReader(file, encoding);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                file.Close();
                return AudTonePointRecord.Deserialize(xmlString);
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

        #endregion


        public virtual AudTonePointRecord Clone()
        {
            return (AudTonePointRecord)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// X & Y position form (0,0) top left corner of panel
    /// </summary>
    public class DataPosition
    {
        public DataPosition(int x, int y, int creationIndex,string tag, int xAxisOffset, int yAxisOffset, Bitmap img)
            : this(x, y, tag, img)
        {
            this.XAxisOffset = xAxisOffset;
            this.YAxisOffset = yAxisOffset;
            this.CreationIndex = creationIndex;
            
        }

        public DataPosition(int x, int y, string tag, Bitmap img)
        {
            this.X = x;
            this.Y = y;

            if (tag.StartsWith(AudTestType.Weber.ToString()))
                this.Y = 125;

            this.Tag = tag;
            this.Image = img;
            this.XAxisOffset = 0;
            this.YAxisOffset = 0;
            this.Visible = true;
            this.LineIndexL = -1;
            this.LineIndexH = -1;
            this.LineGroupIndex = -1;
        }


        public int CreationIndex { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int XAxisOffset { get; set; }

        public int YAxisOffset { get; set; }


        /// <summary>
        /// Center of Image x
        /// </summary>
        public double ImageCenterX
        {
            get
            {
                return this.Image != null ? this.Image.Size.Width / 2 : -1;
            }
        }

        /// <summary>
        /// Center of Image y
        /// </summary>
        public double ImageCenterY
        {
            get
            {
                return this.Image != null ? this.Image.Size.Height / 2 : -1;
            }
        }


        public bool Visible { get; set; }

        public string Tag { get; set; }


        public int LineIndexL { get; set; }
        public int LineIndexH { get; set; }

        public int LineGroupIndex { get; set; }



        public string BuildClusterTag(int numberOfOverlaps)
        {
            string buildInfo = "";

            buildInfo = String.Format("({0}, {1}) count {2}",
                                 this.X, this.Y,
                                 numberOfOverlaps);
            this.Tag = buildInfo;

            return buildInfo;

        }

        /// <summary>
        /// Compares values of two tone points to see if they are located in the same spot
        /// </summary>
        public bool IsSamePosition(DataPosition other)
        {
            if (this.X == other.X && this.Y == other.Y)
                return true;

            return false;
        }


        public Bitmap Image { get; set; }



    }

    /// <summary>
    /// Holds
    /// 1.Curve Type
    /// 2.Starting position
    /// 3.Ending position
    /// </summary>
    public class LinePosition
    {
        private string strCurveType = String.Empty;
        private static string monoTagFormat = "{0} {1}_({2}, {3})_({4}, {5})";
        public LinePosition(
            EarSide eaiSide,
            DataPosition startPoint,
            DataPosition endPoint,
            string curveType,
            Boolean blackSF,
            System.Drawing.Color color,
            Boolean dashed = false)
        {
            this.Side = eaiSide;
            this.StartingPoint = startPoint;
            this.EndingPoint = endPoint;
            this.Tag = this.SetTag(blackSF, curveType);
            this.strCurveType = curveType;
            this.LineColor = color;
            this.Dashed = dashed;
        }

        private static string blackTagFormat = "{0} BlackSF_{0} {1}_({2}, {3})_({4}, {5})";

        public DataPosition StartingPoint { get; private set; }

        public DataPosition EndingPoint { get; private set; }

        public EarSide Side { get; private set; }

        public string Tag { get; private set; }

        public bool IsBCOrBCForheadLine
        {
            get
            {
                return (!string.IsNullOrEmpty(strCurveType) &&
                    (strCurveType == "BC" || strCurveType == "BCForehead"));
            }
        }
        public System.Drawing.Color LineColor { get; private set; }

        public Boolean Dashed { get; private set; }

        /// <summary>
        /// Compares values of two line to see if they are located in the same spot
        /// </summary>
        public bool IsSamePosition(LinePosition other)
        {
            if (this.StartingPoint.IsSamePosition(other.StartingPoint) &&
                this.EndingPoint.IsSamePosition(other.EndingPoint))
                return true;

            return false;
        }

        public string SetTag(Boolean bilateral, string curve)
        {
            string tagFormat = monoTagFormat;
            if (bilateral)
                tagFormat = blackTagFormat;

            return String.Format(tagFormat,
                this.Side, curve, this.StartingPoint.X,
                this.StartingPoint.Y, this.EndingPoint.X, this.EndingPoint.Y);
        }
    }

}
