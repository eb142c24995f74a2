namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Extension getters over the device settings and their print subsection.
    /// </summary>
    public static class DeviceSettingsQueries
    {
        #region Device Settings
        /// <summary>
        /// Get the device settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static DeviceSettingsType GetDeviceSettings(this IxtadorAudConfiguration config)
        {
            // Throws a configuration error when the configuration or its DeviceSettings node is
            // null, so the getters below can dereference the result.
            ProtocolErrorHandling.CheckError(config, config?.DeviceSettings, "DeviceSettingsType", true);
            return config?.DeviceSettings;
        }

        /// <summary>
        /// Get the bone type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static BoneType GetBoneType(this IxtadorAudConfiguration config)
        {
            // Returns the stored enum as is; when unset it is BC, the first member.
            return GetDeviceSettings(config).BoneDefault;
        }

        /// <summary>
        /// Get the freefield settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static DeviceSettingsTypeFreeField GetFreeField(this IxtadorAudConfiguration config)
        {
            return GetDeviceSettings(config)?.FreeField;
        }

        /// <summary>
        /// Get the freefield routing.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetFreeFieldRoutingDefault(this IxtadorAudConfiguration config)
        {
            // A missing FreeField node throws NullReferenceException here, while GetFreeField
            // returns null.
            return GetFreeField(config).FreeFieldRoutingDefault;
        }

        /// <summary>
        /// Is assistant monitor selection button a toggle.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsAssistantMonitorAToggleButton(this IxtadorAudConfiguration config)
        {
            return GetDeviceSettings(config).AssistantMonitorIsToggle;
        }

        /// <summary>
        /// Is the time 24 hours format?
        /// </summary>
        /// <param name="config"></param>
        public static bool Is24HourTime(this IxtadorAudConfiguration config)
        {
            return  GetDeviceSettings(config).Is24HourTime;
        }

        /// <summary>
        /// Get the data and time format
        /// </summary>
        /// <param name="config"></param>
        public static DateFormatType GetDataTimeFormat(this IxtadorAudConfiguration config)
        {
            return GetDeviceSettings(config).DateFormat;
        }

        /// <summary>
        /// Get the patient response type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static PatientResponseType GetPatientResponseType(this IxtadorAudConfiguration config)
        {
            // ValidateIt is called with throwException left false, so a Zero count only produces
            // an ignored return code and the value is still returned.
            ProtocolErrorHandling.ValidateIt(config,
                GetDeviceSettings(config).NumberOfPatientResponse == PatientResponseType.Zero,
                "PatientResponseType");

            return GetDeviceSettings(config).NumberOfPatientResponse;
        }

        /// <summary>
        /// Get the symbol set type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SymbolSetType GetSymbolSetType(this IxtadorAudConfiguration config)
        {
            return GetDeviceSettings(config).SymbolSet;
        }

        /// <summary>
        /// Get the print settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static PrintType GetPrintType(this IxtadorAudConfiguration config)
        {
            // Throws when the Print node is missing, which lets GetPrintLogo and GetPrintSettings
            // rely on a non-null PrintType.
            ProtocolErrorHandling.CheckError(config, GetDeviceSettings(config)?.Print, "PrintType", true);
            return GetDeviceSettings(config)?.Print;
        }

        /// <summary>
        /// Get printer logo
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static PrintLogoType GetPrintLogo(this IxtadorAudConfiguration config)
        {
            return GetPrintType(config)?.PrintLogo;
        }

        /// <summary>
        /// Get printer settings type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static PrinterSettingsType GetPrintSettings(this IxtadorAudConfiguration config)
        {
            return GetPrintType(config)?.PrinterSettings;
        }

        /// <summary>
        /// Get printer protocol.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static PrinterProtocolType GetPrinterProtocol(this IxtadorAudConfiguration config)
        {
            // A missing PrinterSettings node throws NullReferenceException here.
            return GetPrintSettings(config).Protocol;
        }

        #endregion
    
    }
}
