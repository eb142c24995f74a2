/*
 * Holds the editable contact details of one facility for the configuration screen, backed by a
 * Facility object fetched from the FacilityUtil singleton. The constructor loads that facility and
 * builds one ViewModelProperty per field through a shared property factory. Each property is
 * labelled from Resources or from ConfigurableFieldLabels. Edits stay in the properties until Save
 * copies all eleven values back onto the facility and hands it to SaveFacility. Whenever
 * FacilityUtil raises FacilityUpdated, Refresh swaps in a freshly fetched facility and overwrites
 * every property value. Dispose unhooks that handler and disposes the factory and the facility.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;

namespace ValbeLia.IxtadorSuite.ConfigurationScreen
{
    /// <summary>
    /// The View Model for the facility details.
    /// </summary>
    public class FacilityViewModel : ViewModel
    {
        #region Static Fields

        /// <summary>
        /// These names come from lambda expressions passed to TypeUtil.GetPropertyName rather than
        /// from string literals, so they follow the matching C# property. Each one is handed to
        /// CreateProperty as the key for its field.
        /// </summary>
        public static readonly string NamePropertyName = GetPropertyName(x => x.Name);

        public static readonly string Address1PropertyName = GetPropertyName(x => x.Address1);

        public static readonly string Address2PropertyName = GetPropertyName(x => x.Address2);

        public static readonly string CityPropertyName = GetPropertyName(x => x.City);

        public static readonly string StatePropertyName = GetPropertyName(x => x.State);

        public static readonly string ZipPropertyName = GetPropertyName(x => x.Zip);

        public static readonly string CountryPropertyName = GetPropertyName(x => x.Country);

        public static readonly string UrlPropertyName = GetPropertyName(x => x.Url);

        public static readonly string EmailPropertyName = GetPropertyName(x => x.Email);

        public static readonly string PhonePropertyName = GetPropertyName(x => x.Phone);

        public static readonly string FaxPropertyName = GetPropertyName(x => x.Fax);

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// These back the eleven fields. Each is assigned once, through the out parameter of
        /// CreateProperty in the constructor, which is why they can be readonly.
        /// </summary>
        private readonly ViewModelProperty<string> nameProperty;

        private readonly ViewModelProperty<string> address1Property;
        
        private readonly ViewModelProperty<string> address2Property;

        private readonly ViewModelProperty<string> cityProperty;

        private readonly ViewModelProperty<string> stateProperty;

        private readonly ViewModelProperty<string> zipProperty;

        private readonly ViewModelProperty<string> countryProperty;

        private readonly ViewModelProperty<string> urlProperty;

        private readonly ViewModelProperty<string> emailProperty;

        private readonly ViewModelProperty<string> phoneProperty;

        private readonly ViewModelProperty<string> faxProperty;

        /// <summary>
        /// The facility instance this view model owns. Refresh disposes and replaces it, Dispose
        /// disposes it, and Save writes into it in place.
        /// </summary>
        private Facility facility;

        /// <summary>
        /// Builds every field property and is disposed together with this view model.
        /// </summary>
        private ViewModelPropertyFactory<FacilityViewModel> propertyFactory;

        #endregion Fields

        /// <summary>
        /// Instantiates a FacilityViewModel using the stored facility.
        /// </summary>
        public FacilityViewModel()
        {
            // Hooks Refresh so that updates signalled through FacilityUtil flow back into these
            // fields. While subscribed, the singleton's event holds a reference to this instance,
            // until Dispose removes it.
            FacilityUtil.Instance.FacilityUpdated += Refresh;
            facility = FacilityUtil.Instance.GetFacility();
            // The factory receives this view model's OnPropertyChangedEvent, which gives the
            // properties it creates a way to report changes through this view model.
            propertyFactory = new ViewModelPropertyFactory<FacilityViewModel>(OnPropertyChangedEvent);

            // Name takes its label and tooltip from the resource file, while every field below
            // asks ConfigurableFieldLabels for its caption and tooltip. Each property starts from
            // the loaded facility's value.
            propertyFactory.CreateProperty(NamePropertyName, Resources.NamePhrase, Resources.NameToolTip, out nameProperty, facility.Name );
             
            FieldLabel address1FieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Address1);
            propertyFactory.CreateProperty(Address1PropertyName, address1FieldLabel.Label, address1FieldLabel.ToolTip, out address1Property, facility.Address1);
            
            FieldLabel address2FieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Address2);
            propertyFactory.CreateProperty(Address2PropertyName, address2FieldLabel.Label, address2FieldLabel.ToolTip, out address2Property, facility.Address2);
            
            FieldLabel cityFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.City);
            propertyFactory.CreateProperty(CityPropertyName, cityFieldLabel.Label, cityFieldLabel.ToolTip, out cityProperty, facility.City);

            FieldLabel stateFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.State);
            propertyFactory.CreateProperty(StatePropertyName, stateFieldLabel.Label, stateFieldLabel.ToolTip, out stateProperty, facility.State);
            
            FieldLabel zipFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.ZIP);
            propertyFactory.CreateProperty(ZipPropertyName, zipFieldLabel.Label, zipFieldLabel.ToolTip, out zipProperty, facility.Zip);
            
            FieldLabel countryFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Country);
            propertyFactory.CreateProperty(CountryPropertyName, countryFieldLabel.Label, countryFieldLabel.ToolTip, out countryProperty, facility.Country);
            
            FieldLabel urlFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.WebAddress);
            propertyFactory.CreateProperty(UrlPropertyName, urlFieldLabel.Label, urlFieldLabel.ToolTip, out urlProperty, facility.Url);
            
            FieldLabel emailFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.EmailAddress);
            propertyFactory.CreateProperty(EmailPropertyName, emailFieldLabel.Label, emailFieldLabel.ToolTip, out emailProperty, facility.Email);
            
            FieldLabel phoneFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.PhoneNumber);
            propertyFactory.CreateProperty(PhonePropertyName, phoneFieldLabel.Label, phoneFieldLabel.ToolTip, out phoneProperty, facility.Phone);
           
            FieldLabel faxFieldLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Fax);
            propertyFactory.CreateProperty(FaxPropertyName, faxFieldLabel.Label, faxFieldLabel.ToolTip, out faxProperty, facility.Fax);
        }

        #region Properties

        /// <summary>
        /// Name field.
        /// </summary>
        public string Name 
        { 
            // Unlike the other fields, Name is exposed as a plain string that reads and writes the
            // underlying property's Value rather than as the ViewModelProperty object.
            get 
            {
                return nameProperty.Value;
            } 
            set
            {
                nameProperty.Value = value;
            }
        }


        /// <summary>
        /// First address line of the facility.
        /// </summary>
        public ViewModelProperty<string> Address1
        {
            // Returns the property object itself rather than its string, so callers work with the
            // ViewModelProperty. The getters below do the same.
            get
            {
                return address1Property;
            }
        }

        /// <summary>
        /// Second address line of the facility.
        /// </summary>
        public ViewModelProperty<string> Address2
        {
            get
            {
                return address2Property;
            }
        }

        /// <summary>
        /// City of the facility.
        /// </summary>
        public ViewModelProperty<string> City
        {
            get
            {
                return cityProperty;
            }
        }

        /// <summary>
        /// State of the facility.
        /// </summary>
        public ViewModelProperty<string> State
        {
            get
            {
                return stateProperty;
            }
        }

        /// <summary>
        /// Zip code of the facility.
        /// </summary>
        public ViewModelProperty<string> Zip
        {
            get
            {
                return zipProperty;
            }
        }

        /// <summary>
        /// Country of the facility.
        /// </summary>
        public ViewModelProperty<string> Country
        {
            get
            {
                return countryProperty;
            }
        }

        /// <summary>
        /// Url of the facility.
        /// </summary>
        public ViewModelProperty<string> Url
        {
            get
            {
                return urlProperty;
            }
        }

        /// <summary>
        /// Email of the facility.
        /// </summary>
        public ViewModelProperty<string> Email
        {
            get
            {
                return emailProperty;
            }
        }

        /// <summary>
        /// Phone number of the facility.
        /// </summary>
        public ViewModelProperty<string> Phone
        {
            get
            {
                return phoneProperty;
            }
        }

        /// <summary>
        /// Fax number of the facility.
        /// </summary>
        public ViewModelProperty<string> Fax
        {
            get
            {
                return faxProperty;
            }
        }
        #endregion Properties

        /// <summary>
        /// Saves the current values to the facility.
        /// </summary>
        public void Save()
        {
            // Copies the current values field by field onto the held facility. No value is checked
            // here before it is assigned.
            facility.Name = nameProperty.Value;
            facility.Address1 = address1Property.Value;
            facility.Address2 = address2Property.Value;
            facility.City = cityProperty.Value;
            facility.State = stateProperty.Value;
            facility.Zip = zipProperty.Value;
            facility.Country = countryProperty.Value;
            facility.Url = urlProperty.Value;
            facility.Email = emailProperty.Value;
            facility.Phone = phoneProperty.Value;
            facility.Fax = faxProperty.Value;

            // Persisting is left to FacilityUtil, and the same facility object stays held
            // afterwards. If SaveFacility raises FacilityUpdated, Refresh then replaces that
            // object and reloads every field.
            FacilityUtil.Instance.SaveFacility(facility);
        }

        /// <summary>
        /// Runs on each FacilityUpdated event. It disposes the held facility before fetching the
        /// new one, so only one is held at a time, and any unsaved edits in the properties are
        /// overwritten.
        /// </summary>
        public void Refresh()
        {
            facility.Dispose();
            facility = FacilityUtil.Instance.GetFacility();

            // Values are reassigned in the same field order as the constructor. Labels and
            // tooltips are not read again here, only the data values.
            nameProperty.Value = facility.Name;
            address1Property.Value = facility.Address1;
            address2Property.Value = facility.Address2;
            cityProperty.Value = facility.City;
            stateProperty.Value = facility.State;
            zipProperty.Value = facility.Zip;
            countryProperty.Value = facility.Country;
            urlProperty.Value = facility.Url;
            emailProperty.Value = facility.Email;
            phoneProperty.Value = facility.Phone;
            faxProperty.Value = facility.Fax;
        }
        #region TypeSafePropertyName

        /// <summary>
        /// Gets the name of a property contained in the FacilityViewModel class
        /// </summary>
        /// <param name="propertyExpression">The property expression to get the property name from.</param>
        /// <returns>The property name as a string.</returns>
        private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<FacilityViewModel, object>> propertyExpression)
        {
            // Delegates to TypeUtil. The typed lambda makes the compiler check that the named
            // member exists on FacilityViewModel.
            return TypeUtil.GetPropertyName( propertyExpression );
        }

        #endregion TypeSafePropertyName

        #region IDisposable Members

        /// <summary>
        /// Tears down in this order: the base class, then the factory, then the FacilityUpdated
        /// handler, then the facility.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            // Unsubscribing stops later FacilityUpdated events from calling Refresh on this
            // disposed view model and drops the singleton's reference to it.
            FacilityUtil.Instance.FacilityUpdated -= Refresh;
            facility.Dispose();

        }
        #endregion
    }
}
