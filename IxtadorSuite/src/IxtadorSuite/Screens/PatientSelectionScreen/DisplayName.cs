namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    using ValbeLia.IxtadorCore.Domain.Model;

    /// <summary>
    /// How a patient is named on the OAE screener: the two configured identifiers.
    /// </summary>
    public class DisplayName : IDisplayName
    {
        public string Identifier1 { get; set; }

        public string Identifier2 { get; set; }

        public override string ToString() => ((Identifier1 ?? string.Empty) + " " + (Identifier2 ?? string.Empty)).Trim();
    }
}
