/*
 * Report component view model: offers tasks, reports changes, reacts to resizing, and ends design
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IReportComponentViewModel : IDisposable, IEndDesignMode
    {
        IEnumerable<IReportComponentTask> Tasks { get; }
        bool IsChanged();
        void OnResizeEnded(Size newSize);
    }
}
