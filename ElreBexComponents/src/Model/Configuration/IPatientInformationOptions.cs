/*
 * Twenty read-write OrderedOption entries covering patient name, identifier, gender, birth date
 * and age, address and contact details, plus one named Empty. Several entries are combined forms
 * that sit beside the separate fields they join.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IPatientInformationOptions
    {
        /// <summary>
        /// The two name orders are entries of their own next to FirstName and LastName, so each
        /// form carries its own OrderedOption.
        /// </summary>
        OrderedOption FirstNameLastName
        {
            get;
            set;
        }

        OrderedOption LastNameFirstName
        {
            get;
            set;
        }

        OrderedOption FirstName
        {
            get;
            set;
        }

        OrderedOption LastName
        {
            get;
            set;
        }

        OrderedOption Id
        {
            get;
            set;
        }

        OrderedOption Gender
        {
            get;
            set;
        }

        /// <summary>
        /// GenderAge, and BirthdateAge below, are combined entries separate from Gender, BirthDate
        /// and Age.
        /// </summary>
        OrderedOption GenderAge
        {
            get;
            set;
        }

        OrderedOption BirthDate
        {
            get;
            set;
        }

        OrderedOption Age
        {
            get;
            set;
        }

        OrderedOption BirthdateAge
        {
            get;
            set;
        }

        OrderedOption Address1
        {
            get;
            set;
        }

        OrderedOption Address2
        {
            get;
            set;
        }

        OrderedOption City
        {
            get;
            set;
        }

        OrderedOption State
        {
            get;
            set;
        }

        OrderedOption ZipCode
        {
            get;
            set;
        }

        /// <summary>
        /// CityStateZipCode sits beside the separate City, State and ZipCode entries; the interface
        /// itself does not link them.
        /// </summary>
        OrderedOption CityStateZipCode
        {
            get;
            set;
        }

        OrderedOption Country
        {
            get;
            set;
        }

        OrderedOption PhoneNumber
        {
            get;
            set;
        }

        OrderedOption Email
        {
            get;
            set;
        }

        OrderedOption Empty
        {
            get;
            set;
        }
    }
}
