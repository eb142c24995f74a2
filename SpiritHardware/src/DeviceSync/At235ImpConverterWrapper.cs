using System.Xml;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    /// <summary>
    /// Static wrapper for ImpSessionConverter.Convert.
    /// </summary>
    public static class At235ImpConverterWrapper
    {
        /// <summary>
        /// Converts XmlElement in At235 format to Spirit format if required.
        /// </summary>
        /// <param name="input">Input XmlElement.</param>
        public static XmlElement Convert(XmlElement input)
        {
            // A null input is passed back as null, and ImpSessionConverter.Convert is never called
            // with it.
            return input == null ? null : ImpSessionConverter.Convert(input);
        }
    }
}
