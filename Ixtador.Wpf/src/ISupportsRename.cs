/*
 * Lets an implementer be told when renaming begins and when it ends.
 */
namespace Ixtador.Wpf
{
    public interface ISupportsRename
    {
        void BeginRenaming();

        void EndRenaming();
    }
}
