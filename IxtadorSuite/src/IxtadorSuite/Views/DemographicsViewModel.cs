/*
 * Exposes one patient's demographics as bindable properties. Each getter reads the held patient,
 * and each setter goes through Set, which writes to that patient and raises the change event for
 * that field. Replacing the patient raises change events for every name in FieldPropertyNames, so
 * bound views refresh all fields at once. With no patient, getters give null and setters change
 * nothing.
 */
namespace ValbeLia.IxtadorSuite.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

    /// <summary>
    /// Base view model of the patient demographics fields: the patient whose demographics are shown,
    /// each field as text the view edits, and the configured label of each field. The fields read
    /// and write the patient this view model holds (an edit screen holds a copy).
    /// </summary>
    public class DemographicsViewModel : ViewModel
    {
        /// <summary>
        /// Every field property must be listed here, or its bound view keeps the old patient's
        /// value after Patient is replaced.
        /// </summary>
        private static readonly string[] FieldPropertyNames =
        {
            nameof(Identifier), nameof(FirstName), nameof(MiddleName), nameof(LastName), nameof(Birthdate), nameof(Gender),
            nameof(Address1), nameof(Address2), nameof(City), nameof(State), nameof(ZipCode), nameof(Country),
            nameof(PhoneNumber), nameof(Email)
        };

        private Patient patient;

        private bool isEditable;

        public virtual Patient Patient
        {
            get => patient;
            set
            {
                // The field values change with the patient, so each field raises its own change
                // event after Patient itself.
                patient = value;
                RaisePropertyChangedEvent(nameof(Patient));
                foreach (var name in FieldPropertyNames)
                {
                    RaisePropertyChangedEvent(name);
                }
            }
        }

        public string Identifier
        {
            get => patient?.Identifier;
            // Identifier and the three name fields pass through ShortText.Convert; the address,
            // contact and gender fields are stored as given.
            set => Set(p => p.Identifier = ShortText.Convert(value), nameof(Identifier));
        }

        public string FirstName
        {
            get => patient?.FirstName;
            set => Set(p => p.FirstName = ShortText.Convert(value), nameof(FirstName));
        }

        public string MiddleName
        {
            get => patient?.MiddleName;
            set => Set(p => p.MiddleName = ShortText.Convert(value), nameof(MiddleName));
        }

        public string LastName
        {
            get => patient?.LastName;
            set => Set(p => p.LastName = ShortText.Convert(value), nameof(LastName));
        }

        public DateTime? Birthdate
        {
            // DateTime's default value stands for no birthdate. The getter shows it as null, and
            // the setter stores null back as that default, so clearing the date round-trips.
            get => patient == null || patient.Birthdate == default(DateTime) ? (DateTime?)null : patient.Birthdate;
            set => Set(p => p.Birthdate = value ?? default(DateTime), nameof(Birthdate));
        }

        public Gender Gender
        {
            // Null when no patient is held.
            get => patient?.Gender;
            set => Set(p => p.Gender = value, nameof(Gender));
        }

        /// <summary>
        /// Every Gender value, as the choices for the gender field.
        /// </summary>
        public IEnumerable<Gender> Genders => Enumeration<Gender>.Values;

        public string Address1
        {
            get => patient?.Address1;
            set => Set(p => p.Address1 = value, nameof(Address1));
        }

        public string Address2
        {
            get => patient?.Address2;
            set => Set(p => p.Address2 = value, nameof(Address2));
        }

        public string City
        {
            get => patient?.City;
            set => Set(p => p.City = value, nameof(City));
        }

        public string State
        {
            get => patient?.State;
            set => Set(p => p.State = value, nameof(State));
        }

        public string ZipCode
        {
            get => patient?.ZipCode;
            set => Set(p => p.ZipCode = value, nameof(ZipCode));
        }

        public string Country
        {
            get => patient?.Country;
            set => Set(p => p.Country = value, nameof(Country));
        }

        public string PhoneNumber
        {
            get => patient?.PhoneNumber;
            set => Set(p => p.PhoneNumber = value, nameof(PhoneNumber));
        }

        public string Email
        {
            get => patient?.Email;
            set => Set(p => p.Email = value, nameof(Email));
        }

        /// <summary>
        /// The label of each field as configured on the user fields page, by field key (FirstName,
        /// LastName, PatientId, DOB, Sex, Address1...).
        /// </summary>
        public IDictionary<string, string> FieldLabels =>
            Enumeration<FieldNames>.Values.ToDictionary(f => f.Key, f => ConfigurableFieldLabels.Instance.GetFieldLabel(f)?.Label ?? f.ToString());

        /// <summary>
        /// SetProperty stores the value and raises the change event.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            set => SetProperty(ref isEditable, value);
        }

        public bool IsSummaryView { get; set; }

        public bool IsInComparedAudiogramMode { get; set; }

        /// <summary>
        /// Without a patient the edit is dropped and no event is raised. Otherwise the patient is
        /// changed first, so listeners see the new value.
        /// </summary>
        private void Set(Action<Patient> change, string propertyName)
        {
            if (patient == null)
            {
                return;
            }

            change(patient);
            RaisePropertyChangedEvent(propertyName);
        }
    }
}
