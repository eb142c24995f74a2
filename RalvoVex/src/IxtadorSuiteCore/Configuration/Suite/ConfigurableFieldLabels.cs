/*
 * Keeps one process-wide list of display labels and tooltips, one per built-in field key, and lets
 * callers overwrite them from a configured list. The static constructor fills the shared list with
 * seventeen resource-based defaults. ConfigureFieldList then copies Label and ToolTip onto
 * matching entries in place. The instance accessors (FieldList, GetFieldLabel) read that same
 * static list, so every caller sees changes made by any earlier call.
 */
using System.Collections.Generic;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorSuiteCore.Properties;

	public class ConfigurableFieldLabels
	{
		private static readonly ConfigurableFieldLabels instance = new ConfigurableFieldLabels();
		/// <summary>
		/// Shared by every caller; it is built once and later calls change its entries in place,
		/// never replacing the list itself.
		/// </summary>
		private static List<FieldLabel> fieldLabelList;

		static ConfigurableFieldLabels()
		{
			// Runs once before first use of the type, after the instance field above is built; the
			// instance constructor does not touch this list.
			SetDefaults(out fieldLabelList);
		}

		public static ConfigurableFieldLabels Instance => instance;

		/// <summary>
		/// Returns the shared list itself, so adding to or editing it changes what GetFieldLabel
		/// and ConfigureFieldList see.
		/// </summary>
		public List<FieldLabel> FieldList => fieldLabelList;

		/// <summary>
		/// Matches entries by FieldKey. Entries with no match keep their values, and keys that
		/// exist only in newFieldList are ignored. A null newFieldList throws once the inner loop
		/// starts, because the shared list is never empty.
		/// </summary>
		public static void ConfigureFieldList(List<FieldLabel> newFieldList)
		{
			foreach (FieldLabel fieldLabel in fieldLabelList)
			{
				foreach (FieldLabel field in newFieldList)
				{
					if (fieldLabel.FieldKey != field.FieldKey)
						continue;

					fieldLabel.Label = field.Label;
					fieldLabel.ToolTip = field.ToolTip;
					// Only the first entry in newFieldList with a given key is applied; later
					// duplicates of that key are skipped.
					break;
				}
			}
		}

		/// <summary>
		/// Builds a fresh list on every call and does not reset the shared list; a caller can, for
		/// example, offer defaults without undoing applied settings.
		/// </summary>
		public static void SetDefaults(out List<FieldLabel> fieldList)
		{
			fieldList = new List<FieldLabel>
			{
				new FieldLabel(FieldNames.Address1.Key, Resources.Address1Phrase, Resources.Address1Phrase, Resources.Address1ToolTip),
				new FieldLabel(FieldNames.Address2.Key, Resources.Address2Phrase, Resources.Address2Phrase, Resources.Address2ToolTip),
				new FieldLabel(FieldNames.City.Key, Resources.CityPhrase, Resources.CityPhrase, Resources.CityToolTip),
				new FieldLabel(FieldNames.State.Key, Resources.StatePhrase, Resources.StatePhrase, Resources.StateToolTip),
				new FieldLabel(FieldNames.ZIP.Key, Resources.ZipCodePhrase, Resources.ZipCodePhrase, Resources.ZipCodeToolTip),
				new FieldLabel(FieldNames.Country.Key, Resources.CountryPhrase, Resources.CountryPhrase, Resources.CountryToolTip),
				new FieldLabel(FieldNames.WebAddress.Key, Resources.WebAddressPhrase, Resources.WebAddressPhrase, Resources.WebAddressToolTip),
				new FieldLabel(FieldNames.EmailAddress.Key, Resources.EmailPhrase, Resources.EmailPhrase, Resources.EmailToolTip),
				new FieldLabel(FieldNames.PhoneNumber.Key, Resources.PhonePhrase, Resources.PhonePhrase, Resources.PhoneToolTip),
				new FieldLabel(FieldNames.Fax.Key, Resources.FaxPhrase, Resources.FaxPhrase, Resources.FaxToolTip),
				new FieldLabel(FieldNames.PatientId.Key, Resources.PatientIdPhrase, Resources.PatientIdPhrase, Resources.PatientIdToolTip),
				new FieldLabel(FieldNames.Gender.Key, Resources.SexPhrase, Resources.SexPhrase, Resources.SexToolTip),
				new FieldLabel(FieldNames.LicenseNumber.Key, Resources.LicenseNumberPhrase, Resources.LicenseNumberPhrase, Resources.LicenseNumberToolTip),
				new FieldLabel(FieldNames.Examiner.Key, Resources.ExaminerNamePhrase, Resources.ExaminerNamePhrase, Resources.ExaminerNameToolTip),
				new FieldLabel(FieldNames.Location.Key, Resources.LocationNamePhrase, Resources.LocationNamePhrase, Resources.LocationNameToolTip),
				new FieldLabel(FieldNames.Reliability.Key, Resources.ReliabilityNamePhrase, Resources.ReliabilityNamePhrase, Resources.ReliabilityNameToolTip),
				new FieldLabel(FieldNames.Physician.Key, Resources.PhysicianNamePhrase, Resources.PhysicianNamePhrase, Resources.PhysicianNameToolTip)
			};
		}

		/// <summary>
		/// Compares keys with object.Equals. It returns null when no entry has the key:
		/// FieldNames.LastName, FirstName and DOB have no default entry, so looking them up gives
		/// null.
		/// </summary>
		public FieldLabel GetFieldLabel(FieldNames fieldName)
		{
			return fieldLabelList.Find(x => Equals(x.FieldKey, fieldName.Key));
		}
	}
}
