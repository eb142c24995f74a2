/*
 * Prints the document found at the given path.
 */
namespace ValbeLia.IxtadorCore.Services
{
    public interface IPrintService
    {
        void Print(string path);
    }
}
