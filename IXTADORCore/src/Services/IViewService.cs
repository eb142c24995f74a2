/*
 * Views the document found at the given path.
 */
namespace ValbeLia.IxtadorCore.Services
{
    public interface IViewService
    {
        void View(string path);
    }
}
