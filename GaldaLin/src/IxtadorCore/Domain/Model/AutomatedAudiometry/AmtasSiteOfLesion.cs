/*
 * Defines the site-of-lesion values as an Enumeration of six instances, each with a moniker and a
 * localized phrase from Resources, with None as the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public class  AmtasSiteOfLesion : Enumeration<AmtasSiteOfLesion>
    {
        /// <summary>
        /// Runs before first use of the type. None and Undefined are separate values, and Undefined
        /// is shown with the cannot-determine phrase.
        /// </summary>
        static AmtasSiteOfLesion()
        {
            None = new AmtasSiteOfLesion(
              "None", Resources.None);
            Undefined = new AmtasSiteOfLesion(
              "Undefined", Resources.CannotDetermine);
            Conductive = new AmtasSiteOfLesion(
              "Conductive", Resources.ConductivePhrase);
            Sensorineural = new AmtasSiteOfLesion(
              "Sensorineural", Resources.SensorineuralPhrase);
            Mixed = new AmtasSiteOfLesion(
              "Mixed", Resources.MixedPhrase);
            SensorineuralOrMixed = new AmtasSiteOfLesion(
              "SensorineuralOrMixed", Resources.SensorineuralOrMixedPhrase);

            // Set after None is constructed; placing it earlier would leave the default null.
            DefaultValue = None;
        }

        /// <summary>Construct from data.</summary>
        private AmtasSiteOfLesion(string moniker, string linguaFranca)
          : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// The class is not sealed, but its constructor is private, so no code outside this class
        /// can create values beyond these six.
        /// </summary>
        public static readonly AmtasSiteOfLesion None;
        public static readonly AmtasSiteOfLesion Undefined;
        public static readonly AmtasSiteOfLesion Conductive;
        public static readonly AmtasSiteOfLesion Sensorineural;
        public static readonly AmtasSiteOfLesion Mixed;
        public static readonly AmtasSiteOfLesion SensorineuralOrMixed;

    }
}
