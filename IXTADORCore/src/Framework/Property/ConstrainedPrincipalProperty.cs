using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// A readable/writable bridge to a property of an object.
    /// This abstract class allows for creation and control of properties in an object.
    /// When a property is specified, the user may then create instances of properties of the specified type as referenced by the property name.
    /// <see cref="PrincipalProperty{TPrincipal,TValue}"/>
    /// </summary>
    /// <typeparam name="TPrincipal">The type of the object containing the property. The object must be an instance of <see cref="INotifyPropertyChanged"/> since it raises an event when the underlying property changes.</typeparam>
    /// <typeparam name="TValue">The type of this property.</typeparam>
    /// <remarks>No property of a specific derivation will be created unless one of the appropriate factory classes descent on the type instance of this object.</remarks>
    public class ConstrainedPrincipalProperty<TPrincipal, TValue> : PrincipalProperty<TPrincipal, TValue>, IConstraint<TValue> where TPrincipal : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Every write to Value is verified against this wrapper.
        /// </summary>
        private readonly Constraint<TValue> constraint;

        /// <summary>
        /// Create a Property object using the specified property name, object and property.
        /// </summary>
        /// <param name="principalHolder">The instance object that supports raising the <see cref="INotifyPropertyChanged.PropertyChanged" /> event.</param>
        /// <param name="principalPropertyExpression">The lambda expression that identifies the name of the lambda that will be linked to the new instance. Supply a clone of this argument as the underlying object, if applicable.</param>
        /// <param name="masqueradeName">(Optional) The logical name for this property. This property must distinctly identify this object. When not supplied, the property name is used.</param>
        public ConstrainedPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<Func<TPrincipal, object>> principalPropertyExpression, string masqueradeName) : base(principalHolder, principalPropertyExpression, masqueradeName)
        {
            // Without a supplied constraint, a default Constraint is built, so the setter always
            // has something to verify against.
            constraint = new Constraint<TValue>();
        }

        /// <summary>
        /// Create a Property object using the specified property name, object and property.
        /// </summary>
        /// <param name="principalHolder">The instance object that supports raising the <see cref="INotifyPropertyChanged.PropertyChanged" /> event.</param>
        /// <param name="principalPropertyExpression">The lambda expression that identifies the name of the lambda that will be linked to the new instance. Supply a clone of this argument as the underlying object, if applicable.</param>
        /// <param name="masqueradeName">(Optional) The logical name for this property. This property must distinctly identify this object. When not supplied, the property name is used.</param>
        /// <param name="constraint">The constraint on the property.</param>
        public ConstrainedPrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<Func<TPrincipal, object>> principalPropertyExpression, string masqueradeName, IConstraint<TValue> constraint) : base(principalHolder, principalPropertyExpression, masqueradeName)
        {
            // The supplied constraint is wrapped, not used directly.
            this.constraint = new Constraint<TValue>(constraint);
        }
        /// <summary>
        /// Return a list of zero or more constraint violations. An empty list indicates that the value is valid.
        /// </summary>
        /// <param name="value">The value to be verified.</param>
        /// <returns>Return a list of zero or more constraint violations. An empty list indicates that the value is valid.</returns>
        public IEnumerable<Violation> Verify(TValue value)
        {
            // This is the same check the setter uses, so a caller can test a value without
            // catching an exception.
            return constraint.Verify(value);
        }
        /// <summary>
        /// The value of the property. This property must not be null.
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value was null.</exception>
       public override TValue Value
        {
            get => base.Value;
            set
            {
                // A value is verified before it is written. A null result means it passed. Any
                // other result is thrown as ConstraintException, and the principal keeps its old
                // value with no change event.
                var violations = constraint.Verify(value);
                if (violations != null)
                {
                    throw new ConstraintException(violations);
                }
                base.Value = value;
            }
        }

    }
}
