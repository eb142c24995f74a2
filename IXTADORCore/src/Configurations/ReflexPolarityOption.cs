using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    ///     Indicates which option the reflex polarity should be displayed in on the results screen.
    /// </summary>
    public sealed class ReflexPolarityOption : Enumeration<ReflexPolarityOption>
    {
        /// <summary>
        /// The downward option
        /// </summary>
        public static readonly ReflexPolarityOption Downward = new ReflexPolarityOption(
            "Downward",
            Properties.Resources.DownwardOption);

        /// <summary>
        /// The upward option
        /// </summary>
        public static readonly ReflexPolarityOption Upward = new ReflexPolarityOption(
            "Upward",
            Properties.Resources.UpwardOption);

        /// <summary>
        /// Initializes the <see cref="ReflexPolarityOption"/> class.
        /// </summary>
        static ReflexPolarityOption()
        {
            // Polarity is displayed downward unless configured otherwise.
            DefaultValue = Downward;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ReflexPolarityOption"/> class from being created.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="linguaFranca">The lingua franca.</param>
        private ReflexPolarityOption(string moniker, string linguaFranca)
          : base(moniker, linguaFranca)
        {
        }
    }
}
