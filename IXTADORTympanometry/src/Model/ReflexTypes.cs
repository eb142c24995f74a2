namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using IxtadorCore.Framework;

    /// <summary>
    /// This class contains the properties and methods for ReflextTypes that is used by the current application
    /// </summary>
    public sealed class ReflexTypes : Enumeration<ReflexTypes>
    {
        /// <summary>
        /// These are built with the moniker alone, with no display text passed. Threshold is the
        /// default value.
        /// </summary>
        public static readonly ReflexTypes Threshold = new ReflexTypes("Threshold");
        public static readonly ReflexTypes Growth = new ReflexTypes("Growth");
        public static readonly ReflexTypes Decay = new ReflexTypes("Decay");
        public static readonly ReflexTypes Latency = new ReflexTypes("Latency");
        

        /// <summary>
        /// Initializes static members of the <see cref="ReflexTypes"/> class.
        /// </summary>
        static ReflexTypes()
        {
            // Needs to be specified after initializing the static members or there would be null-reference exception that happens because of the initialization order
            DefaultValue = Threshold;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflexTypes"/> class.
        /// </summary>
        /// <param name="moniker">MONIKER for the ReflexTypes </param>
        private ReflexTypes(string moniker)
            : base(moniker)
        {
        }
    }
}
