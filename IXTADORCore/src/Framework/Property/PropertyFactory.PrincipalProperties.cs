/*
 * Creates principal-bound properties that all share one holder, and subscribes a common change
 * handler to each one as it is created. Each CreateProperty returns the new property through an
 * out parameter. The overloads differ in whether an alias is taken from a model expression,
 * whether the property is constrained, and which handler is attached.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	public class PropertyFactory<TModel, TPrincipal> : IDisposable
		where TModel : class, INotifyPropertyChanged
		where TPrincipal : class , INotifyPropertyChanged
	{
		private readonly PrincipalHolder<TPrincipal> principalHolder;
		private readonly PropertyChangedEventHandler propertyChangedEventHandler;

		public PropertyFactory(PrincipalHolder<TPrincipal> principalHolder,
								PropertyChangedEventHandler propertyChangedEventHandler)
		{
			this.propertyChangedEventHandler = propertyChangedEventHandler.VerifyMandatoryArgument(nameof(propertyChangedEventHandler));
			this.principalHolder = principalHolder;
		}

		public void CreateProperty<TValue>(Expression<Func<TPrincipal, object>> pExpression, Expression<Func<TModel, object>> mExpression, out PrincipalProperty<TPrincipal, TValue> property)
		{
			// The model expression only supplies the alias, so events from this property carry the
			// model's property name rather than the principal's.
			property = new PrincipalProperty<TPrincipal, TValue>(principalHolder, pExpression, TypeUtil.GetPropertyName(mExpression));
			property.PropertyChanged += propertyChangedEventHandler;
		}

		public void CreateProperty<TValue>(Expression<Func<TPrincipal, object>> pExpression, out PrincipalProperty<TPrincipal, TValue> property)
		{
			property = new PrincipalProperty<TPrincipal, TValue>(principalHolder, pExpression);
			property.PropertyChanged += propertyChangedEventHandler;
		}

		public void CreateProperty<TValue>(Expression<Func<TPrincipal, object>> pExpression, out PrincipalProperty<TPrincipal, TValue> property,
											PropertyChangedEventHandler specificPropertyChangedEventHandler)
		{
			// Attaches the caller's handler instead of the shared one.
			property = new PrincipalProperty<TPrincipal, TValue>(principalHolder, pExpression);
			property.PropertyChanged += specificPropertyChangedEventHandler;
		}

		public void CreateProperty<TValue>(Expression<Func<TPrincipal, object>> pExpression, Expression<Func<TModel, object>> mExpression, out ConstrainedPrincipalProperty<TPrincipal, TValue> property)
		{
			property = new ConstrainedPrincipalProperty<TPrincipal, TValue>(principalHolder, pExpression, TypeUtil.GetPropertyName(mExpression));
			property.PropertyChanged += propertyChangedEventHandler;
		}

		public void Dispose()
		{
			// Detaches the shared handler from the holder's own PropertyChanged event.
			if (principalHolder != null)
			{
				principalHolder.PropertyChanged -= propertyChangedEventHandler;
			}
		}
	}
}
