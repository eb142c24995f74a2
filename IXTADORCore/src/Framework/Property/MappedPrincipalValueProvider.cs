/*
 * Computes a value on demand by applying the Mapping function to one principal captured at
 * construction. Mapping must be set before ProvideValue is called, otherwise the invocation throws
 * a NullReferenceException.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class MappedPrincipalValueProvider<TPrincipal> : IPropertyValueProvider
    {
        private TPrincipal principal;

        public event Action ValueChanged;
        
        public Func<TPrincipal, object> Mapping { get; set; }

        public MappedPrincipalValueProvider(TPrincipal principal)
        {
            this.principal = principal;
        }

        public object ProvideValue()
        {
            return Mapping.Invoke(principal);
        }
    }
}
