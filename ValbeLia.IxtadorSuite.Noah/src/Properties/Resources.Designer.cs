namespace ValbeLia.IxtadorSuite.Noah.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the Noah module's warnings and the descriptions of the
    ///   actions it saves; the texts are in Resources.resx beside it.
    /// </summary>
    internal static class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ValbeLia.IxtadorSuite.Noah.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Noah module is already active..
        /// </summary>
        internal static string NoahModuleIsActive => ResourceManager.GetString("NoahModuleIsActive");
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to launch: no Noah patient is selected..
        /// </summary>
        internal static string UnableToLaunchPhrase => ResourceManager.GetString("UnableToLaunchPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Clinical.
        /// </summary>
        internal static string ClinicalPhrase => ResourceManager.GetString("ClinicalPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Session.
        /// </summary>
        internal static string SessionPhrase => ResourceManager.GetString("SessionPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Audiometry.
        /// </summary>
        internal static string AudiometryPhrase => ResourceManager.GetString("AudiometryPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Audiogram metadata.
        /// </summary>
        internal static string AudiogramMetadataPhrase => ResourceManager.GetString("AudiogramMetadataPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanometry left.
        /// </summary>
        internal static string TympanometryLeftPhrase => ResourceManager.GetString("TympanometryLeftPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanometry right.
        /// </summary>
        internal static string TympanometryRightPhrase => ResourceManager.GetString("TympanometryRightPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to OAE TE left.
        /// </summary>
        internal static string OaeTELeftPhrase => ResourceManager.GetString("OaeTELeftPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to OAE TE right.
        /// </summary>
        internal static string OaeTERightPhrase => ResourceManager.GetString("OaeTERightPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to OAE DP left.
        /// </summary>
        internal static string OaeDPLeftPhrase => ResourceManager.GetString("OaeDPLeftPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to OAE DP right.
        /// </summary>
        internal static string OaeDPRightPhrase => ResourceManager.GetString("OaeDPRightPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Otoscopy left.
        /// </summary>
        internal static string OtoscopyLeftPhrase => ResourceManager.GetString("OtoscopyLeftPhrase");
        
        /// <summary>
        ///   Looks up a localized string similar to Otoscopy right.
        /// </summary>
        internal static string OtoscopyRightPhrase => ResourceManager.GetString("OtoscopyRightPhrase");
    }
}
