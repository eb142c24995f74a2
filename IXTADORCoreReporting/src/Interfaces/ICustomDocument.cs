/*
 * Declares a disposable document made of page blocks and custom layout blocks. It renders either
 * synchronously to a string, with an optional path, or asynchronously with page size, margins and
 * a callback.
 */
using System;
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Reports;

namespace ValbeLia.IxtadorCoreReporting.Interfaces {
    public interface ICustomDocument : IDisposable {
        void CreatePageBlock(Page page);

        void CreateCustomBlock(IDynamicLayoutProvider layoutProvider);

        void Add(PageBlock block);

        void Add(CustomLayoutBlock block);

        string Render(string path = null);

        void RenderAsync(Size pageSize, MarginSettings marginSettings, Action callback);
    }
}
