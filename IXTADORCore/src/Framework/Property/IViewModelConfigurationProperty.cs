/*
 * A disposable configuration entry exposing visibility, a display label and an untyped value.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IViewModelConfigurationProperty : IDisposable
    {
        bool IsVisible { get; } 
        string Label { get; } 
        Object Value { get; } 
    }
}
