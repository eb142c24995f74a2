/*
 * Computes a value with ValueFunc from one principal and raises ValueChanged whenever the
 * principal reports any property change, so consumers know to call ProvideValue again. A null
 * principal is accepted: it is simply not subscribed, though it is still passed to ValueFunc.
 * Dispose detaches the principal and clears ValueFunc, after which ProvideValue throws.
 */
using System;
using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class PrincipalValueProvider<TPrincipal> : IPropertyValueProvider, IDisposable where TPrincipal : INotifyPropertyChanged
    {
        private TPrincipal principal;
        
        public event Action ValueChanged;

        public Func<TPrincipal, object> ValueFunc { get; set; }

        public PrincipalValueProvider(TPrincipal principal)
        {
            this.principal = principal;
            if (this.principal != null)
                this.principal.PropertyChanged += OnPrincipleValueChanged;
        }

        public object ProvideValue()
        {
            return ValueFunc.Invoke(principal);
        }

        private void OnPrincipleValueChanged(object sender, PropertyChangedEventArgs args)
        {
            ValueChanged?.Invoke();
        }

        public void Dispose()
        {
            if (principal != null)
                principal.PropertyChanged -= OnPrincipleValueChanged;
            ValueFunc = null;
        }
    }
}
