namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    ///     Symbol sets
    /// </summary>
    public class SymbolSets : Framework.Enumeration<SymbolSets>
    {
        /// <summary>
        ///     The usa
        /// </summary>
        public static readonly SymbolSets USA = new SymbolSets("USA", Properties.Resources.UsaPhrase);

        /// <summary>
        ///     The australia
        /// </summary>
        public static readonly SymbolSets Australia = new SymbolSets("Australia", Properties.Resources.AustraliaPhrase);

        /// <summary>
        ///     The china
        /// </summary>
        public static readonly SymbolSets China = new SymbolSets("China", Properties.Resources.ChinaPhrase);

        /// <summary>
        ///     The hong kong
        /// </summary>
        public static readonly SymbolSets HongKong = new SymbolSets("HongKong", Properties.Resources.HongKongPhrase);

        /// <summary>
        ///     The United Kingdom
        /// </summary>
        public static readonly SymbolSets UK = new SymbolSets("UK", Properties.Resources.UkPhrase);

        /// <summary>
        ///     The Israel
        /// </summary>
        public static readonly SymbolSets Israel = new SymbolSets("Israel", Properties.Resources.IsraelPhrase);

        /// <summary>
        ///     Initializes the <see cref="SymbolSets" /> class.
        /// </summary>
        static SymbolSets()
        {
            // USA is the fallback symbol set. The static fields above are initialized before this
            // constructor body runs, so DefaultValue never points at an unset field.
            DefaultValue = USA;
        }

        /// <summary>
        ///     Prevents a default instance of the <see cref="SymbolSets" /> class from being created.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="linguaFranca">The lingua franca.</param>
        private SymbolSets(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
