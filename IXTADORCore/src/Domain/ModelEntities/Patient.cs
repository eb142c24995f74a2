/*
 * Patient is a domain entity whose fields are each held in a tracked property object created by
 * its own PropertyFactory, and change detection, reset, equality, hashing and serialization of
 * those values are handed to that factory. Each constructor only decides where the starting values
 * come from: a blank or demographic Initializer, another Patient, or serialized data. It then
 * passes that source to CtorHelper as a value chooser. Serialized data is routed by its version
 * marker, and data without a marker is read through a chooser that maps older stored names onto
 * current ones. Sessions are kept both in an entity-based HashSet and in the tracked sessions
 * property, and Add and Remove rebuild the property from the set after every change.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

#endregion

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    public class Patient
        : DomainEntity,
            IPatient,
            IDataErrorInfo
    {
        #region Nested type: Initializer

        /// <summary>
        /// Plain settable IPatient used only as a source of starting values for the constructors;
        /// EntityId and Sessions have private setters that are never called here, so they keep
        /// their default values.
        /// </summary>
        private class Initializer : IPatient
        {
            #region IPatient Members

            public Guid EntityId { get; private set; }
            public ShortText FirstName { get; set; }
            public ShortText LastName { get; set; }
            public ShortText MiddleName { get; set; }
            public Gender Gender { get; set; }
            public DateTime Birthdate { get; set; }
            public ShortText Identifier { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Country { get; set; }
            public string ZipCode { get; set; }
            public string PhoneNumber { get; set; }
            public string Email { get; set; }
            public IEnumerable<Session> Sessions { get; private set; }

            public bool IsSamePerson(IPatientDemographics patientDemographics)
            {
                throw new NotImplementedException();
            }

            public void Add(Session session)
            {
                throw new NotImplementedException();
            }

            public T FindSession<T>(Predicate<T> match) where T : Session
            {
                throw new NotImplementedException();
            }

            #endregion
        }

        #endregion

        #region Nested type: Version10ToVersion11

        /// <summary>
        /// Value chooser for patient data written without a version marker; it reads through the
        /// base DeserializerValueChooser but substitutes older stored names for the identifier and
        /// the session list.
        /// </summary>
        private class Version10ToVersion11 : DeserializerValueChooser<IPatient>
        {
            private const string OldVersion = "1.0";
            private const string FromVersionIdentifierName = "Id";

            public Version10ToVersion11(IObjectSource objectSource)
                : base(objectSource)
            {
                ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                // Any version other than absent or "1.0" throws, so this chooser is never applied
                // to data it does not understand; CreateValueChooser only builds it when the
                // version is null, so on that path the check passes.
                string version = SerializableUtil.ReadVersion(objectSource);
                if ((version != null) && (version != OldVersion))
                {
                    throw new FrameworkException(
                        SerializableUtil.NewerDataPhrase,
                        GenericDescriptionPhrase);
                }
            }

            /// <summary>
            /// Wraps the base lookup so that a request for IdentifierPropertyName reads the stored
            /// "Id" entry instead; every other name passes through unchanged.
            /// </summary>
            public override Func<string, ShortText> Choose(Func<IPatient, ShortText> f)
            {
                Func<string, ShortText> choose = base.Choose(f);

                return name => choose(IdentifierPropertyName == name ? FromVersionIdentifierName : name);
            }

            /// <summary>
            /// For collections, a request for SessionsPropertyName gathers every stored "Session"
            /// entry through ChooseAll instead of reading one named list; other names use the base
            /// lookup.
            /// </summary>
            public override Func<string, List<TResult>> Choose<TResult>(Func<IPatient, IEnumerable<TResult>> f)
            {
                Func<string, List<TResult>> choose = base.Choose(f);

                return name =>
                {
                    if (SessionsPropertyName == name)
                    {
                        return ChooseAll<TResult>(new[] { "Session" });
                    }

                    return choose(name);
                };
            }
        }

        #endregion

        #region static Fields and Properties

        /// <summary>
        /// Description text for the newer-data errors thrown by CreateValueChooser and by
        /// Version10ToVersion11.
        /// </summary>
        private static readonly string GenericDescriptionPhrase = Properties.Resources.PatientPhrase;

        /// <summary>
        /// Property names come from lambda expressions instead of string literals, so renaming a
        /// property keeps these keys in step; they name the tracked properties in CtorHelper and
        /// the lookups in Version10ToVersion11.
        /// </summary>
        public static readonly string BirthdatePropertyName =
            GetPropertyName(x => x.Birthdate);

        public static readonly string FirstNamePropertyName =
            GetPropertyName(x => x.FirstName);

        public static readonly string LastNamePropertyName =
            GetPropertyName(x => x.LastName);

        public static readonly string MiddleNamePropertyName =
            GetPropertyName(x => x.MiddleName);

        public static readonly string GenderPropertyName =
            GetPropertyName(x => x.Gender);

        public static readonly string IdentifierPropertyName =
            GetPropertyName(x => x.Identifier);

        public static readonly string Address1PropertyName =
            GetPropertyName(x => x.Address1);

        public static readonly string Address2PropertyName =
            GetPropertyName(x => x.Address2);

        public static readonly string CityPropertyName =
            GetPropertyName(x => x.City);

        public static readonly string StatePropertyName =
            GetPropertyName(x => x.State);

        public static readonly string ZipCodePropertyName =
            GetPropertyName(x => x.ZipCode);

        public static readonly string CountryPropertyName =
            GetPropertyName(x => x.Country);

        public static readonly string PhoneNumberPropertyName =
            GetPropertyName(x => x.PhoneNumber);

        public static readonly string EmailPropertyName =
            GetPropertyName(x => x.Email);

        public static readonly string SessionsPropertyName =
            GetPropertyName(x => x.Sessions);

        /// <summary>
        /// Element name assigned to the serializer in Serialize.
        /// </summary>
        public const string Moniker = "Patient";

        /// <summary>
        /// Version written by Serialize; on read, data marked with this value or with the suite
        /// schema version below is accepted directly by CreateValueChooser.
        /// </summary>
        private const string VersionValue = "1.2";
        private const string SuitePatientSchemaVersionValue = "1.1";

        /// <summary>
        /// Evaluated once when the type is initialized, so every patient made by the parameterless
        /// constructor gets this same moment as its birthdate, not the time of its own
        /// construction.
        /// </summary>
        public static readonly DateTime DefaultBirthdate = DateTime.Now;

        #endregion

        #region Fields

        /// <summary>
        /// Owns every tracked property below; created first in CtorHelper and used by IsChanged,
        /// ResetIsChanged, Serialize, Equals, GetHashCode and Dispose.
        /// </summary>
        private PropertyFactory<Patient> propertyFactory;

        private Property<DateTime> birthdateProperty;
        private Property<ShortText> firstNameProperty;
        private Property<Gender> genderProperty;
        private Property<ShortText> identifierProperty;
        private Property<ShortText> lastNameProperty;
        private Property<ShortText> middleNameProperty;
        private Property<string> address1Property;
        private Property<string> address2Property;
        private Property<string> cityProperty;
        private Property<string> stateProperty;
        private Property<string> zipCodeProperty;
        private Property<string> countryProperty;
        private Property<string> phoneNumberProperty;
        private Property<string> emailProperty;
        private Property<List<Session>> sessionsProperty;
        /// <summary>
        /// Holds the sessions under an entity-based comparer so the same session is not kept twice;
        /// sessionsProperty is rebuilt from this set after each Add or Remove.
        /// </summary>
        private HashSet<Session> sessions;

        #endregion

        /// <summary>
        /// Blank patient: names, identifier and contact fields start unset, gender is Unknown and
        /// the birthdate is DefaultBirthdate.
        /// </summary>
        public Patient()
        {
            var initializer = new Initializer
            {
                Birthdate = DefaultBirthdate,
                Gender = Gender.Unknown
            };

            CtorHelper(new DelegateValueChooser<IPatient>(initializer));
        }

        /// <summary>
        /// Copy constructor: the source Patient itself serves as the IPatient value source, so each
        /// field, sessions included, is read from it; Clone relies on this.
        /// </summary>
        public Patient(Patient other)
            : base(other)
        {
            var patient = ArgumentUtil.VerifyMandatoryArgument(other, "other");

            CtorHelper(new DelegateValueChooser<IPatient>(patient));
        }

        /// <summary>
        /// Copies the demographic and contact fields into an Initializer; sessions are not taken
        /// from the source.
        /// </summary>
        public Patient(IPatientDemographics other)
            : base(other)
        {
            var initializer = new Initializer
            {
                FirstName = other.FirstName,
                LastName = other.LastName,
                MiddleName = other.MiddleName,
                Birthdate = other.Birthdate,
                Gender = other.Gender,
                Identifier = other.Identifier,
                //Address
                Address1 = other.Address1,
                Address2 = other.Address2,
                City = other.City,
                State = other.State,
                Country = other.Country,
                ZipCode = other.ZipCode,

                PhoneNumber = other.PhoneNumber,
                Email = other.Email
            };

            CtorHelper(new DelegateValueChooser<IPatient>(initializer));
        }

        /// <summary>
        /// Rebuilds a patient from serialized data; the chooser picked by CreateValueChooser
        /// decides which stored entry feeds each field.
        /// </summary>
        public Patient(IObjectSource objectSource)
            : base(objectSource)
        {
            ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

            CtorHelper(CreateValueChooser(objectSource));
        }

        private void CtorHelper(IValueChooser<IPatient> initialValueChooser)
        {
            #region Local Stuff

            // The factory must exist before any CreateProperty call below; it receives
            // OnPropertyChangedEvent so the properties it creates can report changes through this
            // entity.
            propertyFactory = new PropertyFactory<Patient>(OnPropertyChangedEvent);

            #endregion

            // Each call registers a property under its public name, fills the matching field
            // through the out parameter, and takes its starting value from the chooser's lookup
            // for that IPatient member.
            propertyFactory.CreateProperty(
                FirstNamePropertyName,
                out firstNameProperty,
                initialValueChooser.Choose(x => x.FirstName));

            propertyFactory.CreateProperty(
                LastNamePropertyName,
                out lastNameProperty,
                initialValueChooser.Choose(x => x.LastName));

            propertyFactory.CreateProperty(
                MiddleNamePropertyName,
                out middleNameProperty,
                initialValueChooser.Choose(x => x.MiddleName));

            propertyFactory.CreateProperty(
                GenderPropertyName,
                out genderProperty,
                initialValueChooser.Choose(x => x.Gender));

            propertyFactory.CreateProperty(
                BirthdatePropertyName,
                out birthdateProperty,
                initialValueChooser.Choose(x => x.Birthdate));

            propertyFactory.CreateProperty(
                IdentifierPropertyName,
                out identifierProperty,
                initialValueChooser.Choose(x => x.Identifier));

            //Address
            propertyFactory.CreateProperty(
                Address1PropertyName,
                out address1Property,
                initialValueChooser.Choose(x => x.Address1));

            propertyFactory.CreateProperty(
                Address2PropertyName,
                out address2Property,
                initialValueChooser.Choose(x => x.Address2));

            propertyFactory.CreateProperty(
                CityPropertyName,
                out cityProperty,
                initialValueChooser.Choose(x => x.City));

            propertyFactory.CreateProperty(
                StatePropertyName,
                out stateProperty,
                initialValueChooser.Choose(x => x.State));

            propertyFactory.CreateProperty(
                ZipCodePropertyName,
                out zipCodeProperty,
                initialValueChooser.Choose(x => x.ZipCode));

            propertyFactory.CreateProperty(
                CountryPropertyName,
                out countryProperty,
                initialValueChooser.Choose(x => x.Country));

            propertyFactory.CreateProperty(
                PhoneNumberPropertyName,
                out phoneNumberProperty,
                initialValueChooser.Choose(x => x.PhoneNumber));

            propertyFactory.CreateProperty(
                EmailPropertyName,
                out emailProperty,
                initialValueChooser.Choose(x => x.Email));

            propertyFactory.CreateProperty(
                SessionsPropertyName,
                out sessionsProperty,
                initialValueChooser.Choose(x => x.Sessions));

            // The set is filled only after sessionsProperty exists, from that property's starting
            // value with null entries skipped; from then on Add and Remove keep set and property
            // in step.
            sessions = new HashSet<Session>(new EntityEqualityComparer<Session>());

            foreach (var session in sessionsProperty.Value.Where(session => session != null))
            {
                sessions.Add(session);
            }
        }

        /// <summary>
        /// Picks a reader by the stored version: "1.2" or "1.1" use the plain deserializing
        /// chooser, a missing version uses Version10ToVersion11, and any other value, such as
        /// "2.0", throws the newer-data error.
        /// </summary>
        private static DeserializerValueChooser<IPatient> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);

            if ((version == VersionValue) || (version == SuitePatientSchemaVersionValue))
            {
                return new DeserializerValueChooser<IPatient>(objectSource);
            }

            if (version == null)
            {
                return new Version10ToVersion11(objectSource);
            }

            throw new FrameworkException(
                SerializableUtil.NewerDataPhrase,
                GenericDescriptionPhrase);
        }

        #region Public Properties

        /// <summary>
        /// Each accessor reads or writes the tracked property object that the factory created, not
        /// a plain field.
        /// </summary>
        public ShortText FirstName
        {
            get { return firstNameProperty.Value; }
            set { firstNameProperty.Value = value; }
        }

        public ShortText LastName
        {
            get { return lastNameProperty.Value; }
            set { lastNameProperty.Value = value; }
        }

        public ShortText MiddleName
        {
            get { return middleNameProperty.Value; }
            set { middleNameProperty.Value = value; }
        }

        public ShortText Identifier
        {
            get { return identifierProperty.Value; }
            set { identifierProperty.Value = value; }
        }

        public Gender Gender
        {
            get { return genderProperty.Value; }
            set { genderProperty.Value = value; }
        }

        public DateTime Birthdate
        {
            get { return birthdateProperty.Value; }
            set { birthdateProperty.Value = value; }
        }

        /// <summary>
        ///     Patient address line 1
        /// </summary>
        public string Address1
        {
            get { return address1Property.Value; }
            set { address1Property.Value = value; }
        }

        /// <summary>
        ///     Patient address line 2
        /// </summary>
        public string Address2
        {
            get { return address2Property.Value; }
            set { address2Property.Value = value; }
        }

        /// <summary>
        ///     Patient address city
        /// </summary>
        public string City
        {
            get { return cityProperty.Value; }
            set { cityProperty.Value = value; }
        }

        /// <summary>
        ///     Patient address state
        /// </summary>
        public string State
        {
            get { return stateProperty.Value; }
            set { stateProperty.Value = value; }
        }

        /// <summary>
        ///     Patient address country
        /// </summary>
        public string Country
        {
            get { return countryProperty.Value; }
            set { countryProperty.Value = value; }
        }

        /// <summary>
        ///     Patient address postal code
        /// </summary>
        public string ZipCode
        {
            get { return zipCodeProperty.Value; }
            set { zipCodeProperty.Value = value; }
        }

        /// <summary>
        ///     Patient phone number
        /// </summary>
        public string PhoneNumber
        {
            get { return phoneNumberProperty.Value; }
            set { phoneNumberProperty.Value = value; }
        }

        /// <summary>
        ///     Patient email address
        /// </summary>
        public string Email
        {
            get { return emailProperty.Value; }
            set { emailProperty.Value = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the tracked list itself; there is no setter, so membership changes go through
        /// Add and Remove.
        /// </summary>
        public IEnumerable<Session> Sessions
        {
            get { return sessionsProperty.Value; }
        }

        /// <summary>
        /// A null session is ignored, and a session already held under the entity comparer is not
        /// added again. The whole set is then copied into a new SequenceList and assigned, so the
        /// change passes through the property setter instead of altering the old list in place;
        /// because the copy comes from a HashSet, its order is not guaranteed to match insertion
        /// order.
        /// </summary>
        public void Add(Session session)
        {
            if (session == null)
            {
                return;
            }

            sessions.Add(session);
            sessionsProperty.Value = new SequenceList<Session>(sessions);
        }

        /// <summary>
        /// Copies the sessions of type T into a List and returns the first one that match accepts,
        /// or null when none does; a null match makes List.Find throw ArgumentNullException.
        /// </summary>
        public T FindSession<T>(Predicate<T> match)
            where T : Session
        {
            var typed = sessionsProperty.Value.OfType<T>();

            var list = new List<T>(typed);

            return list.Find(match);
        }

        /// <summary>
        /// A null sequence is ignored, and sessions that are not held are skipped by
        /// HashSet.Remove. The property is then reassigned from the remaining set just as in Add;
        /// removed sessions are not disposed here.
        /// </summary>
        public void Remove(IEnumerable<Session> enumerable)
        {
            if (enumerable == null)
            {
                return;
            }

            foreach (var session in enumerable)
            {
                sessions.Remove(session);
            }

            sessionsProperty.Value = new SequenceList<Session>(sessions);
        }
        
        /// <summary>
        /// Resolves the member named in the lambda through TypeUtil.
        /// </summary>
        private static string GetPropertyName(Expression<Func<Patient, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region IPatient Members

        /// <summary>
        /// Matches on Identifier alone: true only when both identifiers are non-null and equal
        /// under ShortText.Equals. For example, two patients that both have identifier "P-1" match
        /// whatever their names, while a null argument or a null identifier on this patient gives
        /// false.
        /// </summary>
        public bool IsSamePerson(IPatientDemographics patientDemographics)
        {
            return PatientDemographics.IsSamePerson(this, patientDemographics);
        }

        #endregion

        #region IDomainObject Members

        /// <summary>
        /// Delegates to the factory, which holds every property created in CtorHelper.
        /// </summary>
        public override bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        /// <summary>
        /// Copies the fourteen scalar values from another patient through each property's Refresh
        /// instead of its Value setter; sessions are left untouched, and a null source does
        /// nothing.
        /// </summary>
        public void Refresh(Patient fromPatient)
        {
            if (fromPatient == null)
            {
                return;
            }

            firstNameProperty.Refresh(fromPatient.firstNameProperty.Value);
            lastNameProperty.Refresh(fromPatient.lastNameProperty.Value);
            middleNameProperty.Refresh(fromPatient.middleNameProperty.Value);
            genderProperty.Refresh(fromPatient.genderProperty.Value);
            birthdateProperty.Refresh(fromPatient.birthdateProperty.Value);
            identifierProperty.Refresh(fromPatient.identifierProperty.Value);
            address1Property.Refresh(fromPatient.address1Property.Value);
            address2Property.Refresh(fromPatient.address2Property.Value);
            cityProperty.Refresh(fromPatient.cityProperty.Value);
            stateProperty.Refresh(fromPatient.stateProperty.Value);
            zipCodeProperty.Refresh(fromPatient.zipCodeProperty.Value);
            countryProperty.Refresh(fromPatient.countryProperty.Value);
            phoneNumberProperty.Refresh(fromPatient.phoneNumberProperty.Value);
            emailProperty.Refresh(fromPatient.emailProperty.Value);
        }

        /// <summary>
        /// A null serializer is ignored. Base entity data is written before the property values,
        /// followed by the element name and both version markers, which CreateValueChooser reads
        /// back to choose a reader.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
            SerializableUtil.WriteSuitePatientSchemaVersion(serializer, SuitePatientSchemaVersionValue);
        }

        public Patient Clone()
        {
            return new Patient(this);
        }

        #region Override Object Members

        /// <summary>
        /// Two patients are equal when they are the same reference, or when both the base entity
        /// comparison and the factory comparison of property values agree; any object that is not a
        /// Patient gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var that = obj as Patient;

            if (that == null)
            {
                return false;
            }

            return base.Equals(obj) && propertyFactory.Equals(that.propertyFactory);
        }

        /// <summary>
        /// Produces text such as "Patient: Id = &lt;EntityId&gt;, Full Name = &lt;name&gt;", with
        /// the name built by PatientUtil.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "{0}: Id = {1}, Full Name = {2}",
                typeof(Patient).Name,
                EntityId,
                PatientUtil.GetFullName(this));
        }

        /// <summary>
        /// Combines the same two parts that Equals compares, so equal patients get equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        #endregion

        /// <summary>
        /// Gives this patient a new random identity, while SetEntityId assigns a given one; both
        /// write the base class's entityId field directly.
        /// </summary>
        public void ResetEntityId()
        {
            entityId = Guid.NewGuid();
        }

        public void SetEntityId(Guid uniqueId)
        {
            entityId = uniqueId;
        }

        /// <summary>
        /// Disposes the base and the factory, then each session in the list, and finally empties
        /// both the list and the set so no disposed session stays reachable from this patient.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            foreach (Session session in sessionsProperty.Value)
            {
                session.Dispose();
            }

            sessionsProperty.Value.Clear();
            sessions.Clear();
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get { throw new NotImplementedException(); }
        }

        public string this[string columnName]
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
