namespace ValbeLia.IxtadorSuiteCore.Services
{
    using ValbeLia.IxtadorCore.Services;

    /// <summary>
    /// Lets the user choose a patient and session. ForceSelectMode opens the chooser in its
    /// selection-only layout.
    /// </summary>
    public interface IPatientSelectionService : IDialogService
    {
        bool ForceSelectMode { get; set; }
    }
}
