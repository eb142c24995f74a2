/*
 * A disposable, named view-model property with a settable value, a label, a tooltip, and a
 * settable set of allowed choices.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IViewModelProperty<TValue> : IValueHolder<TValue>, IProperty, IDisposable
    {
        string Label { get; }
        string ToolTip { get; }

        IEnumerable<TValue> ValueChoices { get; set; }
    }
}
