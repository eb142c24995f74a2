/*
 * Reports whether components may resize or use dynamic layout, and is disposable.
 */
using System;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public interface ITemplateComponentContainer : IDisposable
    {
        bool CanComponentsResize { get; }

        bool CanComponentUseDynamicLayout();
    }
}
