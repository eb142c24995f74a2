using System;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Demographic data associated with a patient (HIPAA data)
    /// </summary>
    public interface IPatientDemographics : IEntity
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the patient first name.
        /// </summary>
        ShortText FirstName { get; set; }

        /// <summary>
        /// Gets or sets the patient middle name
        /// </summary>
        ShortText MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the patient last name.
        /// </summary>
        ShortText LastName { get; set; }

        /// <summary>
        /// Gets or sets the patient gender.
        /// </summary>
        Gender Gender { get; set; }

        /// <summary>
        /// Gets or sets the patient birthday.
        /// </summary>
        DateTime Birthdate { get; set; }

        /// <summary>
        /// Gets or sets the patient identifier.
        /// </summary>
        ShortText Identifier { get; set; }

        /// <summary>
        /// Gets or sets the first patient's address.
        /// </summary>
        string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the second patient's address.
        /// </summary>
        string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the patient city.
        /// </summary>
        string City { get; set; }

        /// <summary>
        /// Gets or sets the patient state.
        /// </summary>
        string State { get; set; }

        /// <summary>
        /// Gets or sets the patient country.
        /// </summary>
        string Country { get; set; }

        /// <summary>
        /// Gets or sets the patient zip code. Can include both 5 and 9 digit zip codes.
        /// </summary>
        string ZipCode { get; set; }

        /// <summary>
        /// Gets or sets the patient phone number.
        /// </summary>
        string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the patient email.
        /// </summary>
        string Email { get; set; }

        #endregion

        #region METHODS

        /// <summary>
        /// Determines whether two patient demographic are the same.
        /// </summary>
        /// <param name="patientDemographics">The patient demographic to compare.</param>
        /// <returns></returns>
        bool IsSamePerson(IPatientDemographics patientDemographics);

        #endregion
    }
}
