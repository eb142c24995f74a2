/*
 * File-name dialog whose file name, default extension, filter and selected filter index can be set
 * and read.
 */
namespace ValbeLia.IxtadorCore.Services
{
    public interface IFileNameDialogService : IDialogService
    {
        string FileName { get; set; }
        string DefaultExt { get; set; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
    }
}
