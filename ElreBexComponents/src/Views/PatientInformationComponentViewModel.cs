/*
 * Builds the list of patient fields that a report component shows, in the order and with the
 * visibility the configuration sets. The constructor turns each configured ordered option into a
 * view-model property and subscribes to that option's change events. GetValueProvider picks each
 * property's value source from the option's name. The properties sit behind a collection view that
 * sorts by position and hides items that are not visible, and any option change refreshes that
 * view. Dispose unhooks the same options, disposes the holder and the properties, and disposes the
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
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Views
{
    public class PatientInformationComponentViewModel : ReportComponentViewModel
    {
        #region Member Variables

        /// <summary>
        /// Backing list for the view in patientInformationProperties. Dispose disposes and clears
        /// it.
        /// </summary>
        private ObservableCollection<IViewModelConfigurationProperty>
            patientInformationPropertiesCollection;

        private ICollectionView patientInformationProperties;
        /// <summary>
        /// Holds the patient that every value provider built in GetValueProvider reads from.
        /// </summary>
        private readonly PrincipalHolder<Patient> patientHolder;
        private PatientInformationConfiguration patientInfoConfiguration;

        #endregion Member Variables

        #region Constructor

        public PatientInformationComponentViewModel( IReportComponentConfiguration componentConfiguration, PatientInformationConfiguration configuration, IDataProvider dataProvider )
            : base( componentConfiguration )
        {
            designMode = dataProvider.IsDesignTime;
            patientHolder = new PrincipalHolder<Patient>( dataProvider?.Patient );
            patientInfoConfiguration = configuration;


            // Each option's handler is attached here and detached in Dispose, which walks the same
            // OrderedOptions list, so that list must still hold these options at disposal.
            patientInformationPropertiesCollection = new ObservableCollection<IViewModelConfigurationProperty>( 
                    patientInfoConfiguration.PatientInformationOptions.OrderedOptions.Select( 
                        option =>
                            {
                                option.PropertyChanged += OnOptionPropertyChanged;
                                // The option's IsSelected value is passed as the property's
                                // starting selection state.
                                return new ViewModelConfigurationOrderedOptionProperty( option, GetValueProvider( option.Name ), option.IsSelected );
                            } 
                        ));

            // GetDefaultView returns the shared default view for this collection, so the sort and
            // filter set below apply to every binding that uses this collection's default view.
            patientInformationProperties = CollectionViewSource.GetDefaultView( patientInformationPropertiesCollection );
            patientInformationProperties.SortDescriptions.Add( new SortDescription( OrderedOption.PositionPropertyName, ListSortDirection.Ascending ) );
            // Items whose IsVisible is false are hidden. The filter runs again only when Refresh
            // is called, which OnOptionPropertyChanged does.
            patientInformationProperties.Filter = item => ( ( item as ViewModelConfigurationOptionProperty ).IsVisible );
        }

        #endregion Constructor

        #region Public Properties

        public ICollectionView PatientInformationProperties
        {
            get { return patientInformationProperties; }
        }

        #endregion Public Properties

        /// <summary>
        /// Always empty, so this component shows no header text.
        /// </summary>
        public string Header { get { return string.Empty; } }

        /// <summary>
        /// Maps an option name to a value provider. The empty-field name gets a default string
        /// provider. A recognised name gets a provider over the current patient with a formatting
        /// lambda. A name that matches no branch leaves valueFunc null, so the method returns null.
        /// </summary>
        private IPropertyValueProvider GetValueProvider( string propertyMoniker )
        {
            if ( propertyMoniker == PatientInformationOptions.EmptyPropertyName )
            {
                return new DefaultValueProvider<string>();
            }
            Func<Patient, object> valueFunc = null;
            if ( propertyMoniker == PatientInformationOptions.FirstNameLastNamePropertyName )
            {
                valueFunc = p => string.Format( "{0} {1}", p.FirstName, p.LastName );
            }
            else if ( propertyMoniker == PatientInformationOptions.LastNameFirstNamePropertyName )
            {
                // The lambda ignores its argument and formats from patientHolder.Principal through
                // LastNameFirstNameFormat.
                valueFunc = p => LastNameFirstNameFormat();
            }
            else if ( propertyMoniker == PatientInformationOptions.FirstNamePropertyName )
            {
                valueFunc = p => p.FirstName;
            }
            else if ( propertyMoniker == PatientInformationOptions.LastNamePropertyName )
            {
                valueFunc = p => p.LastName;
            }
            else if ( propertyMoniker == PatientInformationOptions.IdPropertyName )
            {
                valueFunc = p => p.Identifier;
            }
            else if ( propertyMoniker == PatientInformationOptions.GenderPropertyName )
            {
                valueFunc = p => p.Gender;
            }
            else if ( propertyMoniker == PatientInformationOptions.GenderAgePropertyName )
            {
                // Joins gender and formatted age with ", ", for example "F, " followed by the
                // FormatAge text.
                valueFunc = p => string.Format( "{0}, {1}", p.Gender, DateUtil.FormatAge( p.Birthdate ) );
            }
            else if ( propertyMoniker == PatientInformationOptions.BirthDatePropertyName )
            {
                valueFunc = p => DateUtil.FormatDatePart( p.Birthdate );
            }
            else if ( propertyMoniker == PatientInformationOptions.AgePropertyName )
            {
                valueFunc = p => DateUtil.FormatAge( p.Birthdate );
            }
            else if ( propertyMoniker == PatientInformationOptions.BirthdateAgePropertyName )
            {
                valueFunc = p => DateUtil.FormatDatePart( p.Birthdate ) + ", " + DateUtil.FormatAge( p.Birthdate );
            }
            else if ( propertyMoniker == PatientInformationOptions.Address1PropertyName )
            {
                valueFunc = p => p.Address1;
            }
            else if ( propertyMoniker == PatientInformationOptions.Address2PropertyName )
            {
                valueFunc = p => p.Address2;
            }
            else if ( propertyMoniker == PatientInformationOptions.CityPropertyName )
            {
                valueFunc = p => p.City;
            }
            else if ( propertyMoniker == PatientInformationOptions.StatePropertyName )
            {
                valueFunc = p => p.State;
            }
            else if ( propertyMoniker == PatientInformationOptions.ZipeCodePropertyName )
            {
                valueFunc = p => p.ZipCode;
            }
            else if ( propertyMoniker == PatientInformationOptions.CityStateZipCodePropertyName )
            {
                // For example, City "Springfield", State "IL" and ZipCode "62701" give
                // "Springfield, IL 62701". Empty parts still leave their separators.
                valueFunc = p => p.City + ", " + p.State + " " + p.ZipCode;
            }
            else if ( propertyMoniker == PatientInformationOptions.CountryPropertyName )
            {
                valueFunc = p => p.Country;
            }
            else if ( propertyMoniker == PatientInformationOptions.PhoneNumberPropertyName )
            {
                valueFunc = p => p.PhoneNumber;
            }
            else if ( propertyMoniker == PatientInformationOptions.EmailPropertyName )
            {
                valueFunc = p => p.Email;
            }

            if ( valueFunc != null )
            {
                // The provider captures patientHolder.Principal as it is at the time of this call.
                return new PrincipalValueProvider<Patient>( patientHolder.Principal ) { ValueFunc = valueFunc };
            }

            return null;
        }

        /// <summary>
        /// Gives "Last, First", or only the last name when the first name is null, empty or
        /// whitespace. For example, "Doe" and "Jane" give "Doe, Jane", while "Doe" and " " give
        /// "Doe".
        /// </summary>
        private string LastNameFirstNameFormat()
        {
            string propertyValue = string.Empty;
            if (string.IsNullOrWhiteSpace(patientHolder.Principal.FirstName))
            {
                propertyValue = string.Format("{0}", patientHolder.Principal.LastName);
            }
            else
            {
                propertyValue = string.Format("{0}, {1}", patientHolder.Principal.LastName,
                                                  patientHolder.Principal.FirstName);
            }
            return propertyValue; 
        }

        /// <summary>
        /// A change to any property of any option refreshes the whole view, which runs the sort and
        /// the visibility filter again.
        /// </summary>
        private void OnOptionPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            patientInformationProperties.Refresh();
        }

        /// <summary>
        /// Detaches the option handlers first, so a late option change cannot refresh a view that
        /// is being torn down.
        /// </summary>
        public override void Dispose()
        {
            foreach ( var pin in patientInfoConfiguration.PatientInformationOptions.OrderedOptions )
            {
                pin.PropertyChanged -= OnOptionPropertyChanged;
            }

            patientHolder.Dispose();

            // The foreach casts each item to IDisposable, so every item in the collection must
            // implement it.
            foreach ( System.IDisposable configProperty in patientInformationPropertiesCollection )
            {
                configProperty.Dispose();
            }

            patientInformationPropertiesCollection.Clear();
            patientInformationProperties?.SortDescriptions.Clear();
            // The configuration is disposed only at run time. In design mode it is left alone.
            if ( !designMode )
            {
                patientInfoConfiguration.Dispose();
            }
            patientInformationProperties = null;
            base.Dispose();
        }
    }
}
