/*
 * Holds the patient-information display options as twenty OrderedOption values, each stored in a
 * Property created by one shared PropertyFactory. Each public constructor builds a value chooser
 * and hands it to the private constructor, which creates every property with its chosen starting
 * value. The chooser draws on one of three sources: an Initializer of defaults, copies of another
 * instance's options, or a deserializing object source. After that, missing options are replaced
 * with defaults, labels and tooltips are assigned, and a fixed-order list of all options is built.
 * The Options and OrderedOptions views both return that list. Disposing releases the base class
 * first and then the property factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.ElreBex.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.ElreBex.Model.Configuration
{
  /// <summary>
  /// Each option name string declared below serves two roles: it is the key under which the
  /// option's property is registered, and it is the name stored inside that option's default
  /// OrderedOption. This keeps the key and the stored name matched for every option.
  /// </summary>
  public class PatientInformationOptions : OrderedOptionsBase, IPatientInformationOptions
  {
    #region Version

    private const string VersionValue = "1.0";

    #endregion Version

    #region Moniker

    public const string Moniker = "PatientInformationOptions";

    #endregion Moniker

    #region Option Names

    /// <summary>
    /// These names are taken from the property lambdas rather than written as literals. Because
    /// they are static readonly fields, they are set before any instance constructor runs. The
    /// default constructor and CheckMissingOptions rely on this when they pass the names into new
    /// OrderedOption objects.
    /// </summary>
    public static readonly string FirstNameLastNamePropertyName = GetPropertyName(x => x.FirstNameLastName);
    public static readonly string LastNameFirstNamePropertyName = GetPropertyName(x => x.LastNameFirstName);
    public static readonly string FirstNamePropertyName = GetPropertyName(x => x.FirstName);
    public static readonly string LastNamePropertyName = GetPropertyName(x => x.LastName);
    public static readonly string IdPropertyName = GetPropertyName(x => x.Id);
    public static readonly string GenderPropertyName = GetPropertyName(x => x.Gender);
    public static readonly string GenderAgePropertyName = GetPropertyName(x => x.GenderAge);
    public static readonly string BirthDatePropertyName = GetPropertyName(x => x.BirthDate);
    public static readonly string AgePropertyName = GetPropertyName(x => x.Age);
    public static readonly string BirthdateAgePropertyName = GetPropertyName(x => x.BirthdateAge);
    public static readonly string Address1PropertyName = GetPropertyName(x => x.Address1);
    public static readonly string Address2PropertyName = GetPropertyName(x => x.Address2);
    public static readonly string CityPropertyName = GetPropertyName(x => x.City);
    public static readonly string StatePropertyName = GetPropertyName(x => x.State);
    public static readonly string ZipeCodePropertyName = GetPropertyName(x => x.ZipCode);
    public static readonly string CityStateZipCodePropertyName = GetPropertyName(x => x.CityStateZipCode);
    public static readonly string CountryPropertyName = GetPropertyName(x => x.Country);
    public static readonly string PhoneNumberPropertyName = GetPropertyName(x => x.PhoneNumber);
    public static readonly string EmailPropertyName = GetPropertyName(x => x.Email);
    public static readonly string EmptyPropertyName = GetPropertyName(x => x.Empty);

    /// <summary>
    /// Converts an expression to a string representation.
    /// </summary>
    /// <param name="propertyExpression">The "lambda" expression that is to be converted into a string.</param>
    /// <returns>The string representation of the <paramref name="propertyExpression"/>.</returns>
    /// <remarks>
    /// <para>For an expression "lambda", we expect the expression to represent a declaration of the form: "parm => parm.&lt;Property path&gt;",
    /// where &lt;Property path&gt; can be of the form: "PropertyX" or "Property1.Property2" to represent nested classes.</para>
    /// <para>This routine is most useful when trying to obtain the name passed as the first argument of the PropertyChanged event.</para>
    /// <para>For example:
    /// <code>
    /// public static readonly string MyPropertyName = PropertyName(x => x.MyProperty);
    ///
    /// ... code to raise the PropertyChanged event ...
    ///
    /// RaisePropertyChanged( MyPropertyName );
    /// </code></para>
    /// </remarks>
    private static string GetPropertyName( Expression<Func<PatientInformationOptions, object>> propertyExpression )
    {
      // TypeUtil does the actual work. This wrapper only fixes the lambda's parameter type to
      // PatientInformationOptions, so the field initializers above can be written as x => x.Member
      // against this class's properties.
      return TypeUtil.GetPropertyName( propertyExpression );
    }

    #endregion Option Names

    #region Property Members

    /// <summary>
    /// Creates every Property field below through CreateProperty in the private constructor.
    /// Dispose releases it after base.Dispose.
    /// </summary>
    private readonly PropertyFactory<OrderedOption> propertyFactory;
    /// <summary>
    /// Each of these fields is assigned exactly once, through the out argument of CreateProperty in
    /// the private constructor. After that only the property's Value changes, either through the
    /// public setters or through CheckMissingOptions.
    /// </summary>
    private readonly Property<OrderedOption> firstNameLastNameProperty;
    private readonly Property<OrderedOption> lastNameFirstNameProperty;
    private readonly Property<OrderedOption> firstNameProperty;
    private readonly Property<OrderedOption> lastNameProperty;
    private readonly Property<OrderedOption> idProperty;
    private readonly Property<OrderedOption> genderProperty;
    private readonly Property<OrderedOption> genderAgeProperty;
    private readonly Property<OrderedOption> birthDateProperty;
    private readonly Property<OrderedOption> ageProperty;
    private readonly Property<OrderedOption> birthdateAgeProperty;
    private readonly Property<OrderedOption> address1Property;
    private readonly Property<OrderedOption> address2Property;
    private readonly Property<OrderedOption> cityProperty;
    private readonly Property<OrderedOption> stateProperty;
    private readonly Property<OrderedOption> zipCodeProperty;
    private readonly Property<OrderedOption> cityStateZipCodeProperty;
    private readonly Property<OrderedOption> countryProperty;
    private readonly Property<OrderedOption> phoneNumberProperty;
    private readonly Property<OrderedOption> emailProperty;
    private readonly Property<OrderedOption> emptyProperty;

    #endregion Property Members

    #region Construction

    /// <summary>
    /// Builds the defaults. Six options are created with true and given the distinct numbers 1 to
    /// 6: FirstNameLastName 1, Id 2, Gender 3, BirthDate 4, Age 5 and Empty 6. Every other option
    /// is created with false and -1. These are the same values that CheckMissingOptions uses for a
    /// null option, so a default instance and a repaired instance agree.
    /// </summary>
    public PatientInformationOptions()
      : this( new DelegateValueChooser<IPatientInformationOptions>(
        new Initializer
        {
          FirstNameLastName = new OrderedOption( true, FirstNameLastNamePropertyName, 1 ),
          LastNameFirstName = new OrderedOption( false, LastNameFirstNamePropertyName, -1 ),
          FirstName = new OrderedOption( false, FirstNamePropertyName, -1 ),
          LastName = new OrderedOption( false, LastNamePropertyName, -1 ),
          Id = new OrderedOption( true, IdPropertyName, 2 ),
          Gender = new OrderedOption( true, GenderPropertyName, 3 ),
          GenderAge = new OrderedOption( false, GenderAgePropertyName, -1 ),
          BirthDate = new OrderedOption( true, BirthDatePropertyName, 4 ),
          Age = new OrderedOption( true, AgePropertyName, 5 ),
          BirthdateAge = new OrderedOption( false, BirthdateAgePropertyName, -1 ),
          Address1 = new OrderedOption( false, Address1PropertyName, -1 ),
          Address2 = new OrderedOption( false, Address2PropertyName, -1 ),
          City = new OrderedOption( false, CityPropertyName, -1 ),
          State = new OrderedOption( false, StatePropertyName, -1 ),
          ZipCode = new OrderedOption( false, ZipeCodePropertyName, -1 ),
          CityStateZipCode = new OrderedOption( false, CityStateZipCodePropertyName, -1 ),
          Country = new OrderedOption( false, CountryPropertyName, -1 ),
          PhoneNumber = new OrderedOption( false, PhoneNumberPropertyName, -1 ),
          Email = new OrderedOption( false, EmailPropertyName, -1 ),
          Empty = new OrderedOption( true, EmptyPropertyName, 6 )
        } ) )
    {
    }

    /// <summary>
    /// Builds a new OrderedOption from each of other's twenty options and starts this instance from
    /// those. A null other throws NullReferenceException on the first member access. Labels and
    /// tooltips are still reassigned afterwards by CtorHelper, as with every other constructor.
    /// </summary>
    public PatientInformationOptions( PatientInformationOptions other )
      : this( new DelegateValueChooser<IPatientInformationOptions>(
        new Initializer
        {
          FirstNameLastName = new OrderedOption( other.FirstNameLastName ),
          LastNameFirstName = new OrderedOption( other.LastNameFirstName ),
          FirstName = new OrderedOption( other.FirstName ),
          LastName = new OrderedOption( other.LastName ),
          Id = new OrderedOption( other.Id ),
          Gender = new OrderedOption( other.Gender ),
          GenderAge = new OrderedOption( other.GenderAge ),
          BirthDate = new OrderedOption( other.BirthDate ),
          Age = new OrderedOption( other.Age ),
          BirthdateAge = new OrderedOption( other.BirthdateAge ),
          Address1 = new OrderedOption( other.Address1 ),
          Address2 = new OrderedOption( other.Address2 ),
          City = new OrderedOption( other.City ),
          State = new OrderedOption( other.State ),
          ZipCode = new OrderedOption( other.ZipCode ),
          CityStateZipCode = new OrderedOption( other.CityStateZipCode ),
          Country = new OrderedOption( other.Country ),
          PhoneNumber = new OrderedOption( other.PhoneNumber ),
          Email = new OrderedOption( other.Email ),
          Empty = new OrderedOption( other.Empty )
        } ) )
    {
    }

    /// <summary>
    /// Starting values come from the object source through DeserializerValueChooser. Any option
    /// that comes back null is replaced with its default by CheckMissingOptions, so a source that
    /// lacks some options still yields all twenty.
    /// </summary>
    public PatientInformationOptions( IObjectSource objectSource )
      : this( new DeserializerValueChooser<IPatientInformationOptions>( objectSource ) )
    {
    }

    /// <summary>
    /// All public constructors funnel through here. First the twenty properties are created in a
    /// fixed sequence. Then CtorHelper repairs the values and assigns labels and tooltips. Finally
    /// the options list is built. Nothing in the later steps may run before every property field
    /// has been assigned, because they read each field's Value.
    /// </summary>
    private PatientInformationOptions( IValueChooser<IPatientInformationOptions> initialValueChooser )
    {
      propertyFactory = new PropertyFactory<OrderedOption>();

      // Every CreateProperty call follows the same pattern. It registers a property under the
      // option's name and hands back the field through out. The initial value is asked of the
      // chooser with a selector for the matching interface member, plus the OrderedOption type
      // obtained from the class's own property.
      propertyFactory.CreateProperty<OrderedOption>(
        FirstNameLastNamePropertyName,
        out firstNameLastNameProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.FirstNameLastName,
          TypeUtil.GetType<OrderedOption>( () => FirstNameLastName ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        LastNameFirstNamePropertyName,
        out lastNameFirstNameProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.LastNameFirstName,
          TypeUtil.GetType<OrderedOption>( () => LastNameFirstName ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        FirstNamePropertyName,
        out firstNameProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.FirstName,
          TypeUtil.GetType<OrderedOption>( () => FirstName ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        LastNamePropertyName,
        out lastNameProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.LastName,
          TypeUtil.GetType<OrderedOption>( () => LastName ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        IdPropertyName,
        out idProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Id,
          TypeUtil.GetType<OrderedOption>( () => Id ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        GenderPropertyName,
        out genderProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Gender,
          TypeUtil.GetType<OrderedOption>( () => Gender ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        GenderAgePropertyName,
        out genderAgeProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.GenderAge,
          TypeUtil.GetType<OrderedOption>( () => GenderAge ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        BirthDatePropertyName,
        out birthDateProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.BirthDate,
          TypeUtil.GetType<OrderedOption>( () => BirthDate ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        AgePropertyName,
        out ageProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Age,
          TypeUtil.GetType<OrderedOption>( () => Age ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        BirthdateAgePropertyName,
        out birthdateAgeProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.BirthdateAge,
          TypeUtil.GetType<OrderedOption>( () => BirthdateAge ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        Address1PropertyName,
        out address1Property,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Address1,
          TypeUtil.GetType<OrderedOption>( () => Address1 ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        Address2PropertyName,
        out address2Property,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Address2,
          TypeUtil.GetType<OrderedOption>( () => Address2 ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        CityPropertyName,
        out cityProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.City,
          TypeUtil.GetType<OrderedOption>( () => City ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        StatePropertyName,
        out stateProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.State,
          TypeUtil.GetType<OrderedOption>( () => State ) ) );

      // The key used here is ZipeCodePropertyName, which holds the name of ZipCode. The defaults
      // and CheckMissingOptions use the same field, so all three places stay consistent.
      propertyFactory.CreateProperty<OrderedOption>(
        ZipeCodePropertyName,
        out zipCodeProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.ZipCode,
          TypeUtil.GetType<OrderedOption>( () => ZipCode ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        CityStateZipCodePropertyName,
        out cityStateZipCodeProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.CityStateZipCode,
          TypeUtil.GetType<OrderedOption>( () => CityStateZipCode ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        CountryPropertyName,
        out countryProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Country,
          TypeUtil.GetType<OrderedOption>( () => Country ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        PhoneNumberPropertyName,
        out phoneNumberProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.PhoneNumber,
          TypeUtil.GetType<OrderedOption>( () => PhoneNumber ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        EmailPropertyName,
        out emailProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Email,
          TypeUtil.GetType<OrderedOption>( () => Email ) ) );

      propertyFactory.CreateProperty<OrderedOption>(
        EmptyPropertyName,
        out emptyProperty,
        initialValueChooser.ChooseSerializable<OrderedOption>( x => x.Empty,
          TypeUtil.GetType<OrderedOption>( () => Empty ) ) );

      // Must run after every CreateProperty call above. Its steps read and write each property's
      // Value.
      CtorHelper();

      // The list captures the option objects currently held, in the fixed order declared in
      // CreateOptionList.
      CreateOptionList();

      // RemoveAll returns the count removed, so this branch runs only when at least one null was
      // in the list. In that case the nulls are dropped, and ValidateOptions is called with a
      // freshly built default instance alongside this one. The list is then rebuilt from the
      // current property values.
      if ( options.RemoveAll( x => x == null ) > 0 )
      {
        // Constructing the default instance here goes through this same private constructor, with
        // the Initializer defaults as its source.
        ValidateOptions( new PatientInformationOptions(), this );
        // Rebuilding replaces the filtered list. The list then reflects whatever values the
        // properties hold after ValidateOptions.
        CreateOptionList();
      }
    }

    /// <summary>
    /// The order matters. CheckMissingOptions fills nulls first, so SetOptionLabels and
    /// SetOptionTooltips can dereference Value on every property they touch without meeting null.
    /// </summary>
    private void CtorHelper()
    {
      CheckMissingOptions();
      SetOptionLabels();
      SetOptionTooltips();
    }

    #endregion Construction

    #region Public Members

    /// <summary>
    /// Each public option property simply reads or replaces the value in its Property field. A
    /// value assigned through a setter after construction does not appear in the options list,
    /// because that list holds the objects captured when CreateOptionList last ran.
    /// </summary>
    public OrderedOption FirstNameLastName
    {
      get
      {
        return firstNameLastNameProperty.Value;
      }
      set
      {
        firstNameLastNameProperty.Value = value;
      }
    }

    public OrderedOption LastNameFirstName
    {
      get
      {
        return lastNameFirstNameProperty.Value;
      }
      set
      {
        lastNameFirstNameProperty.Value = value;
      }
    }

    public OrderedOption FirstName
    {
      get
      {
        return firstNameProperty.Value;
      }
      set
      {
        firstNameProperty.Value = value;
      }
    }

    public OrderedOption LastName
    {
      get
      {
        return lastNameProperty.Value;
      }
      set
      {
        lastNameProperty.Value = value;
      }
    }

    public OrderedOption Id
    {
      get
      {
        return idProperty.Value;
      }
      set
      {
        idProperty.Value = value;
      }
    }

    public OrderedOption Gender
    {
      get
      {
        return genderProperty.Value;
      }
      set
      {
        genderProperty.Value = value;
      }
    }

    public OrderedOption GenderAge
    {
      get
      {
        return genderAgeProperty.Value;
      }
      set
      {
        genderAgeProperty.Value = value;
      }
    }

    public OrderedOption BirthDate
    {
      get
      {
        return birthDateProperty.Value;
      }
      set
      {
        birthDateProperty.Value = value;
      }
    }

    public OrderedOption Age
    {
      get
      {
        return ageProperty.Value;
      }
      set
      {
        ageProperty.Value = value;
      }
    }

    public OrderedOption BirthdateAge
    {
      get
      {
        return birthdateAgeProperty.Value;
      }
      set
      {
        birthdateAgeProperty.Value = value;
      }
    }

    public OrderedOption Address1
    {
      get
      {
        return address1Property.Value;
      }
      set
      {
        address1Property.Value = value;
      }
    }

    public OrderedOption Address2
    {
      get
      {
        return address2Property.Value;
      }
      set
      {
        address2Property.Value = value;
      }
    }

    public OrderedOption City
    {
      get
      {
        return cityProperty.Value;
      }
      set
      {
        cityProperty.Value = value;
      }
    }

    public OrderedOption State
    {
      get
      {
        return stateProperty.Value;
      }
      set
      {
        stateProperty.Value = value;
      }
    }

    public OrderedOption ZipCode
    {
      get
      {
        return zipCodeProperty.Value;
      }
      set
      {
        zipCodeProperty.Value = value;
      }
    }

    public OrderedOption CityStateZipCode
    {
      get
      {
        return cityStateZipCodeProperty.Value;
      }
      set
      {
        cityStateZipCodeProperty.Value = value;
      }
    }

    public OrderedOption Country
    {
      get
      {
        return countryProperty.Value;
      }
      set
      {
        countryProperty.Value = value;
      }
    }

    public OrderedOption PhoneNumber
    {
      get
      {
        return phoneNumberProperty.Value;
      }
      set
      {
        phoneNumberProperty.Value = value;
      }
    }

    public OrderedOption Email
    {
      get
      {
        return emailProperty.Value;
      }
      set
      {
        emailProperty.Value = value;
      }
    }

    public OrderedOption Empty
    {
      get
      {
        return emptyProperty.Value;
      }
      set
      {
        emptyProperty.Value = value;
      }
    }

    /// <summary>
    /// Returns the same list object as OrderedOptions, typed as Option.
    /// </summary>
    public override IEnumerable<Option> Options
    {
      get
      {
        return options;
      }
    }

    /// <summary>
    /// The enumeration order is the declaration order in CreateOptionList, not the numbers stored
    /// in the options. For example, Empty is last in the list even though its default number, 6, is
    /// below that of none of the others.
    /// </summary>
    public override IEnumerable<OrderedOption> OrderedOptions
    {
      get
      {
        return options;
      }
    }

    /// <summary>
    /// Replaces the whole list on each call rather than updating it. This is why the constructor
    /// can call it a second time after ValidateOptions. The list has twenty entries in total, one
    /// per option.
    /// </summary>
    private void CreateOptionList()
    {
      options = new List<OrderedOption>
      {
        FirstNameLastName,
        LastNameFirstName,
        FirstName,
        LastName,
        Id,
        Gender,
        GenderAge,
        BirthDate,
        Age,
        BirthdateAge,
        Address1,
        Address2,
        City,
        State,
        ZipCode,
        CityStateZipCode,
        Country,
        PhoneNumber,
        Email,
        Empty
      };
    }

    #endregion Public Members

    #region OptionsBase Overrides

    /// <summary>
    /// Labels are not read from the value source. They are reassigned on every construction, from
    /// Resources or from ConfigurableFieldLabels, so a deserialized or copied label is overwritten.
    /// </summary>
    protected override void SetOptionLabels()
    {
      // FirstNameLastName and LastNameFirstName share one label. Only the tooltips set in
      // SetOptionTooltips tell the two apart.
      firstNameLastNameProperty.Value.Label = Resources.NameLabel;
      lastNameFirstNameProperty.Value.Label = Resources.NameLabel;
      firstNameProperty.Value.Label = Resources.FirstNameLabel;
      lastNameProperty.Value.Label = Resources.LastNameLabel;
      // Field labels such as this one are resolved from ConfigurableFieldLabels at construction
      // time. A label is therefore fixed for the lifetime of this instance.
      idProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.PatientId ).Label;
      genderProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.Gender ).Label;
      genderAgeProperty.Value.Label = Resources.GenderAgeLabel;
      birthDateProperty.Value.Label = Resources.BirthdateLabel;
      ageProperty.Value.Label = Resources.AgeLabel;
      birthdateAgeProperty.Value.Label = Resources.BirthdateAgeLabel;
      address1Property.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.Address1 ).Label;
      address2Property.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.Address2 ).Label;
      cityProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.City ).Label;
      stateProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.State ).Label;
      zipCodeProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.ZIP ).Label;
      // Joins three configurable labels with commas. For example, if City, State and ZIP resolve
      // to "City", "State" and "Zip", the label becomes "City, State, Zip".
      cityStateZipCodeProperty.Value.Label = string.Format( "{0}, {1}, {2}",
        ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.City ).Label,
        ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.State ).Label,
        ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.ZIP ).Label );
      countryProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.Country ).Label;
      phoneNumberProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.PhoneNumber ).Label;
      emailProperty.Value.Label = ConfigurableFieldLabels.Instance.GetFieldLabel( FieldNames.EmailAddress ).Label;

      // emptyProperty
      emptyProperty.Value.Label = string.Empty;
    }

    /// <summary>
    /// Only the two combined-name options get tooltips. Every other option keeps whatever ToolTip
    /// value it already had.
    /// </summary>
    protected override void SetOptionTooltips()
    {
      firstNameLastNameProperty.Value.ToolTip = Resources.FirstNameLastNameTooltip;
      lastNameFirstNameProperty.Value.ToolTip = Resources.LastNameFirstNameTooltip;
    }

    /// <summary>
    /// Replaces each null option with a fresh default built from the same name, flag and number as
    /// the default constructor. For example, a source missing Age gets OrderedOption(true,
    /// AgePropertyName, 5). A source missing Email gets OrderedOption(false, EmailPropertyName,
    /// -1). Options that are present are left untouched, even if their numbers repeat or differ
    /// from the defaults.
    /// </summary>
    protected override void CheckMissingOptions()
    {
      if ( firstNameLastNameProperty.Value == null )
      {
        firstNameLastNameProperty.Value = new OrderedOption( true, FirstNameLastNamePropertyName, 1 );
      }

      if ( lastNameFirstNameProperty.Value == null )
      {
        lastNameFirstNameProperty.Value = new OrderedOption( false, LastNameFirstNamePropertyName, -1 );
      }

      if ( firstNameProperty.Value == null )
      {
        firstNameProperty.Value = new OrderedOption( false, FirstNamePropertyName, -1 );
      }

      if ( lastNameProperty.Value == null )
      {
        lastNameProperty.Value = new OrderedOption( false, LastNamePropertyName, -1 );
      }

      if ( idProperty.Value == null )
      {
        idProperty.Value = new OrderedOption( true, IdPropertyName, 2 );
      }

      if ( genderProperty.Value == null )
      {
        genderProperty.Value = new OrderedOption( true, GenderPropertyName, 3 );
      }

      if ( genderAgeProperty.Value == null )
      {
        genderAgeProperty.Value = new OrderedOption( false, GenderAgePropertyName, -1 );
      }

      if ( birthDateProperty.Value == null )
      {
        birthDateProperty.Value = new OrderedOption( true, BirthDatePropertyName, 4 );
      }

      if ( ageProperty.Value == null )
      {
        ageProperty.Value = new OrderedOption( true, AgePropertyName, 5 );
      }

      if ( birthdateAgeProperty.Value == null )
      {
        birthdateAgeProperty.Value = new OrderedOption( false, BirthdateAgePropertyName, -1 );
      }

      if ( address1Property.Value == null )
      {
        address1Property.Value = new OrderedOption( false, Address1PropertyName, -1 );
      }

      if ( address2Property.Value == null )
      {
        address2Property.Value = new OrderedOption( false, Address2PropertyName, -1 );
      }

      if ( cityProperty.Value == null )
      {
        cityProperty.Value = new OrderedOption( false, CityPropertyName, -1 );
      }

      if ( stateProperty.Value == null )
      {
        stateProperty.Value = new OrderedOption( false, StatePropertyName, -1 );
      }

      if ( zipCodeProperty.Value == null )
      {
        zipCodeProperty.Value = new OrderedOption( false, ZipeCodePropertyName, -1 );
      }

      if ( cityStateZipCodeProperty.Value == null )
      {
        cityStateZipCodeProperty.Value = new OrderedOption( false, CityStateZipCodePropertyName, -1 );
      }

      if ( countryProperty.Value == null )
      {
        countryProperty.Value = new OrderedOption( false, CountryPropertyName, -1 );
      }

      if ( phoneNumberProperty.Value == null )
      {
        phoneNumberProperty.Value = new OrderedOption( false, PhoneNumberPropertyName, -1 );
      }

      if ( emailProperty.Value == null )
      {
        emailProperty.Value = new OrderedOption( false, EmailPropertyName, -1 );
      }

      // Empty is one of the six defaults created with true. It is placed sixth, after Age.
      if ( emptyProperty.Value == null )
      {
        emptyProperty.Value = new OrderedOption( true, EmptyPropertyName, 6 );
      }
    }

    #endregion OptionsBase Overrides

    #region IDisposable Support

    /// <summary>
    /// Releases the base class first and then the property factory that created every option
    /// property.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      propertyFactory.Dispose();
    }

    #endregion IDisposable Support

    #region Initializer Class

    /// <summary>
    /// A plain holder implementing the options interface. It carries starting values into
    /// DelegateValueChooser for the default and copy constructors. Any member left unset stays
    /// null, and CheckMissingOptions would later replace it with its default.
    /// </summary>
    private class Initializer : IPatientInformationOptions
    {
      #region Public Members

      public OrderedOption FirstNameLastName { get; set; }
      public OrderedOption LastNameFirstName { get; set; }
      public OrderedOption FirstName { get; set; }
      public OrderedOption LastName { get; set; }
      public OrderedOption Id { get; set; }
      public OrderedOption Gender { get; set; }
      public OrderedOption GenderAge { get; set; }
      public OrderedOption BirthDate { get; set; }
      public OrderedOption BirthdateAge { get; set; }
      public OrderedOption Age { get; set; }
      public OrderedOption Address1 { get; set; }
      public OrderedOption Address2 { get; set; }
      public OrderedOption City { get; set; }
      public OrderedOption State { get; set; }
      public OrderedOption ZipCode { get; set; }
      public OrderedOption CityStateZipCode { get; set; }
      public OrderedOption Country { get; set; }
      public OrderedOption PhoneNumber { get; set; }
      public OrderedOption Email { get; set; }
      public OrderedOption Empty { get; set; }

      #endregion Public Members
    }

    #endregion Initializer Class
  }
}
