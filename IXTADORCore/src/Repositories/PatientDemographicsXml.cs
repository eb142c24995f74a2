/*
 * Copies patient demographics between an object and an XML element, one attribute per field, named
 * by the constants below. Reading and writing use the same names, so a field renamed on one side
 * must be renamed on the other. Gender is written as a moniker and read back through
 * XmlUtil.ToGender, and the names and the identifier are wrapped in ShortText on the way in.
 */
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Xml;
using static ValbeLia.IxtadorCore.Util.MonikerUtil;


namespace ValbeLia.IxtadorCore.Repositories
{
	public class PatientDemographicsXml
	{
		/* Linq version */
		public static readonly string FIRST_NAME_MONIKER = "FirstName";
		public static readonly string LAST_NAME_MONIKER = "LastName";
		public static readonly string GENDER_MONIKER = "Gender";
		public static readonly string BIRTHDATE_MONIKER = "Birthdate";
		public static readonly string ID_MONIKER = "Id";
		public static readonly string ENTITY_ID_MONIKER = "EntityId";
		public static readonly string ADDRESS1_MONIKER = "Address1";
		public static readonly string ADDRESS2_MONIKER = "Address2";
		public static readonly string CITY_MONIKER = "City";
		public static readonly string STATE_MONIKER = "State";
		public static readonly string ZIPCODE_MONIKER = "ZipCode";
		public static readonly string COUNTRY_MONIKER = "Country";
		public static readonly string PHONENUMBER_MONIKER = "PhoneNumber";
        public static readonly string EMAIL_MONIKER = "Email";

        private const string ELEMENT_MONIKER = "PatientDemographics";

		public static T Convert<T>(T to, XElement from)
			where T : class, IPatientDemographics
		{
			// Missing input leaves the target untouched and returns it as given.
			if (to == null || from == null)
				return to;

			// Only the concrete PatientDemographics type receives EntityId; other implementations
			// skip it.
			if (to is PatientDemographics)
			{
				string id = XmlUtil.ToString(from.Attribute(ENTITY_ID_MONIKER));
				PatientDemographics demographics = (PatientDemographics)(object)to;
				// An absent id leaves EntityId as it was; a value that is not a GUID makes the
				// Guid constructor throw.
				if (id != null)
					demographics.EntityId = new System.Guid(id);
			}
				
			to.FirstName = new ShortText(XmlUtil.ToString(from.Attribute(FIRST_NAME_MONIKER)));
			to.LastName = new ShortText(XmlUtil.ToString(from.Attribute(LAST_NAME_MONIKER)));
			to.Gender = XmlUtil.ToGender(from.Attribute(GENDER_MONIKER));
			to.Birthdate = XmlUtil.ToDateTime(from.Attribute(BIRTHDATE_MONIKER));
			to.Identifier = new ShortText(XmlUtil.ToString(from.Attribute(ID_MONIKER)));
			to.Address1 = XmlUtil.ToString(from.Attribute(ADDRESS1_MONIKER));
			to.Address2 = XmlUtil.ToString(from.Attribute(ADDRESS2_MONIKER));
			to.City = XmlUtil.ToString(from.Attribute(CITY_MONIKER));
			to.State = XmlUtil.ToString(from.Attribute(STATE_MONIKER));
			to.ZipCode = XmlUtil.ToString(from.Attribute(ZIPCODE_MONIKER));
			to.Country = XmlUtil.ToString(from.Attribute(COUNTRY_MONIKER));
			to.PhoneNumber = XmlUtil.ToString(from.Attribute(PHONENUMBER_MONIKER));
            to.Email = XmlUtil.ToString(from.Attribute(EMAIL_MONIKER));

			return to;
		}

		public static XElement Convert(XElement to, IPatientDemographics from)
		{
			if (to == null || from == null)
				return to;

			// SetAttributeValue removes the attribute when the value is null, so null fields are
			// left out rather than written as empty attributes.
			to.SetAttributeValue(ENTITY_ID_MONIKER, from.EntityId);
			to.SetAttributeValue(FIRST_NAME_MONIKER, from.FirstName);
			to.SetAttributeValue(LAST_NAME_MONIKER, from.LastName);
			to.SetAttributeValue(GENDER_MONIKER, ToMoniker(from.Gender));
			to.SetAttributeValue(BIRTHDATE_MONIKER, from.Birthdate);
			to.SetAttributeValue(ID_MONIKER, from.Identifier);
			to.SetAttributeValue(ADDRESS1_MONIKER, from.Address1);
			to.SetAttributeValue(ADDRESS2_MONIKER, from.Address2);
			to.SetAttributeValue(CITY_MONIKER, from.City);
			to.SetAttributeValue(STATE_MONIKER, from.State);
			to.SetAttributeValue(ZIPCODE_MONIKER, from.ZipCode);
			to.SetAttributeValue(COUNTRY_MONIKER, from.Country);
			to.SetAttributeValue(PHONENUMBER_MONIKER, from.PhoneNumber);
            to.SetAttributeValue(EMAIL_MONIKER, from.Email);
			return to;
		}

		/// <summary>
		/// Builds a new element named PatientDemographics; null input gives null.
		/// </summary>
		public static XElement Convert(IPatientDemographics from)
		{
			if(from != null)
				return Convert(new XElement(ELEMENT_MONIKER), from);

			return null;
		}

		/// <summary>
		/// Creates an empty T with its parameterless constructor and fills it from the element; a
		/// null element returns that empty T.
		/// </summary>
		public static T Convert<T>(XElement from)
			where T : PatientDemographics, new()
			{
			return Convert(new T(), from);
			}
	}
}
