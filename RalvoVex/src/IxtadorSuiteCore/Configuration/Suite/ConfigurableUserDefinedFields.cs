/*
 * Holds one process-wide list of four user-defined field labels and lets callers overwrite their
 * label, tooltip and enabled flag from a configured list. ConfigureFieldList updates the shared
 * entries in place by key. UserDefinedFieldList and GetFieldLabel read the same static list, so
 * configured values are visible to every caller.
 */
using System.Collections.Generic;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorSuiteCore.Properties;

	public class ConfigurableUserDefinedFields
	{
		private static readonly ConfigurableUserDefinedFields instance = new ConfigurableUserDefinedFields();

		/// <summary>
		/// Built by a field initializer with the same four entries that SetDefaults produces; the
		/// entries are changed in place and the list is never replaced.
		/// </summary>
		private static readonly List<UserDefinedFieldLabel> userDefinedFieldList = new List<UserDefinedFieldLabel>
		{
			new UserDefinedFieldLabel(UserDefinedFields.Label1.Key, Resources.Field1Phrase, string.Empty, string.Empty, false),
			new UserDefinedFieldLabel(UserDefinedFields.Label2.Key, Resources.Field2Phrase, string.Empty, string.Empty, false),
			new UserDefinedFieldLabel(UserDefinedFields.Label3.Key, Resources.Field3Phrase, string.Empty, string.Empty, false),
			new UserDefinedFieldLabel(UserDefinedFields.Label4.Key, Resources.Field4Phrase, string.Empty, string.Empty, false)
		};

		public static ConfigurableUserDefinedFields Instance => instance;

		/// <summary>
		/// Returns the shared list itself rather than a copy.
		/// </summary>
		public List<UserDefinedFieldLabel> UserDefinedFieldList => userDefinedFieldList;

		/// <summary>
		/// For each shared entry, the first entry in newFieldList with the same FieldKey is
		/// applied, and the break skips any later duplicates. Unmatched shared entries keep their
		/// values, and extra keys are ignored.
		/// </summary>
		public static void ConfigureFieldList(List<UserDefinedFieldLabel> newFieldList)
		{
			foreach (UserDefinedFieldLabel userDefinedField in userDefinedFieldList)
			{
				foreach (UserDefinedFieldLabel userDefinedFieldLabel in newFieldList)
				{
					if (userDefinedField.FieldKey != userDefinedFieldLabel.FieldKey)
						continue;

					userDefinedField.Label = userDefinedFieldLabel.Label;
					userDefinedField.ToolTip = userDefinedFieldLabel.ToolTip;
					// Unlike the built-in field labels, the enabled flag is also copied, so
					// configuration can switch a field on or off.
					userDefinedField.IsEnabled = userDefinedFieldLabel.IsEnabled;
					break;
				}
			}
		}

		/// <summary>
		/// Returns a new list with the starting values and leaves the shared list untouched.
		/// </summary>
		public static void SetDefaults(out List<UserDefinedFieldLabel> userDefinedFieldLabels)
		{
			userDefinedFieldLabels = new List<UserDefinedFieldLabel>
			{
				new UserDefinedFieldLabel(UserDefinedFields.Label1.Key, Resources.Field1Phrase, string.Empty, string.Empty, false),
				new UserDefinedFieldLabel(UserDefinedFields.Label2.Key, Resources.Field2Phrase, string.Empty, string.Empty, false),
				new UserDefinedFieldLabel(UserDefinedFields.Label3.Key, Resources.Field3Phrase, string.Empty, string.Empty, false),
				new UserDefinedFieldLabel(UserDefinedFields.Label4.Key, Resources.Field4Phrase, string.Empty, string.Empty, false)
			};
		}

		/// <summary>
		/// Returns null when no shared entry's FieldKey equals the given key.
		/// </summary>
		public UserDefinedFieldLabel GetFieldLabel(UserDefinedFields fieldName)
		{
			return userDefinedFieldList.Find(x => Equals(x.FieldKey, fieldName.Key));
		}
	}
}
