/*
 * Marks an object whose selection state can be read and changed.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Framework
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
