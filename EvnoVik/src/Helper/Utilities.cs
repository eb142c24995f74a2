using System;
using System.Globalization;
using System.Linq;

namespace EvnoVik.Helper
{
    public static class Utilities
    {
        public static string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Create a GUID string with Guid.NewGuid()
        /// </summary>
        public static string CreateGUID()
        {
            return Guid.NewGuid().ToString();
        }

        public static T GetRandomValueExcludedBy<T>(T[] values, Predicate<T> p)
        {
            return GetRandomValue(values.Where(i => p(i)).ToArray());
        }

        public static T GetRandomValue<T>(T[] arrayOfValues)
        {
            var randomOptions = new Random();
            return arrayOfValues[randomOptions.Next(arrayOfValues.Length)];
        }

        public static string FormatDateTimeString(DateTime dt)
        {
            return dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}

namespace EvnoVik
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AudSessionAudSettingsFrequencyRange {
        Full,
        High,
        Standard,
        China,
        Low,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AudSessionAudSettingsGraphOrientation {
        LeftRight,
        RightLeft,
        Combined,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AudSessionAudSettingsSymbolSet {
        USA,
        Australia,
        China,
        [System.Xml.Serialization.XmlEnumAttribute("Hong Kong")]
        HongKong,
        UK,
        Israel,
        MaskTriangle,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum BkbSinDataAgeGroup {
        Undefined,
        Adult,
        Child56,
        Child710,
        Child1114,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum AudTestType {
        HL,
        MCL,
        UCL,
        Tinn,
        Ten,
        Weber,
        QUAL,
        DISC,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum AudCollectionMethodType {
        Unknown,
        CA,
        BOA,
        CPA,
        VRA,
        Screening,
        Automated,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum Classification {
        NormalHearing,
        FlatHearingLoss,
        SlopingHearingLoss,
        RisingHearingLoss,
        TroughShapedHearingLoss,
        PeakedHearingLoss,
        BilaterallyAsymmetric,
        BilaterallySymmetric,
        Other,
    }
}
