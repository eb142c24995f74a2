/*
 * Builds the Noah per-ear AMCLASS_Type from the suite classification entry for one ear, copying
 * its site of lesion and its configuration/severity choice.
 */
using System;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    public class SuiteToNoahAmclassTypeConverter {
        public static AMCLASS_Type Convert(
            IAudiometryClassification test, Ear ear) {
            // First throws InvalidOperationException when no entry has this EarSide, so the test
            // must hold a classification for the requested ear. If there are duplicates, the
            // earliest one wins.
            var ampltManualFormatAudiogramClassification = test.AmclassAudiogramClassifications.First(
                x => Equals(x.EarSide, ear));

            var noahAmclassType = new AMCLASS_Type();
            // SiteOfLesion is assigned only when it can be converted; otherwise it keeps whatever
            // value AMCLASS_Type's constructor gives it. ConfigurationSeverityChoice is always
            // assigned.
            if (SuiteToNoahSiteOfLesionConverter.CanConvertSiteOfLesion(
                ampltManualFormatAudiogramClassification.SiteOfLesion)) {
                noahAmclassType.SiteOfLesion =
                    SuiteToNoahSiteOfLesionConverter.Convert(
                        ampltManualFormatAudiogramClassification.SiteOfLesion);
            }

            noahAmclassType.ConfigurationSeverityChoice =
                SuiteToNoahConfigurationSeverityConverter.Convert(
                    ampltManualFormatAudiogramClassification.Classification,
                    ampltManualFormatAudiogramClassification.Severity);

            return noahAmclassType;
        }
    }
}
