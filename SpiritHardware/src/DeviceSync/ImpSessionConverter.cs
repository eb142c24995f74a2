/*
 * Reads a session element's TestType attribute. For tympanometry, reflex and ETF tests it returns
 * the element produced by the matching Measurement method, and for every other type it returns the
 * input unchanged.
 */
using System.Xml;
using ZALNERO.Common.XmlTools;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public static class ImpSessionConverter
    {
        /// <summary>
        /// Values are set explicitly, and 2 is not assigned to any member.
        /// </summary>
        public enum TestType
        {
            Undefined = -1,
            Tympanometry = 0,
            ReflexFixedIntensity = 1,
            ReflexGrowth = 3,
            ReflexDecay = 4,
            ReflexLatency = 5,
            Etf1 = 6,
            Etf2 = 7,
            Etf3 = 8,
            SweptProbeTone = 9,
            Pause = 10,
            WideBandTympanometry = 11,
            WideBandAbsorbance = 12,
            WideBandReflex = 13,
            WideBandPredictors = 14,
            WideBandResearchMode = 15,
        }

        public static XmlElement Convert(XmlElement input)
        {
            // Undefined is the fallback value given to GetAttribute, and it falls through to the
            // default branch.
            var type = input.GetAttribute<TestType>("TestType", TestType.Undefined);
            var measurement = new Measurement();
            switch (type)
            {
                case TestType.Tympanometry:
                    return measurement.DecryptMeasuremnt(type, input, true, 1, 1, 1, false);
                case TestType.ReflexGrowth:
                case TestType.ReflexFixedIntensity:
                    // All three reflex cases call DecryptReflexMeasuremnt with the same constants;
                    // only the type passed in differs.
                    return measurement.DecryptReflexMeasuremnt(type, input, 1000, 1);
                case TestType.ReflexDecay:
                    return measurement.DecryptReflexMeasuremnt(type, input, 1000, 1);
                case TestType.ReflexLatency:
                    return measurement.DecryptReflexMeasuremnt(type, input, 1000, 1);
                // Tympanometry and the ETF types share DecryptMeasuremnt and differ only in the
                // two flags: Etf2 passes false as the first flag, and Etf3 passes true as the
                // last.
                case TestType.Etf1:
                    return measurement.DecryptMeasuremnt(type, input, true, 1, 1, 1, false);
                case TestType.Etf2:
                    return measurement.DecryptMeasuremnt(type, input, false, 1, 1, 1, false);
                case TestType.Etf3:
                    return measurement.DecryptMeasuremnt(type, input, true, 1, 1, 1, true);
                // Every other type, Undefined included, returns the very element that was passed
                // in.
                default:
                    return input;
            }
        }
    }
}
