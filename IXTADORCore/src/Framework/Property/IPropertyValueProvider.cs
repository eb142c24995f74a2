/*
 * Supplies an untyped value on request and signals when that value changes.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IPropertyValueProvider
    {
        event Action ValueChanged;
        Object ProvideValue();
    }
}
