// Stand-in for the AT235 impedance-session decoder (the instrument's record format is not in the tree):
// each session element is handed on as the instrument sent it, as ImpSessionConverter.Convert does for
// the test types that it does not convert.
using System.Xml;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class Measurement
    {
        public XmlElement DecryptMeasuremnt(ImpSessionConverter.TestType type, XmlElement input, bool option1, int factor1, int factor2, int factor3, bool option2)
        {
            return input;
        }

        public XmlElement DecryptReflexMeasuremnt(ImpSessionConverter.TestType type, XmlElement input, int factor1, int factor2)
        {
            return input;
        }
    }
}
