namespace ValbeLia.ObdeVo.Services
{
    /// <summary>
    /// Dialog that picks a folder.
    /// </summary>
    public interface IFolderBrowseDialogService : IDialogService
    {
        string FolderPath { get; set; }
    }
}
