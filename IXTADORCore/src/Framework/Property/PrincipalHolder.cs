/*
 * Holds a replaceable principal and passes on its change notifications. The holder subscribes to
 * whichever principal it holds and forwards every notification from it to
 * PrincipalsPropertiesChanged. It also sends each notification, by property name, to the handlers
 * registered through Add and Remove. Replacing the principal raises the holder's own Principal
 * change, then an all-properties notification, then each registered per-name handler, so listeners
 * react as if every watched property had changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ValbeLia.IxtadorCore.Util;
using NLog;

namespace ValbeLia.IxtadorCore.Framework.Property
{
	public class PrincipalHolder<TPrincipal> : NotifyPropertyChanged, IPrincipalHolder<TPrincipal>
		where TPrincipal : class, INotifyPropertyChanged
	{
		private readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Maps a principal property name to the combined delegate of its handlers; Remove drops a
		/// key once its last handler is gone.
		/// </summary>
		private readonly Dictionary<string, PropertyChangedEventHandler> eventHandlerDictionary =
			new Dictionary<string, PropertyChangedEventHandler>();

		private readonly PropertyChangedEventArgs PrincipalPropertyChangedEventArgs =
			new PropertyChangedEventArgs(PrincipalPropertyName);

		private readonly PropertyChangedEventArgs PrincipalsPropertiesChangedEventArgs =
			new PropertyChangedEventArgs(string.Empty);

		/// <summary>
		/// Set by the static constructor, which runs before any instance exists, so the instance
		/// field initializer above can already read it.
		/// </summary>
		public static readonly string PrincipalPropertyName;
		private TPrincipal principal;

		public PrincipalHolder()
		{
		}

		public PrincipalHolder(TPrincipal principal)
		{
			this.principal = principal;
			if (this.principal != null)
			{
				this.principal.PropertyChanged += OnPrincipalPropertyChangedEvent;
			}
		}

		public virtual TPrincipal Principal
		{
			get => principal;

			set
			{
				// Reference comparison, since TPrincipal is a class; reassigning the same object
				// raises nothing.
				if (principal == value)
				{
					return;
				}

				if (principal != null)
				{
					principal.PropertyChanged -= OnPrincipalPropertyChangedEvent;
				}

				if (Logger.IsDebugEnabled)
				{
					Logger.Debug(string.Format("Principal changed from '{0}' to '{1}'.", principal, value));
				}

				principal = value;
				if (principal != null)
				{
					principal.PropertyChanged += OnPrincipalPropertyChangedEvent;
				}

				RaisePropertyChangedEvent(PrincipalPropertyChangedEventArgs);
				// raise all together
				PrincipalsPropertiesChanged?.Invoke(principal, PrincipalsPropertiesChangedEventArgs);
				if (principal == null)
				{
					return;
				}

				// Skipped for a null principal; otherwise each registered name gets a synthetic
				// event, e.g. handlers under "Name" run with PropertyName "Name" though the new
				// principal raised nothing.
				foreach (var eventHandler in eventHandlerDictionary)
				{
					// Note: a bit of a hack but seems to work. Its to simulate that all the properties on the new principal have changed.
					eventHandler.Value?.Invoke(principal, new PropertyChangedEventArgs(eventHandler.Key));
				}
			}
		}

		/// <summary>
		/// Every notification from the current principal reaches PrincipalsPropertiesChanged; only
		/// a non-null name with a registered entry also reaches that name's handlers.
		/// </summary>
		private void OnPrincipalPropertyChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// raise the specific principal property changed event handler.
			PrincipalsPropertiesChanged?.Invoke(source, propertyChangedEventArgs);

			// raise the specific changed event if it exists
			var propertyName = propertyChangedEventArgs.PropertyName;
			if (propertyName == null || !eventHandlerDictionary.ContainsKey(propertyName))
			{
				return;
			}

			eventHandlerDictionary[propertyName].Invoke(source, propertyChangedEventArgs);
		}

		public event PropertyChangedEventHandler PrincipalsPropertiesChanged;

		public void Add(
			Expression<Func<TPrincipal, object>> propertyExpression,
			PropertyChangedEventHandler propertyChangedEventHandler)
		{
			var propertyName = TypeUtil.GetPropertyName(propertyExpression);
			if (eventHandlerDictionary.ContainsKey(propertyName))
			{
				// Delegate.Combine appends, so several handlers can share one name and run in the
				// order they were added.
				eventHandlerDictionary[propertyName] = (PropertyChangedEventHandler)Delegate.Combine(
					eventHandlerDictionary[propertyName],
					propertyChangedEventHandler);
				return;
			}

			eventHandlerDictionary[propertyName] = propertyChangedEventHandler;
		}

		public void Remove(
			Expression<Func<TPrincipal, object>> propertyExpression,
			PropertyChangedEventHandler propertyChangedEventHandler)
		{
			var propertyName = TypeUtil.GetPropertyName(propertyExpression);
			if (eventHandlerDictionary.ContainsKey(propertyName))
			{
				eventHandlerDictionary[propertyName] = (PropertyChangedEventHandler)Delegate.Remove(
					eventHandlerDictionary[propertyName],
					propertyChangedEventHandler);
				if (eventHandlerDictionary[propertyName] == null)
				{
					eventHandlerDictionary.Remove(propertyName);
				}
			}
		}

		/// <summary>
		/// Builds the expression x =&gt; x.Principal by hand and names it through
		/// TypeUtil.GetPropertyName, the same routine Add and Remove use for their keys.
		/// </summary>
		static PrincipalHolder()
		{
			var parameterExpression = Expression.Parameter(typeof(PrincipalHolder<TPrincipal>), "x");
			MethodInfo principalProperty = typeof(PrincipalHolder<TPrincipal>).GetMethod("get_Principal");
			var principalPropertyExpression =
				TypeUtil.GetPropertyName<PrincipalHolder<TPrincipal>>(
					Expression.Lambda<Func<PrincipalHolder<TPrincipal>, object>>(
						Expression.Property(parameterExpression, principalProperty),
						parameterExpression));
			PrincipalPropertyName = principalPropertyExpression;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null
				|| GetType() != obj.GetType())
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			// Equal when of the same runtime type and holding the same principal reference, both
			// null included.
			return principal == ((PrincipalHolder<TPrincipal>)obj).principal;
		}

		public void Dispose()
		{
			if (principal != null)
			{
				principal.PropertyChanged -= OnPrincipalPropertyChangedEvent;
			}

			// ToList snapshots the entries because the loop writes into the dictionary; removing
			// each delegate from itself leaves null before Clear empties it.
			foreach (var key in eventHandlerDictionary.ToList())
			{
				eventHandlerDictionary[key.Key] = (PropertyChangedEventHandler)Delegate.Remove(eventHandlerDictionary[key.Key], key.Value);
			}

			eventHandlerDictionary.Clear();
		}
	}
}
