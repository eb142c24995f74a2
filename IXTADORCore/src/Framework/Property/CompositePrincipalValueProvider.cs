/*
 * Computes a value on demand by passing two principal objects, captured at construction, to the
 * caller-supplied ValueFunc. ValueFunc must be assigned before ProvideValue is called, or the
 * invocation throws a NullReferenceException.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class CompositePrincipalValueProvider<TPrincipal1, TPrincipal2> : IPropertyValueProvider
    {
        private TPrincipal1 principal1;
        private TPrincipal2 principal2;

        public event Action ValueChanged;

        public Func<TPrincipal1, TPrincipal2, object> ValueFunc { get; set; }

        public CompositePrincipalValueProvider(TPrincipal1 principal1, TPrincipal2 principal2)
        {
            this.principal1 = principal1;
            this.principal2 = principal2;
        }

        public object ProvideValue()
        {
            return ValueFunc.Invoke(principal1, principal2);
        }
    }
}
