/*
 * Maps device-side enum values (signal output, gender, Stenger result) onto the suite's model
 * objects and finds automated-audiometry elements in a session XML tree. Each lookup first tries
 * the element name with no namespace, then the same local name under AudiostarXmlNamespace, so
 * documents written either way can be read. The mapping helpers leave their result null for any
 * value they have no case for, so callers must handle null.
 */
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Extensions;
using EvnoVik;
using ShelbyConfigData;
using SignalOutputType = ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalOutputType;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        /// <summary>
        /// The out value starts as null, and any enum value without a case below, such as an
        /// undefined numeric value, leaves it null.
        /// </summary>
        private static void ConvertToSuiteSignalOutput(SignalOutputTypeDevice signalOutputTypeDevice, out SignalOutputType type)
        {
            type = null;
            switch (signalOutputTypeDevice)
            {
                case SignalOutputTypeDevice.Unknown:
                    {
                        type = SignalOutputType.Unknown; break;
                    }
                case SignalOutputTypeDevice.NoSignalOutput:
                    {
                        type = SignalOutputType.NoSignalOutput; break;
                    }
                case SignalOutputTypeDevice.AirConductor:
                    {
                        type = SignalOutputType.AirConductor; break;
                    }
                case SignalOutputTypeDevice.BoneConductor:
                    {
                        type = SignalOutputType.BoneConductor; break;
                    }
                case SignalOutputTypeDevice.FreeField:
                    {
                        type = SignalOutputType.FreeField; break;
                    }
                // Stereo has no suite type of its own and becomes FreeField, so the suite model
                // cannot tell the two apart after conversion.
                case SignalOutputTypeDevice.Stereo:
                    {
                        type = SignalOutputType.FreeField; break;
                    }
                case SignalOutputTypeDevice.BoneConductorForehead:
                    {
                        type = SignalOutputType.BoneConductorForehead; break;
                    }
            }
        }

        /// <summary>
        /// Returns null for any GenderType value outside the four cases handled here.
        /// </summary>
        private static Gender ConvertToSuiteGender(GenderType shelbyGender)
        {
            Gender output = null;
            switch (shelbyGender)
            {
                case GenderType.Female:
                    {
                        output = Gender.Female;
                        break;
                    }
                case GenderType.Male:
                    {
                        output = Gender.Male;
                        break;
                    }
                case GenderType.Unknown:
                    {
                        output = Gender.Unknown;
                        break;
                    }
                case GenderType.Unspecified:
                    {
                        output = Gender.Unspecified;
                        break;
                    }
            }
            return output;
        }

        /// <summary>
        /// Plus maps to Positive and Minus to Negative, while False and any unlisted value return
        /// null, so a null result covers both "no Stenger effect" and unmapped input.
        /// </summary>
        private static Stenger ConvertToSuiteStenger(StengerType shelbyStengerType)
        {
            Stenger output = null;
            switch (shelbyStengerType)
            {
                case StengerType.Plus:
                    {
                        output = Stenger.Positive;
                        break;
                    }
                case StengerType.Minus:
                    {
                        output = Stenger.Negative;
                        break;
                    }
                case StengerType.False:
                    {
                        break;
                    }
            }

            return output;
        }

        /// <summary>
        /// True when the session element has a direct child named by AutomatedAudiometryMoniker in
        /// either namespace; deeper descendants are not searched.
        /// </summary>
        private static bool HasAutomatedAudiometry(XElement sessionElement)
        {
            return FindAutomatedAudiometryElement(sessionElement, AutomatedAudiometryMoniker) != null;
        }

        private static XElement FindAutomatedAudiometryElement(XElement searchElement, string elementName)
        {
            // Element yields the first matching direct child or null, and the null is what lets ??
            // fall through to the namespaced search.
            return FindAutomatedAudiometryXmlNamespaceElement(searchElement, elementName) ??
                    FindAudiostarXmlNamespaceElement(searchElement, elementName);
        }

        private static XElement FindAudiostarXmlNamespaceElement(XElement searchElement, string elementName)
        {
            return searchElement.Element(AudiostarXmlNamespace + elementName);
        }

        private static XElement FindAutomatedAudiometryXmlNamespaceElement(XElement searchElement, string elementName)
        {
            // A name given as a plain string has an empty namespace, so this matches only
            // unqualified elements.
            return searchElement.Element(elementName);
        }

        /// <summary>
        /// The two namespaces are never mixed: if any unqualified child matches, namespaced
        /// children with the same local name are ignored.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<XElement> GetAutomatedAudiometryElements(this XElement searchElement, string elementName)
        {
            System.Collections.Generic.IEnumerable<XElement> elements = null;
            elements = GetAutomatedAudiometryXmlNamespaceElements(searchElement, elementName);
            // The fallback runs when no unqualified child matches. Count walks the lazy sequence
            // once here, and the caller walks it again when iterating the result.
            if (elements == null || (elements != null && elements.Count() == 0))
            {
                elements = GetAudiostarXmlNamespaceElements(searchElement, elementName);
            }
            return elements;
        }

        private static System.Collections.Generic.IEnumerable<XElement> GetAudiostarXmlNamespaceElements(XElement searchElement, string elementName)
        {
            // Returns every direct child with this local name under AudiostarXmlNamespace, in
            // document order, or an empty sequence.
            return searchElement.Elements(AudiostarXmlNamespace + elementName);
        }

        private static System.Collections.Generic.IEnumerable<XElement> GetAutomatedAudiometryXmlNamespaceElements(XElement searchElement, string elementName)
        {
            return searchElement.Elements(elementName);
        }
    }
}
