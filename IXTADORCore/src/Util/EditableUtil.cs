/*
 * Null-tolerant check: a null editable counts as not editable.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Util;

public static class EditableUtil
{
    public static bool IsEditable(this IEditable editable)
    {
        return editable is { IsEditable: true };
    }
}
