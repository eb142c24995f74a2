/*
 * Maps each stored element name to a constructor that rebuilds the matching core type from an
 * IObjectSource, so a reader can look up the name it finds and get a live object back. The table
 * is built once, inside the nested holder's static constructor, and is exposed only as an
 * IObjectFactory. Every entry hands the source straight to the type's own IObjectSource
 * constructor, which then reads its version and values itself.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore
{
    /// <summary>
    /// Rebuilds the core types from stored data; each key is the element name the type is written
    /// under. The other parts' factories add this one to their own.
    /// </summary>
    public static class CoreObjectFactory
    {
        /// <summary>
        /// Touching this property is what first loads SingletonHelper; until then the table does
        /// not exist, and the runtime runs its static constructor only once even when several
        /// threads arrive together.
        /// </summary>
        public static IObjectFactory Instance => SingletonHelper.Instance;

        private static class SingletonHelper
        {
            internal static readonly ObjectFactory Instance;

            static SingletonHelper()
            {
                Instance = new ObjectFactory();
                Instance.Add(ShortText.ElementName, objectSource => new ShortText(objectSource));
                // Two element names lead to the same XyPair constructor, so data found under
                // either name comes back as an XyPair.
                Instance.Add(XyPair.Moniker, objectSource => new XyPair(objectSource));
                Instance.Add(XyPair.PeakPointMoniker, objectSource => new XyPair(objectSource));
                // Keyed by a literal string rather than by a constant on the type, unlike the
                // other entries.
                Instance.Add("ScaleRange", objectSource => new ScaleRange(objectSource));
                Instance.Add(Hertz.Moniker, objectSource => new Hertz(objectSource));
                Instance.Add(FieldLabel.Moniker, objectSource => new FieldLabel(objectSource));
                Instance.Add(UserDefinedFieldLabel.Moniker, objectSource => new UserDefinedFieldLabel(objectSource));
                Instance.Add(UserDefinedFieldData.Moniker, objectSource => new UserDefinedFieldData(objectSource));
                Instance.Add(Option.Moniker, objectSource => new Option(objectSource));
                Instance.Add(OrderedOption.Moniker, objectSource => new OrderedOption(objectSource));
                Instance.Add(TextSettings.Moniker, objectSource => new TextSettings(objectSource));
                Instance.Add(MarginSettings.Moniker, objectSource => new MarginSettings(objectSource));
                Instance.Add(ConfigurationProperty.Moniker, objectSource => new ConfigurationProperty(objectSource));
                Instance.Add(Facility.Moniker, objectSource => new Facility(objectSource));
                Instance.Add(Patient.Moniker, objectSource => new Patient(objectSource));
                Instance.Add(Session.Moniker, objectSource => new Session(objectSource));
                Instance.Add(SpiritIIAudData.Moniker, objectSource => new SpiritIIAudData(objectSource));
                Instance.Add(GeneralSessionInfo.Moniker, objectSource => new GeneralSessionInfo(objectSource));
                Instance.Add(ClinicalSessionInfo.Moniker, objectSource => new ClinicalSessionInfo(objectSource));
            }
        }
    }
}
