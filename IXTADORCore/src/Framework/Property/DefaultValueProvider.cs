/*
 * Provides default(TType) on every call: null for reference types, and zero or false for value
 * types.
 */
namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class DefaultValueProvider<TType> : IPropertyValueProvider
    {
        public event System.Action ValueChanged;

        public object ProvideValue()
        {
            return default(TType);
        }
    }
}
