/*
 * View model for a report component that shows up to four user-defined fields of the current
 * session. On construction it turns each ordered option of the UserDefinedFieldsConfiguration into
 * a property object paired with a value provider. It then wraps these in a collection view sorted
 * by position and filtered to visible items. Each value provider finds the session field whose key
 * matches the configured label for field 1 to 4. A change to any option refreshes the view, and
 * Dispose unhooks those handlers, disposes the properties and, outside design mode, the
 * configuration.
 */
#region [Using Directives]

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using IDataProvider = ValbeLia.IxtadorCore.Domain.Model.IDataProvider;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

#endregion

namespace ValbeLia.ElreBex.Views
{
	public class UserDefinedFieldsComponentViewModel : ReportComponentViewModel
	{
		#region [Feature: Data]

		private ICollectionView userDefinedFieldsProperties;
		private ObservableCollection<IViewModelConfigurationProperty> userDefinedFields;

		private readonly PrincipalHolder<Session> sessionHolder;

		private readonly UserDefinedFieldsConfiguration configuration;

		#endregion

		#region [Feature: Lifecycle]

		public UserDefinedFieldsComponentViewModel(
			IReportComponentConfiguration componentConfiguration, 
			UserDefinedFieldsConfiguration configuration, 
			IDataProvider dataProvider) 
			: base(componentConfiguration)
		{
			// dataProvider must not be null here; designMode later decides in Dispose whether the
			// configuration is disposed.
			designMode = dataProvider.IsDesignTime;

			this.configuration = configuration;
			// The value functions below read sessionHolder.Principal each time they run rather
			// than their own parameter.
			sessionHolder = new PrincipalHolder<Session>(dataProvider?.Session);

			SetUserDefinedFields();
		}

		#endregion

		#region [Feature: Binding]

		public ICollectionView UserDefinedFieldsProperties
		{
			get
			{
				return userDefinedFieldsProperties;
			}
		}

		public string Header
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion
		
		#region [Feature: Property Creation]

		/// <summary>
		/// Maps an option name to a provider for one of the four fields; any other name returns
		/// null, and that option's property is built with a null provider.
		/// </summary>
		private IPropertyValueProvider GetValueProvider(string propertyMoniker)
		{
			if (propertyMoniker == UserDefinedFieldsOptions.Field1PropertyName)
			{
				return new PrincipalValueProvider<Session>(sessionHolder.Principal)
				{
					ValueFunc = p =>
					{
						// Example: if the label configured for Label1 has key K, the first session
						// field whose FieldKey equals K supplies the value; with no match the
						// result is an empty string. The label lookup is repeated on every
						// evaluation.
						var field = sessionHolder.Principal.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label1).FieldKey));
						return field == null ? string.Empty : field.Value;
					}
				};
			}

			if (propertyMoniker == UserDefinedFieldsOptions.Field2PropertyName)
			{
				return new PrincipalValueProvider<Session>(sessionHolder.Principal)
				{
					ValueFunc = p =>
					{
						// Same lookup as field 1, keyed by the label configured for Label2; fields
						// 3 and 4 below follow the same pattern.
						var field = sessionHolder.Principal.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label2).FieldKey));
						return field == null ? string.Empty : field.Value;
					}
				};
			}

			if (propertyMoniker == UserDefinedFieldsOptions.Field3PropertyName)
			{
				return new PrincipalValueProvider<Session>(sessionHolder.Principal)
				{
					ValueFunc = p =>
					{
						var field = sessionHolder.Principal.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label3).FieldKey));
						return field == null ? string.Empty : field.Value;
					}
				};
			}

			if (propertyMoniker == UserDefinedFieldsOptions.Field4PropertyName)
			{
				return new PrincipalValueProvider<Session>(sessionHolder.Principal)
				{
					ValueFunc = p =>
					{
						var field = sessionHolder.Principal.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label4).FieldKey));
						return field == null ? string.Empty : field.Value;
					}
				};
			}

			return null;
		}
		#endregion

		#region [Feature: Functionality]

		private void SetUserDefinedFields()
		{
			// The ObservableCollection constructor enumerates the Select once, so each option gets
			// exactly one handler subscription and one property.
			userDefinedFields = new ObservableCollection<IViewModelConfigurationProperty>(configuration.UserDefinedFieldsOptions.OrderedOptions.Select(option =>
			{
				option.PropertyChanged += OnOptionPropertyChanged;

				// Each property receives the option, its provider (possibly null) and the option's
				// IsSelected value at this moment.
				return new ViewModelConfigurationOrderedOptionProperty(option, GetValueProvider(option.Name), option.IsSelected);
			}));

			userDefinedFieldsProperties = CollectionViewSource.GetDefaultView(userDefinedFields);
			// Sorting on each option's Position property orders the fields; GetDefaultView returns
			// the default view for this collection.
			userDefinedFieldsProperties.SortDescriptions.Add(new SortDescription(OrderedOption.PositionPropertyName, ListSortDirection.Ascending));
			// The filter keeps items whose IsVisible is true, and it and the sort are applied
			// again on each Refresh.
			userDefinedFieldsProperties.Filter = item => (item as ViewModelConfigurationOptionProperty).IsVisible;
		}

		private void OnOptionPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Any property change on any option, not only position or visibility, re-runs the sort
			// and the filter.
			UserDefinedFieldsProperties.Refresh();
		}
		#endregion

		#region [Feature: Dispose]

		public override void Dispose()
		{
			// Removes the handlers added in SetUserDefinedFields, so the options no longer hold
			// references to this view model.
			foreach (var option in configuration.UserDefinedFieldsOptions.OrderedOptions)
			{
				option.PropertyChanged -= OnOptionPropertyChanged;
			}

			foreach (ViewModelConfigurationOptionProperty property in userDefinedFieldsProperties)
			{
				property.Dispose();
			}

			userDefinedFieldsProperties.SortDescriptions.Clear();

			// As in TextViewModel, the configuration is disposed only outside design mode.
			if (!designMode)
			{
				configuration.Dispose();
			}
			userDefinedFields.Clear();
			base.Dispose();
		}
		#endregion
	}
}
