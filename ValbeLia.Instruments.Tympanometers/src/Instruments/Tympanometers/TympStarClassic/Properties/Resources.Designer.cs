namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the messages the TympStar driver reports; the texts
    ///   are in Resources.resx beside it.
    /// </summary>
    internal static class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ValbeLia.Instruments.Tympanometers.TympStarClassic.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to A test is in progress on the TympStar..
        /// </summary>
        internal static string TympstarTestInProgressPhrase => ResourceManager.GetString("TympstarTestInProgressPhrase", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The TympStar is in a state in which it cannot send tests..
        /// </summary>
        internal static string TympStarStateErrorPhrase => ResourceManager.GetString("TympStarStateErrorPhrase", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The TympStar is in a mode in which it cannot send tests..
        /// </summary>
        internal static string TympStarModeErrorPhrase => ResourceManager.GetString("TympStarModeErrorPhrase", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The TympStar is in a mode and state in which it cannot send tests..
        /// </summary>
        internal static string TympStarModeStateErrorPhase => ResourceManager.GetString("TympStarModeStateErrorPhase", Culture);
    }
}
