namespace ValbeLia.IxtadorSuiteCore.Xaml
{
    /// <summary>
    /// FileDialogType lists the file dialogs.
    /// </summary>
    public enum FileDialogType
    {
        /// <summary>
        /// File dialog used to save a PDF file.
        /// </summary>
        SAVE_PDF_FILE_DIALOG,

        /// <summary>
        /// File dialog used to open an image file.
        /// </summary>
        OPEN_IMAGE_FILE_DIALOG

    }
}
