/*
 * Defines a closed set of tympanometry test views as static instances built on the Enumeration
 * base, each pairing an identifier string with a localized phrase from the resources, and marks
 * Diagnostic as the default.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
    using IxtadorCore.Framework;
    using IxtadorTympanometry.Domain.Model;
    using Properties;

    /// <summary>
    /// Enumeration for tympanometry test types.
    /// </summary>
    public class TympanometryTestViews : Enumeration<TympanometryTestViews>
    {
        public static readonly TympanometryTestViews Screening =
            new TympanometryTestViews("TympanometryScreening", Resources.TympanometryScreeningPhrase);

        public static readonly TympanometryTestViews Diagnostic =
            new TympanometryTestViews("Diagnostic", Resources.TympanogramPhrase);

        public static readonly TympanometryTestViews EtfIntact =
            new TympanometryTestViews("EtfIntact", Resources.ETFIntactPhrase);

        public static readonly TympanometryTestViews EtfPerforated =
            new TympanometryTestViews("EtfPerforated", Resources.ETFPerforatedPhrase);

        public static readonly TympanometryTestViews PatulousEtf =
            new TympanometryTestViews("PatulousETF", Resources.PatulousETFPhrase);

        /// <summary>
        /// Static field initializers run before this body, so Diagnostic is already constructed
        /// when it is assigned as the default.
        /// </summary>
        static TympanometryTestViews()
        {
            DefaultValue = Diagnostic;
        }

        /// <summary>
        /// Being private, only the instances declared above can exist.
        /// </summary>
        private TympanometryTestViews(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }

        public ProbeTone ProbeTone { get; }
    }
}
