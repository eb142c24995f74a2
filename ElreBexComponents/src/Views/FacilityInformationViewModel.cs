/*
 * Builds the list of facility detail rows that a report block shows, sorted and filtered in a
 * collection view. The constructor wraps each ordered option of the configuration in a row. Each
 * row gets a value provider that reads one field of the data provider's facility, or joins several
 * fields. It also subscribes to every option's PropertyChanged, so any option change refreshes the
 * view and re-applies the position sort and the visibility filter. Dispose undoes this in order:
 * it unsubscribes the same options, releases the facility holder and every row, and disposes the
 * configuration only outside design mode.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Views
{
    /// <summary>
    /// One row per facility detail that the options select, sorted by the option's position, with
    /// the value read from the data provider's facility.
    /// </summary>
    public class FacilityInformationViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Backing list of rows, one per ordered option in configuration order; the view sorts it
        /// without reordering it, and Dispose disposes and clears every row.
        /// </summary>
        private readonly ObservableCollection<IViewModelConfigurationProperty> facilityInformationPropertiesCollection;
        private readonly PrincipalHolder<Facility> facilityHolder;
        private readonly FacilityInformationConfiguration facilityInformationConfiguration;
        /// <summary>
        /// Not readonly because Dispose sets it to null after clearing its sort.
        /// </summary>
        private ICollectionView facilityInformationProperties;

        public FacilityInformationViewModel(IReportComponentConfiguration componentConfiguration, FacilityInformationConfiguration configuration, IDataProvider dataProvider)
            : base(componentConfiguration)
        {
            // Decides in Dispose whether the shared configuration is disposed too.
            designMode = dataProvider.IsDesignTime;
            facilityHolder = new PrincipalHolder<Facility>(dataProvider.Facility);
            facilityInformationConfiguration = configuration;

            facilityInformationPropertiesCollection = new ObservableCollection<IViewModelConfigurationProperty>(
                configuration.FacilityOptions.OrderedOptions.Select(option =>
                {
                    // Each handler added here must be removed in Dispose from the same
                    // OrderedOptions, or the options would keep this view model alive.
                    option.PropertyChanged += OnOptionPropertyChanged;
                    // GetValueProvider returns null for a name it does not know, so such a row is
                    // built without a value provider.
                    return new ViewModelConfigurationOrderedOptionProperty(option, GetValueProvider(option.Name), option.IsSelected);
                }));

            // Sort and filter are set on the default view, so the bound UI sees them while the
            // collection itself keeps configuration order.
            facilityInformationProperties = CollectionViewSource.GetDefaultView(facilityInformationPropertiesCollection);
            // Ascending by position: options at positions 2, 0 and 1 are shown in the order 0, 1,
            // 2.
            facilityInformationProperties.SortDescriptions.Add(new SortDescription(OrderedOption.PositionPropertyName, ListSortDirection.Ascending));
            // Rows whose IsVisible is false stay in the collection but are hidden from the view.
            facilityInformationProperties.Filter = item => ((ViewModelConfigurationOptionProperty)item).IsVisible;
        }

        public ICollectionView FacilityInformationProperties => facilityInformationProperties;

        public string Header => string.Empty;

        /// <summary>
        /// Maps an option name to a value provider: the empty-row name gets a default string
        /// provider, each known field name gets a function over the shared facility, and any other
        /// name gets null.
        /// </summary>
        private IPropertyValueProvider GetValueProvider(string propertyMoniker)
        {
            if (propertyMoniker == FacilityOptions.EmptyPropertyName)
            {
                return new DefaultValueProvider<string>();
            }

            Func<Facility, object> valueFunc = null;
            if (propertyMoniker == FacilityOptions.NamePropertyName) valueFunc = f => f.Name;
            else if (propertyMoniker == FacilityOptions.Address1PropertyName) valueFunc = f => f.Address1;
            else if (propertyMoniker == FacilityOptions.Address2PropertyName) valueFunc = f => f.Address2;
            else if (propertyMoniker == FacilityOptions.CityStateZipPropertyName) valueFunc = f => f.City + ", " + f.State + " " + f.Zip;
            else if (propertyMoniker == FacilityOptions.CityStateZipCountryPropertyName) valueFunc = f => f.City + ", " + f.State + " " + f.Zip + ", " + f.Country;
            else if (propertyMoniker == FacilityOptions.CityPropertyName) valueFunc = f => f.City;
            else if (propertyMoniker == FacilityOptions.StatePropertyName) valueFunc = f => f.State;
            else if (propertyMoniker == FacilityOptions.ZipPropertyName) valueFunc = f => f.Zip;
            else if (propertyMoniker == FacilityOptions.CountryPropertyName) valueFunc = f => f.Country;
            else if (propertyMoniker == FacilityOptions.UrlPropertyName) valueFunc = f => f.Url;
            else if (propertyMoniker == FacilityOptions.EmailPropertyName) valueFunc = f => f.Email;
            else if (propertyMoniker == FacilityOptions.PhonePropertyName) valueFunc = f => f.Phone;
            else if (propertyMoniker == FacilityOptions.FaxPropertyName) valueFunc = f => f.Fax;

            // All providers read the one facility held by facilityHolder, so they show the same
            // facility.
            return valueFunc == null ? null : new PrincipalValueProvider<Facility>(facilityHolder.Principal) { ValueFunc = valueFunc };
        }

        private void OnOptionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A changed option can change a row's visibility or position, which the view only
            // re-evaluates on Refresh.
            facilityInformationProperties.Refresh();
        }

        public override void Dispose()
        {
            // Unsubscribes before anything is disposed, so no change event reaches a view that is
            // being torn down.
            foreach (var option in facilityInformationConfiguration.FacilityOptions.OrderedOptions)
            {
                option.PropertyChanged -= OnOptionPropertyChanged;
            }

            facilityHolder.Dispose();
            // Every row is cast to IDisposable, so each row type placed in the collection must
            // implement it.
            foreach (IDisposable property in facilityInformationPropertiesCollection)
            {
                property.Dispose();
            }

            facilityInformationPropertiesCollection.Clear();
            facilityInformationProperties?.SortDescriptions.Clear();
            // In design mode the configuration is left undisposed; at run time this view model
            // disposes it.
            if (!designMode)
            {
                facilityInformationConfiguration.Dispose();
            }

            facilityInformationProperties = null;
            base.Dispose();
        }
    }
}
