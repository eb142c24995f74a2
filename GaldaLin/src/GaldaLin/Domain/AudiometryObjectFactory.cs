/*
 * Builds one shared registry that maps names to constructors for the audiometry model objects, so
 * that named input can be turned into the matching object. The registry is an ObjectFactory filled
 * once inside the nested helper's static constructor and returned by Instance as IObjectFactory.
 * Each entry passes its input d straight to one constructor. Only the SpeechAudiometry entry
 * post-processes the result, through SpeechUtil.ToSpeech.
 */
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain
{
    public static class AudiometryObjectFactory
    {
        /// <summary>
        /// The explicit static constructor defers building the registry until Instance is first
        /// read, and the runtime runs it only once, so every caller gets the same fully populated
        /// factory.
        /// </summary>
        private static class SingletonHelper
        {
            /// <summary>
            /// This initializer runs before the static constructor body, so the factory exists,
            /// still empty, when the Add calls start.
            /// </summary>
            internal static readonly ObjectFactory instance = new ObjectFactory();

            static SingletonHelper()
            {
                // Keys are not always the class name: "TestDetail" yields SoundAudiometryDetail,
                // "Stenger" yields StengerTest and "QuickSIN" yields QuickSinTest. The "Frequency"
                // key equals the Moniker that Frequency.Serialize writes as the serializer name,
                // so renaming only one side breaks that pairing.
                instance.Add("SoundAudiometry", d => new SoundAudiometry(d));
                instance.Add("TestDetail", d => new SoundAudiometryDetail(d));
                instance.Add("Speech", d => new Speech(d));
                instance.Add("Stenger", d => new StengerTest(d));
                instance.Add("AcousticContrastThresholdTest", d => new AcousticContrastThresholdTest(d));
                instance.Add("QuickSIN", d => new QuickSinTest(d));
                instance.Add("QuickSinGroup", d => new QuickSinGroup(d));
                instance.Add("QuickSinMeasured", d => new QuickSinMeasured(d));
                instance.Add("QuickSinCalculated", d => new QuickSinCalculated(d));
                instance.Add("QuickSinEar", d => new QuickSinEar(d));
                instance.Add("BkbTest", d => new BkbTest(d));
                instance.Add("BkbGroup", d => new BkbGroup(d));
                instance.Add("BkbMeasured", d => new BkbMeasured(d));
                instance.Add("BkbCalculated", d => new BkbCalculated(d));
                instance.Add("BkbEar", d => new BkbEar(d));
                instance.Add("SpeechMeasure", d => new SpeechMeasure(d));
                instance.Add("SpeechPoint", d => new SpeechPoint(d));
                instance.Add("AudiometrySessionInfo", d => new AudiometrySessionInfo(d));
                instance.Add("SpeechCurvePoint", d => new SpeechCurvePoint(d));
                instance.Add("AudiometryClassification", d => new AudiometryClassification(d));
                instance.Add("NoiseMonitoring", d => new NoiseMonitoring(d));

                // AMTAS
                instance.Add("AverageNoiseLevel", d => new AverageNoiseLevel(d));
                instance.Add("NoiseLimit", d => new NoiseLimit(d));
                instance.Add("ThresholdAlert", d => new ThresholdAlert(d));

                instance.Add("AmtasQcSummary", d => new AmtasQcSummary(d));
                instance.Add("AmtasPTA", d => new AmtasPTA(d));
                instance.Add("AmtasQcIndicators", d => new AmtasQcIndicators(d));
                instance.Add("AmtasQcPrediction", d => new AmtasQcPrediction(d));
                instance.Add("AmtasQcResponse", d => new AmtasQcResponse(d));
                instance.Add("AmclassAudiogramClassification", d => new AmclassAudiogramClassification(d));
                instance.Add("QcFailRate", d => new QcFailRate(d));
                instance.Add("QcFalseAlarmRate", d => new QcFalseAlarmRate(d));
                instance.Add("QcPredictionValue", d => new QcPredictionValue(d));
                instance.Add("QcRetestDiff", d => new QcRetestDiff(d));
                instance.Add("QcTimePerTrial", d => new QcTimePerTrial(d));
                instance.Add("PtaValue", d => new PtaValue(d));
                instance.Add("Frequency", d => new Frequency(d));
                instance.Add("QcAirBoneGap", d => new QcAirBoneGap(d));
                instance.Add("QcBoneAirGap", d => new QcBoneAirGap(d));
                instance.Add("QcMaskerAlertRate", d => new QcMaskerAlertRate(d));
                instance.Add("AmtasScreening", d => new AmtasScreening(d));
                instance.Add("AmtasScreeningResult", d => new AmtasScreeningResult(d));
                instance.Add("AmtasScreeningData", d => new AmtasScreeningData(d));
                // Unlike the other entries, this key returns what SpeechUtil.ToSpeech makes of a
                // new SpeechAudiometry, not the SpeechAudiometry itself.
                instance.Add("SpeechAudiometry", d => SpeechUtil.ToSpeech(new SpeechAudiometry(d)));
                instance.Add("SpeechAudiometryDetail", d => new SpeechAudiometryDetail(d));
            }
        }

        /// <summary>
        /// The first read of this property triggers SingletonHelper's static constructor, so even
        /// the first caller receives the complete registry.
        /// </summary>
        public static IObjectFactory Instance
        {
            get { return SingletonHelper.instance; }
        }
    }
}
