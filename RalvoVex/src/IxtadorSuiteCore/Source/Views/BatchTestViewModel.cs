/*
 * Holds one ITest as grid-bindable properties, each made by a PropertyFactory that reports changes
 * through OnPropertyChangedEvent. Both constructors go through CtorHelper, which assigns every
 * backing field through out parameters, so no accessor works before it has run. The test date is
 * read from the test once and cannot be set afterwards, while patient id and last name start empty
 * and are filled in later through their setters. OaeScreenerTest gives a typed view of the same
 * Test value.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;

namespace ValbeLia.IxtadorSuiteCore.Source.Views
{
    /// <summary>
    /// The ViewModel for a single Test.  It's a view of the test's specific properties 
    /// that the user will want to see on one grid.
    /// </summary>
    public class BatchTestViewModel : ViewModel
    {
        protected Property<System.DateTime> testDateProperty;
        /// <summary>
        /// Each name is computed once, when the type is first used, so the factory and change
        /// notifications share one string with the property it names.
        /// </summary>
        public static readonly System.String TestDatePropertyName = TypeUtil.GetPropertyName<BatchTestViewModel>(x => x.TestDate);
        protected Property<System.String> patientIdProperty;
        public static readonly System.String PatientIdPropertyName = TypeUtil.GetPropertyName<BatchTestViewModel>(x => x.PatientId);
        protected Property<System.String> patientLastNameProperty;
        public static readonly System.String PatientLastNamePropertyName = TypeUtil.GetPropertyName<BatchTestViewModel>(x => x.PatientLastName);
        protected Property<System.Boolean> autoAssignedProperty;
        public static readonly System.String AutoAssignedPropertyName = TypeUtil.GetPropertyName<BatchTestViewModel>(x => x.AutoAssigned);
        protected Property<ITest> testProperty;
        public static readonly System.String TestPropertyName = TypeUtil.GetPropertyName<BatchTestViewModel>(x => x.Test);


        #region Constructor
        public BatchTestViewModel()
        {
            // With a null test the row has DateTime.MinValue as its date and a null Test, so it
            // carries no test data.
            CtorHelper(null);
        }   // used for table header

        /// <summary>
        /// Constructor allows user to specify a test as the starting value of the test property.
        /// </summary>
        /// <param name="t">The test shown by this view model.</param>
        public BatchTestViewModel(ITest t)
        {
            CtorHelper(t);
        }

        private void CtorHelper(ITest t)
        {
            var pFactory1 = new PropertyFactory<BatchTestViewModel>(OnPropertyChangedEvent);

            // The date is copied here only; assigning Test later leaves TestDate unchanged, and
            // TestDate has no setter.
            pFactory1.CreateProperty(TestDatePropertyName, out testDateProperty, t == null ? DateTime.MinValue : t.CreationDate);
            pFactory1.CreateProperty(PatientIdPropertyName, out patientIdProperty, String.Empty);
            pFactory1.CreateProperty(PatientLastNamePropertyName, out patientLastNameProperty, String.Empty);
            // Unlike the other properties, no starting value is passed for AutoAssigned.
            pFactory1.CreateProperty(AutoAssignedPropertyName, out autoAssignedProperty);
            pFactory1.CreateProperty(TestPropertyName, out testProperty, t);
        }
        #endregion Constructor

        #region Public Properties

        public DateTime TestDate { get { return testDateProperty.Value; } }
        public String PatientId { get { return patientIdProperty.Value; } set { patientIdProperty.Value = value; } }
        public String PatientLastName { get { return patientLastNameProperty.Value; } set { patientLastNameProperty.Value = value; } }
        public Boolean AutoAssigned { get { return autoAssignedProperty.Value; } set { autoAssignedProperty.Value = value; } }
        public ITest Test
        {
            get { return testProperty.Value; }
            set { testProperty.Value = value; }
        }

        public OAEScreenerTest OaeScreenerTest
        {
            // Gives null when Test is null or is some other ITest that is not an OAEScreenerTest.
            get { return Test as OAEScreenerTest; }
        }
        #endregion Public Properties
    }
}
