/*
 * Defines the closed set of severity values for automated audiometry as an Enumeration, each
 * pairing a fixed moniker with a localized phrase from Resources. Single grades cover Normal,
 * Mild, Moderate, Severe and Profound. Paired values name one grade followed by a second, with
 * monikers joined by a hyphen, such as "Normal-Mild". Undetermined is the default.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
   /// <summary>
   /// Sealed and given a private constructor, so the twenty static fields below are the only
   /// instances that can exist.
   /// </summary>
   public sealed class AmtasSeverity : Enumeration<AmtasSeverity>
    {
        public static readonly AmtasSeverity Normal;
        public static readonly AmtasSeverity NormalMild;
        public static readonly AmtasSeverity NormalModerate;
        public static readonly AmtasSeverity NormalSevere;
        public static readonly AmtasSeverity Mild;
        public static readonly AmtasSeverity MildNormal;
        public static readonly AmtasSeverity MildModerate;
        public static readonly AmtasSeverity MildSevere;
        public static readonly AmtasSeverity Moderate;
        public static readonly AmtasSeverity ModerateMild;
        public static readonly AmtasSeverity ModerateNormal;
        public static readonly AmtasSeverity ModerateSevere;
        public static readonly AmtasSeverity Profound;
        public static readonly AmtasSeverity ProfoundSevere;
        public static readonly AmtasSeverity Severe;
        public static readonly AmtasSeverity SevereMild;
        public static readonly AmtasSeverity SevereModerate;
        public static readonly AmtasSeverity SevereNormal;
        public static readonly AmtasSeverity SevereProfound;
        public static readonly AmtasSeverity Undetermined;

        /// <summary>
        /// Runs once before the type is first used and fills every readonly field. Monikers are
        /// hyphenated while field names are not, so NormalMild carries "Normal-Mild", and any code
        /// comparing moniker text must use the hyphenated form.
        /// </summary>
        static AmtasSeverity()
        {
            Normal = new AmtasSeverity(
              "Normal", Resources.NormalSeverityPhrase);
            NormalMild = new AmtasSeverity(
              "Normal-Mild", Resources.NormalMildSeverityPhrase);
            NormalModerate = new AmtasSeverity(
              "Normal-Moderate", Resources.NormalModerateSeverityPhrase);
            NormalSevere = new AmtasSeverity(
              "Normal-Severe", Resources.NormalSevereSeverityPhrase);
            Mild = new AmtasSeverity(
              "Mild", Resources.MildSeveritySeverityPhrase);
            MildNormal = new AmtasSeverity(
              "Mild-Normal", Resources.MildNormalSeverityPhrase);
            MildModerate = new AmtasSeverity(
              "Mild-Moderate", Resources.MildModerateSeverityPhrase);
            MildSevere = new AmtasSeverity(
              "Mild-Severe", Resources.MildSevereSeverityPhrase);
            Moderate = new AmtasSeverity(
              "Moderate", Resources.ModerateSeverityPhrase);
            ModerateMild = new AmtasSeverity(
              "Moderate-Mild", Resources.ModerateMildSeverityPhrase);
            ModerateNormal = new AmtasSeverity(
              "Moderate-Normal", Resources.ModerateNormalSeverityPhrase);
            ModerateSevere = new AmtasSeverity(
              "Moderate-Severe", Resources.ModerateSevereSeverityPhrase);
            Profound = new AmtasSeverity(
              "Profound", Resources.ProfoundSeverityPhrase);
            ProfoundSevere = new AmtasSeverity(
              "Profound-Severe", Resources.ProfoundSevereSeverityPhrase);
            Severe = new AmtasSeverity(
              "Severe", Resources.SevereSeverityPhrase);
            SevereMild = new AmtasSeverity(
              "Severe-Mild", Resources.SevereMildSeverityPhrase);
            SevereModerate = new AmtasSeverity(
              "Severe-Moderate", Resources.SevereModerateSeverityPhrase);
            SevereNormal = new AmtasSeverity(
              "Severe-Normal", Resources.SevereNormalSeverityPhrase);
            SevereProfound = new AmtasSeverity(
              "Severe-Profound", Resources.SevereProfoundSeverityPhrase);
            Undetermined = new AmtasSeverity(
              "Undetermined", Resources.UndeterminedPhrase);
            // Assigned last so that Undetermined already exists; moving this line above its
            // construction would set the default to null.
            DefaultValue = Undetermined;
        }

        /// <summary>
        /// Hands the moniker and phrase to the base Enumeration unchanged.
        /// </summary>
        private AmtasSeverity(
          string moniker,
          string linguaFranca)
          : base(moniker, linguaFranca)
        {
        }
    }
}
