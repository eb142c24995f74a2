/*
 * XML data classes for one audiometer session: device details, settings, recorded data and
 * automated results. Serialize and Deserialize go through SessionXml, so one cached serializer per
 * type does the work. DeepCopy is a full XML round trip. The Boolean Deserialize overload turns
 * any failure into false. Members marked XmlIgnore are computed from the stored data and are not
 * written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace EvnoVik
{
    /// <summary>
    /// One audiometer session: the device, its settings, the recorded data and the automated
    /// (AudData 2.0) results.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlRoot("AudSession", Namespace = "", IsNullable = false)]
    public class AudSession
    {
        public string SessionGuid { get; set; }

        public DeviceInfoType DeviceInfo { get; set; }

        public AudSessionAudSettings AudSettings { get; set; }

        public AudSessionAudData AudData { get; set; }

        public AutomatedAudiometry AutomatedAudiometry { get; set; }

        [XmlAttribute]
        public DateTime CreatedDate { get; set; }

        [XmlIgnore]
        public bool HasAutomatedAudiometryData
        {
            // Checks only that the automated block exists; HasData also asks whether the block
            // holds results.
            get { return AutomatedAudiometry != null; }
        }

        /// <summary>
        /// True when the session holds any recorded test or automated result.
        /// </summary>
        [XmlIgnore]
        public bool HasData
        {
            get
            {
                // True when any recorded test is present, for example a SISI result alone, or when
                // automated data exists and reports data of its own; a null AudData counts as no
                // recorded tests.
                return (AudData != null && (AudData.HasPureToneData || AudData.HasSpeechData || AudData.SisiData != null
                                            || AudData.QuickSinData != null || AudData.BkbSinData != null || AudData.ACTData != null))
                       || (HasAutomatedAudiometryData && AutomatedAudiometry.HasData);
            }
        }

        public virtual string Serialize(Encoding encoding)
        {
            return SessionXml.Serialize(this, encoding);
        }

        public virtual string Serialize()
        {
            // UTF-8 is the default encoding for the string form.
            return Serialize(Encoding.UTF8);
        }

        /// <summary>
        /// A copy that shares nothing with this session, made through its XML form.
        /// </summary>
        public AudSession DeepCopy()
        {
            // Only what XmlSerializer writes and reads is carried over, so members it skips are
            // not copied.
            return Deserialize(Serialize());
        }

        public static AudSession Deserialize(string xml)
        {
            return SessionXml.Deserialize<AudSession>(xml);
        }

        /// <summary>
        /// Try-style form: any exception, such as malformed XML, yields false with obj left null.
        /// </summary>
        public static bool Deserialize(string xml, out AudSession obj)
        {
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    public class DeviceInfoType
    {
        public string DeviceName { get; set; }

        public string Serial { get; set; }

        public string LicenseNumber { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an absent element leaves the default value.
        /// </summary>
        public DateTime LastCalDate { get; set; }

        public TransducerListType Transducers { get; set; }
    }

    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    public class TransducerListType
    {
        /// <summary>
        /// Each transducer is written as a repeated Transducer element directly inside the list
        /// element; the list starts empty rather than null.
        /// </summary>
        [XmlElement("Transducer")]
        public List<TransducerListTypeTransducer> Transducer { get; set; } = new List<TransducerListTypeTransducer>();
    }

    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class TransducerListTypeTransducer
    {
        /// <summary>
        /// The transducer's model name, for example "TDH39".
        /// </summary>
        public string Name { get; set; }

        public TransducerType Type { get; set; }

        [XmlAttribute]
        public string GUID { get; set; }
    }

    /// <summary>
    /// X/Y pair of a norm curve list.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class XYDataListXYData
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}
