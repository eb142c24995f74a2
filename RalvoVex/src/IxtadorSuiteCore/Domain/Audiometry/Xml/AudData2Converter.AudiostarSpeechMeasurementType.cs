/*
 * Lists the speech measurement kinds keyed on Audiostar, nested in the partial AudData2Converter
 * class, with Undefined as the zero default.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml {

    public static partial class AudData2Converter {

        #region Values keyed on Audiostar

        public enum AudiostarSpeechMeasurementType {
            Undefined,
            SRT,
            WRS,
            WRSS,
            WRSM,
            SRS,
            SRSA,
            SDT,
            UCL,
            MCL
        }

        #endregion Values keyed on Audiostar
    }
}
