using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Util;

public static class EditableUtil
{
    public static bool IsEditable(this IEditable editable)
    {
        // Null counts as not editable.
        return editable is { IsEditable: true };
    }
}
