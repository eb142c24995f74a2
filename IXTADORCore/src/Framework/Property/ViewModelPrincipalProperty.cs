using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// A specialization of the <see cref="PrincipalProperty{TPrincipal,TValue}"/> designed for view models.
    /// </summary>
    /// <typeparam name="TPrincipal">The type of the principal contents of the holder.</typeparam>
    /// <typeparam name="TValue">The specific type of the value held by this property.</typeparam>
    public class ViewModelPrincipalProperty<TPrincipal, TValue> : PrincipalProperty<TPrincipal, TValue> where TPrincipal : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Create a ViewModelPrincipalProperty object.
        /// </summary>
        /// <param name="principalHolder">The principal holder.</param>
        /// <param name="principalPropertyExpression">The name of the property in the principal that will be linked to the new instance.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The help topic associated with the property when specified.</param>
        /// <param name="valueChoices">A collection representing the list of values that may be chosen in a user interface.</param>
        public ViewModelPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<System.Func<TPrincipal, object>> principalPropertyExpression, string label, string toolTip, IEnumerable<TValue> valueChoices = null) : this(principalHolder, principalPropertyExpression, null, label, toolTip, valueChoices)
        {
        }

        /// <inheritdoc cref="ViewModelPrincipalProperty(ValbeLia.IxtadorCore.Framework.Property.IPrincipalHolder{TPrincipal},System.Linq.Expressions.Expression{System.Func{TPrincipal,object}},string,string,string,System.Collections.Generic.IEnumerable{TValue})"/>
        /// <param name="alias">The name of the property in the clone that will be linked to the new instance.</param>
        public ViewModelPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<System.Func<TPrincipal, object>> principalPropertyExpression, string alias, string label, string toolTip, IEnumerable<TValue> valueChoices = null) : base(principalHolder, principalPropertyExpression, alias)
        {
            // Label and toolTip are mandatory. valueChoices may be null and is stored as the given
            // reference, so ValueChoices reflects later changes to that sequence. The shorter
            // constructor passes a null alias.
            this.label = ArgumentUtil.VerifyMandatoryArgument(label, "label");
            this.toolTip = ArgumentUtil.VerifyMandatoryArgument(toolTip, "toolTip");
            this.valueChoices = valueChoices;
        }

        /// <summary>
        /// The label of the property.
        /// </summary>
        public string Label => label;

        /// <summary>
        /// The help topic associated with the property when specified.
        /// </summary>
        public string ToolTip => toolTip;

        /// <summary>
        /// A collection representing the list of values that may be chosen in a user interface.
        /// </summary>
        public IEnumerable<TValue> ValueChoices => valueChoices;
        private readonly IEnumerable<TValue> valueChoices;
        private readonly string label;
        private readonly string toolTip;
    }
}
