using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// Plain copy of a patient's identifying and contact details, used to decide whether two
    /// records refer to the same person.
    /// </summary>
    public class PatientDemographics : IPatientDemographics
    {
        public PatientDemographics()
        {
            // A fresh identity is created here; the copy constructor instead takes the source's
            // identity.
            EntityId = Guid.NewGuid();
        }

        /// <summary>
        /// The middle name is copied along with the other details.
        /// </summary>
        public PatientDemographics(IPatientDemographics patientDemographics)
        {
            ArgumentUtil.VerifyMandatoryArgument(patientDemographics, "patientDemographics");

            Birthdate = patientDemographics.Birthdate;
            FirstName = patientDemographics.FirstName;
            MiddleName = patientDemographics.MiddleName;
            Gender = patientDemographics.Gender;
            Identifier = patientDemographics.Identifier;
            LastName = patientDemographics.LastName;
            EntityId = patientDemographics.EntityId;
            //Address
            Address1 = patientDemographics.Address1;
            Address2 = patientDemographics.Address2;
            City = patientDemographics.City;
            State = patientDemographics.State;
            ZipCode = patientDemographics.ZipCode;
            Country = patientDemographics.Country;

            PhoneNumber = patientDemographics.PhoneNumber;
            Email = patientDemographics.Email;
        }

        /// <summary>
        /// These names are fixed strings and are not taken from the properties. DateOfBirth does
        /// not match the Birthdate property.
        /// </summary>
        public static string LastNameProeprtyName = "LastName";
        public static string FirstNameProeprtyName = "FirstName";
        public static string DateOfBirthPropertyName = "DateOfBirth";

        #region IPatientDemographics Members

        /// <summary>
        ///     Last name for this patient
        /// </summary>
        public ShortText LastName { get; set; }

        /// <summary>
        ///     Middle Name for this patient
        /// </summary>
        public ShortText MiddleName { get; set; }

        /// <summary>
        ///     First name for this patient
        /// </summary>
        public ShortText FirstName { get; set; }

        /// <summary>
        ///     Gender of the patient
        /// </summary>
        public Gender Gender { get; set; }

        /// <summary>
        ///     Birthdate for this patient
        /// </summary>
        public DateTime Birthdate { get; set; }

        /// <summary>
        ///     Ixtador Patient ID
        /// </summary>
        public ShortText Identifier { get; set; }

        /// <summary>
        ///     ID for this object in the underlying domain data store.
        /// </summary>
        public Guid EntityId { get; set; }

        /// <summary>
        ///     Patient address line 1
        /// </summary>
        public string Address1 { get; set; }

        /// <summary>
        ///     Patient address line 2
        /// </summary>
        public string Address2 { get; set; }

        /// <summary>
        ///     Patient address city
        /// </summary>
        public string City { get; set; }

        /// <summary>
        ///     Patient address state
        /// </summary>
        public string State { get; set; }

        /// <summary>
        ///     Patient address zip code
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        ///     Patient address country
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        ///     Patient phone number
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        ///     Patient email address
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        ///     Determines if two instances of <see cref="IPatientDemographics" /> represent the same <see cref="Patient" />
        /// </summary>
        /// <param name="patientDemographics0"></param>
        /// <param name="patientDemographics1"></param>
        /// <returns></returns>
        public static bool IsSamePerson(IPatientDemographics patientDemographics0,
            IPatientDemographics patientDemographics1)
        {
            // Only the identifier decides a match. Two nulls, a null side, or a null first
            // identifier never count as the same person.
            if (patientDemographics0 == null && patientDemographics1 == null)
            {
                return false;
            }

            if (patientDemographics0 == null)
            {
                return false;
            }

            ShortText first = patientDemographics0.Identifier;

            // Equality is whatever ShortText.Equals defines for the two identifiers; names and
            // birth date play no part.
            return ((first != null) && (patientDemographics1 != null) && first.Equals(patientDemographics1.Identifier));
        }

        /// <summary>
        ///     Determines if two instances of <see cref="IPatientDemographics" /> represent the same <see cref="Patient" />
        /// </summary>
        /// <param name="patientDemographics"></param>
        /// <returns></returns>
        public bool IsSamePerson(IPatientDemographics patientDemographics)
        {
            return (IsSamePerson(this, patientDemographics));
        }

        #endregion

        /// <summary>
        /// Refreshes these details from the patient they were taken from; a null patient leaves
        /// everything unchanged.
        /// </summary>
        public void UpdateDemographics(Patient patient)
        {
            if (patient == null)
            {
                return;
            }

            // Identity has to match first so that details from another patient are never copied
            // over. Middle name is not copied.
            if (patient.EntityId != EntityId)
            {
                throw new ArgumentException("It is not possible to update patient demographics from a different patient.");
            }

            Birthdate = patient.Birthdate;
            FirstName = patient.FirstName;
            Gender = patient.Gender;
            Identifier = patient.Identifier;
            LastName = patient.LastName;
            //Address
            Address1 = patient.Address1;
            Address2 = patient.Address2;
            City = patient.City;
            State = patient.State;
            ZipCode = patient.ZipCode;
            Country = patient.Country;

            PhoneNumber = patient.PhoneNumber;
            Email = patient.Email;
        }
    }
}
