/*
 * Exposes one property of a principal to a view through a two-way mapper: the principal stores
 * TMappedValue and the view reads and writes TValue. An inner PrincipalProperty, chosen by the
 * expression, follows the principal held by the holder. Its change events for that property are
 * forwarded unchanged, followed by an extra notification under a mapped property name when one was
 * given. Label, ToolTip and the mapper's keys as ValueChoices supply what a selection control
 * needs. Dispose releases the inner property and the mapper.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class MappedViewModelPrincipalProperty<TPrincipal, TValue, TMappedValue> : NotifyPropertyChanged, IDisposable
        where TPrincipal : class, INotifyPropertyChanged
    {
        private readonly Mapper<TValue, TMappedValue> mapper;
        private readonly PrincipalProperty<TPrincipal, TMappedValue> principalProperty;
        private readonly string mappedPropertyName;
        private readonly string label;
        private readonly string toolTip;

        /// <summary>
        /// This overload leaves mappedPropertyName null, so only the inner property's own change
        /// event is forwarded.
        /// </summary>
        public MappedViewModelPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder,
                                                Expression<Func<TPrincipal, object>> principalPropertyExpression,
                                                string label, string toolTip, Mapper<TValue, TMappedValue> mapper)
        {
            // The holder and the expression are checked but not stored; they are only handed to
            // the inner PrincipalProperty below.
            ArgumentUtil.VerifyMandatoryArgument(principalHolder, "principalHolder");
            ArgumentUtil.VerifyMandatoryArgument(principalPropertyExpression, "principalPropertyExpression");
            this.label = ArgumentUtil.VerifyMandatoryArgument(label, "label");
            this.toolTip = ArgumentUtil.VerifyMandatoryArgument(toolTip, "toolTip");
            this.mapper = ArgumentUtil.VerifyMandatoryArgument(mapper, "mapper");
            principalProperty = new PrincipalProperty<TPrincipal, TMappedValue>(principalHolder, principalPropertyExpression);
            principalProperty.PropertyChanged += OnPrincipalPropertyChanged;
        }

        public MappedViewModelPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder,
                                                Expression<Func<TPrincipal, object>> principalPropertyExpression,
                                                string mappedPropertyName, string label, string toolTip, 
                                                Mapper<TValue, TMappedValue> mapper)
        {
            ArgumentUtil.VerifyMandatoryArgument(principalHolder, "principalHolder");
            ArgumentUtil.VerifyMandatoryArgument(principalPropertyExpression, "principalPropertyExpression");
            this.mappedPropertyName = ArgumentUtil.VerifyMandatoryArgument(mappedPropertyName, "mappedPropertyName");
            this.label = ArgumentUtil.VerifyMandatoryArgument(label, "label");
            this.toolTip = ArgumentUtil.VerifyMandatoryArgument(toolTip, "toolTip");
            this.mapper = ArgumentUtil.VerifyMandatoryArgument(mapper, "mapper");
            // The inner property is typed by TMappedValue, the type the principal actually holds.
            principalProperty = new PrincipalProperty<TPrincipal, TMappedValue>(principalHolder, principalPropertyExpression);
            principalProperty.PropertyChanged += OnPrincipalPropertyChanged;
        }

        public TValue Value
        {
            // Reading maps the stored TMappedValue to a TValue, and writing maps it back before it
            // is stored on the principal.
            get { return mapper.Lookup(principalProperty.Value); }
            set { principalProperty.Value = mapper.Lookup(value); }
        }

        public TMappedValue MappedValue
        {
            // Round-trips the value: stored TMappedValue to TValue through Value, then back to
            // TMappedValue.
            get { return mapper.Lookup(Value); }
        }

        public bool IsEditable
        {
            get { return principalProperty.IsEditable; }
            set
            {
                principalProperty.IsEditable = value;
            }
        }

        public string Label { get { return label; } }

        public string ToolTip
        {
            get { return toolTip; }
        }

        public System.Collections.Generic.IEnumerable<TValue> ValueChoices { get { return mapper.Keys; } }

        private void OnPrincipalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only events for the tracked property name are passed on, and the original event args
            // are reused, so listeners see the inner property's name.
            if (e.PropertyName == principalProperty.Name)
            {
                RaisePropertyChangedEvent(e);
                // With a mapped name given, bindings to that second name are also told to refresh.
                if (!string.IsNullOrEmpty(mappedPropertyName))
                    RaisePropertyChangedEvent(mappedPropertyName);
            }
        }

        public void Dispose()
        {
            // The mapper is disposed here as well, so it must not be used by anything else after
            // this instance is disposed.
            principalProperty.Dispose();
            principalProperty.PropertyChanged -= OnPrincipalPropertyChanged;
            mapper.Dispose();
        }
    }
}
