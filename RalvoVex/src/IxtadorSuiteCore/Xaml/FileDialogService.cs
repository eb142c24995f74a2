using System.Windows.Markup;
using ValbeLia.IxtadorCore.Services;

namespace ValbeLia.IxtadorSuiteCore.Xaml
{
    /// <summary>
    /// A markup extension that provides a file name dialog service.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IFileNameDialogService))]
    public class FileDialogService : MarkupExtension
    {
        private readonly FileDialogType dialogType;

        /// <summary>
        /// The parameter is typed as object so XAML can pass a positional argument. Anything other
        /// than a FileDialogType leaves the field at its default enum value.
        /// </summary>
        public FileDialogService(object dialogType)
        {
            if (dialogType is FileDialogType)
            {
                this.dialogType = (FileDialogType) dialogType;
            }
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            switch (dialogType)
            {
                case FileDialogType.SAVE_PDF_FILE_DIALOG:
                    return FileNameDialogBuilder.CreateSavePdfFileDialog();

                // Every type other than SAVE_PDF_FILE_DIALOG, including the unset default, yields an open-image
                // dialog. Each ProvideValue call builds a new dialog.
                default:
                    return FileNameDialogBuilder.CreateOpenImageFileDialog();

            }
        }
    }
}
