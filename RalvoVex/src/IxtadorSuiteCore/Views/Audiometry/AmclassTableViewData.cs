/*
 * Turns an audiogram classification into display strings for one table row. Each part that is
 * present is converted to text; any missing part keeps its default. A null classification
 * therefore gives the default ear with empty severity, classification and site-of-lesion text.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry {
    public class AmclassTableViewData {
        public AmclassTableViewData(AmclassAudiogramClassification amclassClassification) {
            EarSide = Enumeration<Ear>.DefaultValue;
            SeverityString = string.Empty;
            ClassificationString = string.Empty;
            SiteOfLesionString = string.Empty;

            if (amclassClassification != null) {
                if (amclassClassification.EarSide != null) EarSide = amclassClassification.EarSide;
                if (amclassClassification.Severity != null) SeverityString = amclassClassification.Severity.ToString();
                if (amclassClassification.Classification != null) {
                    // A classification equal to Other is shown as blank text rather than by its
                    // name.
                    ClassificationString = amclassClassification.Classification.Equals(AmtasHearingClassification.Other) ? string.Empty : amclassClassification.Classification.ToString();
                }
                if (amclassClassification.SiteOfLesion != null) SiteOfLesionString = amclassClassification.SiteOfLesion.ToString();
                if (amclassClassification.BilateralSymmetry != null) BilateralSymmetryString = amclassClassification.BilateralSymmetry.ToString();
            }
        }

        public Ear EarSide { get; set; }
        /// <summary>
        /// Computed from EarSide on every read, so it follows any later assignment to EarSide.
        /// </summary>
        public string EarString { get { return EarSide.ToString(); } }

        public string SeverityString { get; set; }
        public string ClassificationString { get; set; }
        public string SiteOfLesionString { get; set; }
        public string BilateralSymmetryString { get; set; }
    }
}
