/*
 * Converts a device signal output type into ConductionTypes through two overloads. Both give the
 * same results for bone, forehead bone, free field, no-output and unknown outputs, and fall back
 * to AC for unlisted values. They differ only for air conductors and insert phones. The bool
 * overload folds insert phones into AC unless forToneData is false. The TransducerType overload
 * always gives IP for inserts and turns an air conductor into HiFreqPhone when the transducer is
 * HFPhone.
 */
using System;

namespace EvnoVik
{
    public static class SignalOutputTypeDeviceExtention
    {
        /// <summary>
        /// Convert SignalOutputTypeDevice enum to ConductionTypes which is Dorrivo ToneData type
        /// forToneData flag meaning Insert is for TonalThreshold or SpeechThreshold
        /// </summary>
        public static ConductionTypes ToConductionTypes(this SignalOutputTypeDevice signalOutputType, bool forToneData = true) {
            var result = ConductionTypes.AC;
            switch (signalOutputType) {
                case SignalOutputTypeDevice.BoneConductor:
                    result = ConductionTypes.BC;
                    break;
                case SignalOutputTypeDevice.BoneConductorForehead:
                    result = ConductionTypes.BCForeHead;
                    break;
                case SignalOutputTypeDevice.FreeField:
                    result = ConductionTypes.FF;
                    break;
                // NoSignalOutput and Unknown both give None rather than the AC default.
                case SignalOutputTypeDevice.NoSignalOutput:
                    result = ConductionTypes.None;
                    break;
                case SignalOutputTypeDevice.Unknown:
                    result = ConductionTypes.None;
                    break;
                case SignalOutputTypeDevice.AirConductor:
                    result = ConductionTypes.AC;
                    break;
                case SignalOutputTypeDevice.InsertPhone:
                    // Example: InsertPhone with the default forToneData=true gives AC; passing
                    // false gives IP.
                    result = forToneData ? ConductionTypes.AC : ConductionTypes.IP;
                    break;
                default:
                    result = ConductionTypes.AC;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Takes the transducer into account instead of a data-kind flag.
        /// </summary>
        public static ConductionTypes ToConductionTypes(this SignalOutputTypeDevice signalOutputType, TransducerType tt) {
            var result = ConductionTypes.AC;
            switch (signalOutputType) {
                case SignalOutputTypeDevice.BoneConductor:
                    result = ConductionTypes.BC;
                    break;
                case SignalOutputTypeDevice.BoneConductorForehead:
                    result = ConductionTypes.BCForeHead;
                    break;
                case SignalOutputTypeDevice.FreeField:
                    result = ConductionTypes.FF;
                    break;
                case SignalOutputTypeDevice.NoSignalOutput:
                    result = ConductionTypes.None;
                    break;
                case SignalOutputTypeDevice.Unknown:
                    result = ConductionTypes.None;
                    break;
                case SignalOutputTypeDevice.AirConductor:
                    // Only the HFPhone transducer changes air conduction; any other TransducerType
                    // leaves AC.
                    result = tt == TransducerType.HFPhone ? ConductionTypes.HiFreqPhone : ConductionTypes.AC;
                    break;
                case SignalOutputTypeDevice.InsertPhone:
                    // Unlike the bool overload, insert phones give IP regardless of any flag.
                    result =  ConductionTypes.IP;
                    break;
                default:
                    result = ConductionTypes.AC;
                    break;
            }
            return result;
        }
    }
}
