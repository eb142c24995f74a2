/*
 * A selectable option with a name, a display label and a tooltip.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework
{
    public interface IOption
    {
        bool IsSelected { get; }
        String Name { get; }
        String Label { get; }
        String ToolTip { get; }
    }
}
