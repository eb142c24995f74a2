/*
 * Exposes one property of a holder's current principal as a standalone value that raises change
 * notifications. Reads and writes go through reflection to the principal; while the holder has no
 * principal, the value lives in a local surrogate instead. The instance watches the holder so it
 * can re-bind when the principal is replaced. It also watches the principal, so changes to the
 * bound property are raised again under Name, which is the alias when one is given. Dispose
 * detaches both subscriptions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	public class PrincipalProperty<TPrincipal, TValue> : NotifyPropertyChanged, IEditable, IDisposable
		where TPrincipal : class, INotifyPropertyChanged
	{
		public const string IsEditablePropertyName = "IsEditable";
		private static readonly PropertyChangedEventArgs IsEditableChangedEventArgs = new PropertyChangedEventArgs(IsEditablePropertyName);

		private readonly string alias;
		private readonly IPrincipalHolder<TPrincipal> principalHolder;
		private readonly PropertyInfo propertyInfo;
		private PropertyChangedEventArgs propertyChangedEventArgs;
		private bool isEditable;
		private TPrincipal principal;
		private TValue principalValueSurrogate;

		public PrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<Func<TPrincipal, object>> principalPropertyExpression) : this(principalHolder, principalPropertyExpression, null)
		{
		}

		public PrincipalProperty(IPrincipalHolder<TPrincipal> principalHolder, Expression<Func<TPrincipal, object>> principalPropertyExpression, string alias)
		{
			principalHolder.VerifyMandatoryArgument("principalHolder");
			principalPropertyExpression.VerifyMandatoryArgument("principalPropertyExpression");
			isEditable = true;
			var principalPropertyName = TypeUtil.GetPropertyName(principalPropertyExpression);
			var principalType = typeof (TPrincipal);
			// Public properties of the class are searched first, then each implemented interface
			// in GetInterfaces order, stopping at the first that declares the name.
			this.propertyInfo = principalType.GetProperty(principalPropertyName);
			if (this.propertyInfo == null)
			{
				// Try from an interface
				Type[] interfaces = principalType.GetInterfaces();
				foreach (var type in interfaces)
				{
					var propertyInfo = type.GetProperty(principalPropertyName);
					if (propertyInfo != null)
					{
						this.propertyInfo = propertyInfo;
						break;
					}
				}
			}

			if (this.propertyInfo == null)
			{
				throw new FrameworkException("Failed to find property info for principal property '" + principalPropertyName + "'.");
			}

			this.alias = alias;
			this.principalHolder = principalHolder;
			// Any change notification from the holder is handled as a principal swap, whatever
			// property it names.
			this.principalHolder.PropertyChanged += OnPrincipalChangedEvent;
			principal = principalHolder.Principal;
			if (principal != null)
			{
				principal.PropertyChanged += OnPrincipalPropertyChangedEvent;
			}
		}

		/// <summary>
		/// Used as the PropertyName of raised events, so an alias lets listeners see a model-level
		/// name instead of the principal's.
		/// </summary>
		public virtual string Name => alias ?? propertyInfo.Name;

		public virtual TValue Value
		{
			get
			{
				return principal != null
							? (TValue)propertyInfo.GetValue(principal, null)
							: principalValueSurrogate;
			}
			set
			{
				if (!IsEditable)
				{
					return;
				}

				// With no principal, the surrogate takes the value and an event is raised only if
				// it actually differs.
				if (principal == null)
				{
					TValue oldValue = principalValueSurrogate;
					principalValueSurrogate = value;
					if (!Equals(oldValue, principalValueSurrogate))
					{
						RaisePropertyChangedEvent();
					}

					return;
				}

				// No event is raised here; notification comes back through the principal's own
				// PropertyChanged, if it raises one for this property.
				propertyInfo.SetValue(principal, value, null);
			}
		}

		public bool IsEditable
		{
			get => isEditable;

			set
			{
				if (isEditable == value)
				{
					return;
				}

				isEditable = value;
				RaisePropertyChangedEvent(IsEditableChangedEventArgs);
			}
		}

		private void RaisePropertyChangedEvent()
		{
			if (propertyChangedEventArgs == null)
			{
				// Intentional lazy init, since some properties may never raise their property changed event.
				propertyChangedEventArgs = new PropertyChangedEventArgs(Name);
			}

			RaisePropertyChangedEvent(propertyChangedEventArgs);
		}

		private void OnPrincipalPropertyChangedEvent(object source, PropertyChangedEventArgs _propertyChangedEventArgs)
		{
			// Matches on the principal's real property name, not the alias, then raises the event
			// again under Name.
			if (propertyInfo.Name.Equals(_propertyChangedEventArgs.PropertyName))
			{
				RaisePropertyChangedEvent();
			}
		}

		private void OnPrincipalChangedEvent(object source, PropertyChangedEventArgs _propertyChangedEventArgs)
		{
			if (principal != null)
			{
				principal.PropertyChanged -= OnPrincipalPropertyChangedEvent;
			}

			principal = principalHolder.Principal;
			if (principal != null)
			{
				principal.PropertyChanged += OnPrincipalPropertyChangedEvent;
			}

			// Discards any surrogate value set while no principal was held, so it never carries
			// over to a newly bound principal.
			principalValueSurrogate = default(TValue);
			RaisePropertyChangedEvent();
		}

		public void Dispose()
		{
			principalHolder.PropertyChanged -= OnPrincipalChangedEvent;
			if (principalHolder.Principal != null)
			{
				principalHolder.Principal.PropertyChanged -= OnPrincipalPropertyChangedEvent;
			}
		}
	}
}
