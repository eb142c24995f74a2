namespace ShelbyConfigData
{
    /// <summary>
    /// Settings of the audiometer itself: bone transducer, free field, time and date display,
    /// patient response buttons, symbol set and printing.
    /// </summary>
    public class DeviceSettingsType
    {
        public BoneType BoneDefault { get; set; }

        public DeviceSettingsTypeFreeField FreeField { get; set; }

        public bool AssistantMonitorIsToggle { get; set; }

        public bool Is24HourTime { get; set; }

        public DateFormatType DateFormat { get; set; }

        public PatientResponseType NumberOfPatientResponse { get; set; }

        public SymbolSetType SymbolSet { get; set; }

        public PrintType Print { get; set; }
    }
}
