/*
 * Holds the facility-detail options as fourteen OrderedOption values, each kept in a Property
 * created by one PropertyFactory. Every public constructor turns its source into a value chooser
 * for the private constructor: the built-in defaults, a copy of another instance, or saved data.
 * That constructor creates the properties and replaces any missing option with its default. It
 * then sets the labels from the resources, and only after that builds the options list that both
 * Options and OrderedOptions return. Dispose releases the base first and then the property
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    /// <summary>
    /// Which facility details the Facility Information block prints, one OrderedOption per detail.
    /// By default the name, the two address lines, city/state/zip and the phone number are on,
    /// ordered 1 to 5; every other detail is off with order -1.
    /// </summary>
    public class FacilityOptions : OrderedOptionsBase, IFacilityOptions
    {
        /// <summary>
        /// Static initializers run before any instance is built, so Defaults and the private
        /// constructor always find these names set. Each name is taken from its property expression
        /// and is both the key the property is created under and the name its default option
        /// carries.
        /// </summary>
        public static readonly string NamePropertyName = GetPropertyName(x => x.Name);
        public static readonly string Address1PropertyName = GetPropertyName(x => x.Address1);
        public static readonly string Address2PropertyName = GetPropertyName(x => x.Address2);
        public static readonly string CityStateZipPropertyName = GetPropertyName(x => x.CityStateZip);
        public static readonly string CityStateZipCountryPropertyName = GetPropertyName(x => x.CityStateZipCountry);
        public static readonly string CityPropertyName = GetPropertyName(x => x.City);
        public static readonly string StatePropertyName = GetPropertyName(x => x.State);
        public static readonly string ZipPropertyName = GetPropertyName(x => x.Zip);
        public static readonly string CountryPropertyName = GetPropertyName(x => x.Country);
        public static readonly string UrlPropertyName = GetPropertyName(x => x.Url);
        public static readonly string EmailPropertyName = GetPropertyName(x => x.Email);
        public static readonly string PhonePropertyName = GetPropertyName(x => x.Phone);
        public static readonly string FaxPropertyName = GetPropertyName(x => x.Fax);
        public static readonly string EmptyPropertyName = GetPropertyName(x => x.Empty);

        /// <summary>
        /// Creates every Property below and is disposed in Dispose.
        /// </summary>
        private readonly PropertyFactory<OrderedOption> propertyFactory;
        private readonly Property<OrderedOption> nameProperty;
        private readonly Property<OrderedOption> address1Property;
        private readonly Property<OrderedOption> address2Property;
        private readonly Property<OrderedOption> cityStateZipProperty;
        private readonly Property<OrderedOption> cityStateZipCountryProperty;
        private readonly Property<OrderedOption> cityProperty;
        private readonly Property<OrderedOption> stateProperty;
        private readonly Property<OrderedOption> zipProperty;
        private readonly Property<OrderedOption> countryProperty;
        private readonly Property<OrderedOption> urlProperty;
        private readonly Property<OrderedOption> emailProperty;
        private readonly Property<OrderedOption> phoneProperty;
        private readonly Property<OrderedOption> faxProperty;
        private readonly Property<OrderedOption> emptyProperty;

        /// <summary>
        /// Defaults() builds a fresh set of options on each call, so two default instances never
        /// share an OrderedOption.
        /// </summary>
        public FacilityOptions()
            : this(new DelegateValueChooser<IFacilityOptions>(Defaults()))
        {
        }

        /// <summary>
        /// Each option goes through new OrderedOption, so the copy holds its own option objects
        /// rather than other's. Every option of other is read here, so none may be null at that
        /// point.
        /// </summary>
        public FacilityOptions(FacilityOptions other)
            : this(new DelegateValueChooser<IFacilityOptions>(
                new Initializer
                {
                    Name = new OrderedOption(other.Name),
                    Address1 = new OrderedOption(other.Address1),
                    Address2 = new OrderedOption(other.Address2),
                    CityStateZip = new OrderedOption(other.CityStateZip),
                    CityStateZipCountry = new OrderedOption(other.CityStateZipCountry),
                    City = new OrderedOption(other.City),
                    State = new OrderedOption(other.State),
                    Zip = new OrderedOption(other.Zip),
                    Country = new OrderedOption(other.Country),
                    Url = new OrderedOption(other.Url),
                    Email = new OrderedOption(other.Email),
                    Phone = new OrderedOption(other.Phone),
                    Fax = new OrderedOption(other.Fax),
                    Empty = new OrderedOption(other.Empty)
                }))
        {
        }

        /// <summary>
        /// Details missing from the saved data get their defaults.
        /// </summary>
        public FacilityOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IFacilityOptions>(objectSource))
        {
        }

        private FacilityOptions(IValueChooser<IFacilityOptions> initialValueChooser)
        {
            var optionType = typeof(OrderedOption);
            propertyFactory = new PropertyFactory<OrderedOption>();
            // Each property starts from the value the chooser picks for it. Any property whose
            // chosen value is null is filled in by CheckMissingOptions below.
            propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.ChooseSerializable(x => x.Name, optionType));
            propertyFactory.CreateProperty(Address1PropertyName, out address1Property, initialValueChooser.ChooseSerializable(x => x.Address1, optionType));
            propertyFactory.CreateProperty(Address2PropertyName, out address2Property, initialValueChooser.ChooseSerializable(x => x.Address2, optionType));
            propertyFactory.CreateProperty(CityStateZipPropertyName, out cityStateZipProperty, initialValueChooser.ChooseSerializable(x => x.CityStateZip, optionType));
            propertyFactory.CreateProperty(CityStateZipCountryPropertyName, out cityStateZipCountryProperty, initialValueChooser.ChooseSerializable(x => x.CityStateZipCountry, optionType));
            propertyFactory.CreateProperty(CityPropertyName, out cityProperty, initialValueChooser.ChooseSerializable(x => x.City, optionType));
            propertyFactory.CreateProperty(StatePropertyName, out stateProperty, initialValueChooser.ChooseSerializable(x => x.State, optionType));
            propertyFactory.CreateProperty(ZipPropertyName, out zipProperty, initialValueChooser.ChooseSerializable(x => x.Zip, optionType));
            propertyFactory.CreateProperty(CountryPropertyName, out countryProperty, initialValueChooser.ChooseSerializable(x => x.Country, optionType));
            propertyFactory.CreateProperty(UrlPropertyName, out urlProperty, initialValueChooser.ChooseSerializable(x => x.Url, optionType));
            propertyFactory.CreateProperty(EmailPropertyName, out emailProperty, initialValueChooser.ChooseSerializable(x => x.Email, optionType));
            propertyFactory.CreateProperty(PhonePropertyName, out phoneProperty, initialValueChooser.ChooseSerializable(x => x.Phone, optionType));
            propertyFactory.CreateProperty(FaxPropertyName, out faxProperty, initialValueChooser.ChooseSerializable(x => x.Fax, optionType));
            propertyFactory.CreateProperty(EmptyPropertyName, out emptyProperty, initialValueChooser.ChooseSerializable(x => x.Empty, optionType));

            // Order matters here. Missing options must be filled before SetOptionLabels writes
            // Label on each option, which would fail on null, and before the options list captures
            // the objects.
            CheckMissingOptions();
            SetOptionLabels();
            SetOptionTooltips();
            // The list keeps the option objects present now, in this fixed order. Assigning a new
            // OrderedOption through a property later does not change the list.
            options = new List<OrderedOption> { Name, Address1, Address2, CityStateZip, CityStateZipCountry, City, State, Zip, Country, Url, Email, Phone, Fax, Empty };
        }

        /// <summary>
        /// Each accessor reads or writes the Value of its Property, so the option lives in the
        /// property, not in a field of this class.
        /// </summary>
        public OrderedOption Name { get => nameProperty.Value; set => nameProperty.Value = value; }
        public OrderedOption Address1 { get => address1Property.Value; set => address1Property.Value = value; }
        public OrderedOption Address2 { get => address2Property.Value; set => address2Property.Value = value; }
        public OrderedOption CityStateZip { get => cityStateZipProperty.Value; set => cityStateZipProperty.Value = value; }
        public OrderedOption CityStateZipCountry { get => cityStateZipCountryProperty.Value; set => cityStateZipCountryProperty.Value = value; }
        public OrderedOption City { get => cityProperty.Value; set => cityProperty.Value = value; }
        public OrderedOption State { get => stateProperty.Value; set => stateProperty.Value = value; }
        public OrderedOption Zip { get => zipProperty.Value; set => zipProperty.Value = value; }
        public OrderedOption Country { get => countryProperty.Value; set => countryProperty.Value = value; }
        public OrderedOption Url { get => urlProperty.Value; set => urlProperty.Value = value; }
        public OrderedOption Email { get => emailProperty.Value; set => emailProperty.Value = value; }
        public OrderedOption Phone { get => phoneProperty.Value; set => phoneProperty.Value = value; }
        public OrderedOption Fax { get => faxProperty.Value; set => faxProperty.Value = value; }
        public OrderedOption Empty { get => emptyProperty.Value; set => emptyProperty.Value = value; }

        /// <summary>
        /// IEnumerable covariance lets the same OrderedOption list serve as the Option sequence.
        /// </summary>
        public override IEnumerable<Option> Options => options;

        public override IEnumerable<OrderedOption> OrderedOptions => options;

        /// <summary>
        /// Labels are reassigned from the resources on every construction, so any label an option
        /// arrived with is replaced. Empty alone gets an empty string instead of a resource phrase.
        /// </summary>
        protected override void SetOptionLabels()
        {
            Name.Label = Resources.FacilityNamePhrase;
            Address1.Label = Resources.Address1Phrase;
            Address2.Label = Resources.Address2Phrase;
            CityStateZip.Label = Resources.CityStateZipPhrase;
            CityStateZipCountry.Label = Resources.CityStateZipCountryPhrase;
            City.Label = Resources.CityPhrase;
            State.Label = Resources.StatePhrase;
            Zip.Label = Resources.ZipCodePhrase;
            Country.Label = Resources.CountryPhrase;
            Url.Label = Resources.WebAddressPhrase;
            Email.Label = Resources.EmailPhrase;
            Phone.Label = Resources.PhonePhrase;
            Fax.Label = Resources.FaxPhrase;
            Empty.Label = string.Empty;
        }

        /// <summary>
        /// No option gets a tooltip.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Every null entry gets the value the default constructor gives it.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            // One full default set is built even when only one option is missing, and the unused
            // defaults are dropped. Example: saved data with no Fax entry leaves Fax null, and Fax
            // then becomes a disabled option named by FaxPropertyName with order -1.
            var defaults = Defaults();
            Name = Name ?? defaults.Name;
            Address1 = Address1 ?? defaults.Address1;
            Address2 = Address2 ?? defaults.Address2;
            CityStateZip = CityStateZip ?? defaults.CityStateZip;
            CityStateZipCountry = CityStateZipCountry ?? defaults.CityStateZipCountry;
            City = City ?? defaults.City;
            State = State ?? defaults.State;
            Zip = Zip ?? defaults.Zip;
            Country = Country ?? defaults.Country;
            Url = Url ?? defaults.Url;
            Email = Email ?? defaults.Email;
            Phone = Phone ?? defaults.Phone;
            Fax = Fax ?? defaults.Fax;
            Empty = Empty ?? defaults.Empty;
        }

        public override void Dispose()
        {
            // Base disposal runs first, then the disposal of the factory that created the
            // properties.
            base.Dispose();
            propertyFactory.Dispose();
        }

        private static Initializer Defaults()
        {
            // Order numbers do not follow list position. Phone is twelfth in the options list but
            // has order 5, right after CityStateZip at 4, while every disabled option shares -1.
            return new Initializer
            {
                Name = new OrderedOption(true, NamePropertyName, 1),
                Address1 = new OrderedOption(true, Address1PropertyName, 2),
                Address2 = new OrderedOption(true, Address2PropertyName, 3),
                CityStateZip = new OrderedOption(true, CityStateZipPropertyName, 4),
                CityStateZipCountry = new OrderedOption(false, CityStateZipCountryPropertyName, -1),
                City = new OrderedOption(false, CityPropertyName, -1),
                State = new OrderedOption(false, StatePropertyName, -1),
                Zip = new OrderedOption(false, ZipPropertyName, -1),
                Country = new OrderedOption(false, CountryPropertyName, -1),
                Url = new OrderedOption(false, UrlPropertyName, -1),
                Email = new OrderedOption(false, EmailPropertyName, -1),
                Phone = new OrderedOption(true, PhonePropertyName, 5),
                Fax = new OrderedOption(false, FaxPropertyName, -1),
                Empty = new OrderedOption(false, EmptyPropertyName, -1)
            };
        }

        /// <summary>
        /// Fixes the expression's source type to FacilityOptions so each name field can be written
        /// as x =&gt; x.Property.
        /// </summary>
        private static string GetPropertyName(Expression<Func<FacilityOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Plain IFacilityOptions holder used for the defaults and for copies, so both travel the
        /// same value-chooser path as saved data.
        /// </summary>
        private class Initializer : IFacilityOptions
        {
            public OrderedOption Name { get; set; }
            public OrderedOption Address1 { get; set; }
            public OrderedOption Address2 { get; set; }
            public OrderedOption CityStateZip { get; set; }
            public OrderedOption CityStateZipCountry { get; set; }
            public OrderedOption City { get; set; }
            public OrderedOption State { get; set; }
            public OrderedOption Zip { get; set; }
            public OrderedOption Country { get; set; }
            public OrderedOption Url { get; set; }
            public OrderedOption Email { get; set; }
            public OrderedOption Phone { get; set; }
            public OrderedOption Fax { get; set; }
            public OrderedOption Empty { get; set; }
        }
    }
}
