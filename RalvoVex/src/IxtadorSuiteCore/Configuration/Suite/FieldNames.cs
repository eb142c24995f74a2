/*
 * Defines a fixed set of built-in field identifiers. Each one pairs a key string, used to match
 * configured labels, with two resource strings passed to the Enumeration base.
 * ConfigurableFieldLabels uses Key both to build its defaults and to look entries up. Only the
 * twenty static instances declared here can exist, and Address1 serves as the default value.
 */
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
	using ValbeLia.IxtadorCore.Framework;

	/// <summary>
	/// Sealed with a private constructor, so code outside this class cannot create more values.
	/// </summary>
	public sealed class FieldNames : Enumeration<FieldNames>
	{
		public static readonly FieldNames Address1 = new FieldNames("Address1", Resources.Address1Phrase, Resources.Address1Phrase);
		public static readonly FieldNames Address2 = new FieldNames("Address2", Resources.Address2Phrase, Resources.Address2Phrase);
		public static readonly FieldNames City = new FieldNames("City", Resources.CityPhrase, Resources.CityPhrase);
		public static readonly FieldNames State = new FieldNames("State", Resources.StatePhrase, Resources.StatePhrase);
		public static readonly FieldNames ZIP = new FieldNames("ZIP", Resources.ZipCodePhrase, Resources.ZipCodePhrase);
		public static readonly FieldNames Country = new FieldNames("Country", Resources.CountryPhrase, Resources.CountryPhrase);
		public static readonly FieldNames PatientId = new FieldNames("PatientId", Resources.PatientIdPhrase, Resources.PatientIdPhrase);
		/// <summary>
		/// The key is "Sex", not "Gender", so stored or configured entries must use "Sex" to match
		/// this field.
		/// </summary>
		public static readonly FieldNames Gender = new FieldNames("Sex", Resources.SexPhrase, Resources.SexPhrase);
		public static readonly FieldNames EmailAddress = new FieldNames("EmailAddress", Resources.EmailPhrase, Resources.EmailPhrase);
		public static readonly FieldNames WebAddress = new FieldNames("WebAddress", Resources.WebAddressPhrase, Resources.WebAddressPhrase);
		public static readonly FieldNames PhoneNumber = new FieldNames("PhoneNumber", Resources.PhonePhrase, Resources.PhonePhrase);
		public static readonly FieldNames Fax = new FieldNames("Fax", Resources.FaxPhrase, Resources.FaxPhrase);
		public static readonly FieldNames LicenseNumber = new FieldNames("LicenseNumber", Resources.LicenseNumberPhrase, Resources.LicenseNumberPhrase);
		public static readonly FieldNames Examiner = new FieldNames("Examiner", Resources.ExaminerNamePhrase, Resources.ExaminerNamePhrase);
		public static readonly FieldNames Location = new FieldNames("Location", Resources.LocationNamePhrase, Resources.LocationNamePhrase);
		public static readonly FieldNames Reliability = new FieldNames("Reliability", Resources.ReliabilityNamePhrase, Resources.ReliabilityNamePhrase);
		public static readonly FieldNames Physician = new FieldNames("Physician", Resources.PhysicianNamePhrase, Resources.PhysicianNamePhrase);
		/// <summary>
		/// This field and the two after it have no entry in ConfigurableFieldLabels defaults, so
		/// label lookups for them return null.
		/// </summary>
		public static readonly FieldNames LastName = new FieldNames("LastName", Resources.LastNamePhrase, Resources.LastNamePhrase);
		public static readonly FieldNames FirstName = new FieldNames("FirstName", Resources.FirstNamePhrase, Resources.FirstNamePhrase);
		public static readonly FieldNames DOB = new FieldNames("DOB", Resources.DOBPhrase, Resources.DOBPhrase);

		private readonly string keyProperty;

		static FieldNames()
		{
			// Runs after all the static field initializers, so Address1 is already built when it
			// is assigned here.
			DefaultValue = Address1;
		}

		/// <summary>
		/// The key is kept apart from the two strings given to the base class; only the key is used
		/// for matching labels.
		/// </summary>
		private FieldNames(string key, string fieldLabel, string defaultValue)
			: base(fieldLabel, defaultValue)
		{
			keyProperty = key;
		}

		/// <summary>
		/// Compared against FieldLabel.FieldKey by ConfigurableFieldLabels.GetFieldLabel.
		/// </summary>
		public string Key => keyProperty;
	}
}
