/*
 * Folder-picker dialog with a settable and readable folder path.
 */
namespace ValbeLia.IxtadorCore.Services
{
    public interface IFolderBrowseDialogService : IDialogService
    {
        string FolderPath { get; set; }
    }
}
