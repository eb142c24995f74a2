using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Ixtador.Wpf.Properties;

namespace ValbeLia.IxtadorSuiteCore.Source.Views
{
    /// <summary>
    /// The ViewModel for any Test (test battery).  It's a view of the test battery's specific properties 
    /// that the user will want to see on one grid.
    /// </summary>
    public class BatchTestBatteryViewModel : ViewModel
    {
        /// <summary>
        /// Name of the TestDate property, used to get/set the property in code.  The property value is the 
        /// creation date of the first Test belonging to this test battery (or DateTime.MinValue if no Tests are found).
        /// Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.TesDate)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string TestDatePropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.TestDate);

        /// <summary>
        /// Name of the PatientLastName property, used to get/set the property in code.  The property value is the 
        /// patient's last name in the test battery.  Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.PatientLastName)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string PatientLastNamePropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.PatientLastName);

        /// <summary>
        /// Name of the PatientFirstName property, used to get/set the property in code.  The property value is the 
        /// patient's first name in the test battery.  Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.PatientFirstName)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string PatientFirstNamePropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.PatientFirstName);

        /// <summary>
        /// Name of the PatientBirthdate property, used to get/set the property in code.  The property value is the 
        /// patient's birthdate in the test battery.  Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.PatientBirthdate)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string PatientBirthdatePropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.PatientBirthdate);

        /// <summary>
        /// Name of the PatientId property, used to get/set the property in code.  The property value is the 
        /// patient's id in the test battery.  Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.PatientId)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string PatientIdPropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.PatientId);

        /// <summary>
        /// Name of the PatientGender property, used to get/set the property in code.  The property value is the 
        /// patient's gender in the test battery.  Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.PatientGender)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string PatientGenderPropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.PatientGender);

        /// <summary>
        /// Name of the InstrumentSerialNumber property, used to get/set the property in code.  The property value is the 
        /// SerialNumber property of the FIRST Test object in the TestBattery.
        /// Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.InstrumentSerialNumber)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string InstrumentSerialNumberPropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.InstrumentSerialNumber);

        /// <summary>
        /// Name of the TestBattery property, used to get/set the property in code.  The property stores the TestBattery that this BatchTestBatteryViewModel is 
        /// representing.
        /// Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.TestBattery)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string TestBatteryPropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.TestBattery);

        /// <summary>
        /// Name of the TestName property, used to get/set the property in code.  The property stores the TestBattery's name that this BatchTestBatteryViewModel is 
        /// representing.
        /// Use this rather than the ' ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName&lt;BatchTestBatteryViewModel&gt;(x => x.TestName)' syntax because of 
        /// the time it takes to execute that operation (addtional seconds).
        /// </summary>
        public static readonly string TestNamePropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.TestName);

        /// <summary>
        /// Name of the TestGeneralAttribute1 property, used to get/set the property in code.  The property value is the 
        /// patient's test ear name of the diagnostic tympanograms in the test battery (if applicable, otherwise empty string).
        /// </summary>
        public static readonly string TestGeneralAttribute1PropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.TestGeneralAttribute1);
        /// <summary>
        /// Name of the TestGeneralAttribute2 property, used to get/set the property in code.  The property value is the 
        /// patient's test ear name of the reflex tympanograms in the test battery (if applicable, otherwise empty string).
        /// </summary>
        public static readonly string TestGeneralAttribute2PropertyName = TypeUtil.GetPropertyName<BatchTestBatteryViewModel>(x => x.TestGeneralAttribute2);

        /// <summary>
        /// All property objects are assigned only through the out parameters in the constructor,
        /// which keeps them readonly; each public property below reads and writes its Value.
        /// </summary>
        private readonly Property<DateTime> testDateProperty;
        private readonly Property<String> patientLastNameProperty;
        private readonly Property<string> patientFirstNameProperty;
        private readonly Property<DateTime> patientBirthdateProperty;
        private readonly Property<string> patientIdProperty;
        private readonly Property<string> patientGenderProperty;
        private readonly Property<string> instrumentSerialNumberProperty;
        private readonly Property<TestBattery<Test>> testBatteryProperty;
        private readonly Property<string> testNameProperty;
        private readonly Property<String> testGeneralAttribute1Property;
        private readonly Property<String> testGeneralAttribute2Property;

        #region Constructor

        public BatchTestBatteryViewModel(string testName, TestBattery<Test> testBattery)
        {
            // Every property built by this factory gets OnPropertyChangedEvent as its change
            // callback, so the public setters below go through it.
            var propertyFactory = new PropertyFactory<BatchTestBatteryViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TestDatePropertyName, out testDateProperty, GetTestDate(testBattery));
            propertyFactory.CreateProperty(PatientLastNamePropertyName, out patientLastNameProperty, testBattery?.PatientDemographics?.LastName ?? string.Empty);
            propertyFactory.CreateProperty(PatientFirstNamePropertyName, out patientFirstNameProperty, testBattery?.PatientDemographics?.FirstName ?? string.Empty);
            // DateTime.MinValue.AddYears(1969) is 1 January 1970. A birthdate equal to that, or
            // missing demographics, is stored as DateTime.MinValue, which ConvertBirthDate then
            // shows as an empty string.
            propertyFactory.CreateProperty(PatientBirthdatePropertyName, out patientBirthdateProperty, testBattery?.PatientDemographics == null || testBattery.PatientDemographics?.Birthdate == DateTime.MinValue.AddYears(1969) ? DateTime.MinValue : testBattery.PatientDemographics.Birthdate);
            propertyFactory.CreateProperty(PatientIdPropertyName, out patientIdProperty, testBattery?.PatientDemographics?.Identifier ?? string.Empty);
            // Unlike the other patient text fields, gender has no empty-string fallback. It stays
            // null when the battery, its demographics or its gender is null.
            propertyFactory.CreateProperty(PatientGenderPropertyName, out patientGenderProperty, testBattery?.PatientDemographics?.Gender?.Moniker);
            propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty, testBattery);
            propertyFactory.CreateProperty(TestNamePropertyName, out testNameProperty, testName);
            // A null battery gives a null serial number. The battery is copied into a list only to
            // index its first element.
            propertyFactory.CreateProperty(InstrumentSerialNumberPropertyName, out instrumentSerialNumberProperty, testBattery?.ToList()[0]?.InstrumentSerialNumber); // first Test item (so only use this model with InstrumentSerialNumber commonality)
            // Both attribute columns start empty so that they stay empty when
            // SetupTestAttributeColumns returns early or finds no matching ear.
            propertyFactory.CreateProperty(TestGeneralAttribute1PropertyName, out testGeneralAttribute1Property, String.Empty);
            propertyFactory.CreateProperty(TestGeneralAttribute2PropertyName, out testGeneralAttribute2Property, String.Empty);

            // This must run after the attribute properties are created, because it writes to their
            // Value.
            SetupTestAttributeColumns(testBattery);
        }

        #endregion Constructor

        #region Public Properties

        public DateTime TestDate
        {
            get => testDateProperty.Value;
            set => testDateProperty.Value = value;
        }

        public string PatientLastName
        {
            get => patientLastNameProperty.Value;
            set => patientLastNameProperty.Value = value;
        }

        public string PatientFirstName
        {
            get => patientFirstNameProperty.Value;
            set => patientFirstNameProperty.Value = value;
        }

        public DateTime PatientBirthdate
        {
            get => patientBirthdateProperty.Value;
            set => patientBirthdateProperty.Value = value;
        }

        public string BirthDate => ConvertBirthDate();

        /// <summary>
        /// DateTime.MinValue marks an absent birthdate and becomes an empty cell. Any other date
        /// uses the invariant culture's general pattern, e.g. 15 March 1990 gives "03/15/1990
        /// 00:00:00", whatever the user's locale.
        /// </summary>
        private string ConvertBirthDate()
        {
            if (patientBirthdateProperty.Value == DateTime.MinValue)
            {
                return string.Empty;
            }
            return patientBirthdateProperty.Value.ToString(CultureInfo.InvariantCulture);
        }

        public string PatientId
        {
            get => patientIdProperty.Value;
            set => patientIdProperty.Value = value;
        }

        public string PatientGender
        {
            get => patientGenderProperty.Value;
            set => patientGenderProperty.Value = value;
        }

        public string InstrumentSerialNumber
        {
            get => instrumentSerialNumberProperty.Value;
            set => instrumentSerialNumberProperty.Value = value;
        }

        public TestBattery<Test> TestBattery
        {
            get => testBatteryProperty.Value;
            set => testBatteryProperty.Value = value;
        }
        public string TestName
        {
            get => testNameProperty.Value;
            set => testNameProperty.Value = value;
        }
        public string TestGeneralAttribute1
        {
            get => testGeneralAttribute1Property.Value;
            set => testGeneralAttribute1Property.Value = value;
        }
        public string TestGeneralAttribute2
        {
            get => testGeneralAttribute2Property.Value;
            set => testGeneralAttribute2Property.Value = value;
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Returns the CreationDate of the first test in enumeration order and stops there. A null
        /// or empty battery gives DateTime.MinValue. Nothing here sorts the tests, so this is the
        /// earliest date only if the battery yields its tests in that order.
        /// </summary>
        private static DateTime GetTestDate(IEnumerable<Test> testBattery)
        {
            var ret = DateTime.MinValue;
            if (testBattery == null) { return ret; }
            foreach (var t in testBattery)
            {
                return t.CreationDate;
            }
            return ret;
        }


        /// <summary>
        /// Returns true at the first DiagnosticTympanometry or ReflexGrowthTympanometry whose
        /// OriginatingDevice equals TympanometerTypes.Allegro. Tests of any other type are ignored.
        /// The argument must not be null, and the only caller checks that first.
        /// </summary>
        private bool IsTestFromAllegro(IEnumerable<Test> testBattery) // see if one tympanometry in the test battery comes from an Allegro
        {
            bool ret = false;

            foreach (var t in testBattery)
            {
                if (t is DiagnosticTympanometry)
                {
                    // The continue moves on to the next test, so a non-Allegro tympanogram does
                    // not end the search.
                    if (!Equals(((DiagnosticTympanometry)t).OriginatingDevice, TympanometerTypes.Allegro)) { continue;}
                    ret = true;
                    break;
                }
                if (t is ReflexGrowthTympanometry)
                {
                    if (!Equals(((ReflexGrowthTympanometry)t).OriginatingDevice, TympanometerTypes.Allegro)) { continue; }
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Fills the two test attribute columns with the ear(s) of the diagnostic and the reflex tympanograms
        /// when the test battery comes from an Allegro; otherwise both columns stay empty.
        /// </summary>
        /// <param name="testBattery"></param>
        private void SetupTestAttributeColumns(IEnumerable<Test> testBattery)
        {
            if (testBattery == null) { return; }

            // The battery is turned into a list once, so the Allegro check and both FindAll calls
            // walk the same list instead of enumerating the battery three times.
            List<Test> tests = testBattery.ToList();
            // One tympanogram from TympanometerTypes.Allegro is enough. After that, the ear
            // columns count every diagnostic and reflex tympanogram in the battery, whatever its
            // device.
            if (!IsTestFromAllegro(tests)) 
            {
                // Both columns are set to empty again here, so the row shows nothing for batteries
                // without an Allegro tympanogram.
                testGeneralAttribute1Property.Value = string.Empty;
                testGeneralAttribute2Property.Value = string.Empty;
                return;
            }

            // Each flag records whether at least one tympanogram of that kind was taken on that
            // ear. Duplicates for the same ear just set the flag again.
            bool fLeftDiag = false;
            bool fRightDiag = false;
            bool fLeftReflex = false;
            bool fRightReflex = false;

            // Diagnostic and reflex tympanograms are collected separately, because each kind fills
            // its own column: diagnostic into attribute 1, reflex into attribute 2.
            var diagnosticTags = tests.FindAll(t => t is DiagnosticTympanometry);
            var reflexTags = tests.FindAll(r => r is ReflexGrowthTympanometry);

            foreach (var t in diagnosticTags)
            {
                if (t is DiagnosticTympanometry)
                {
                    // An Ear value other than Left or Right sets no flag.
                    if (Equals(((DiagnosticTympanometry)t).Ear, Ear.Left)) { fLeftDiag = true; }
                    if (Equals(((DiagnosticTympanometry)t).Ear, Ear.Right)) { fRightDiag = true; }
                }
            }

            foreach (var t in reflexTags)
            {
                var r = t as ReflexGrowthTympanometry;
                if (r != null)
                {
                    if (Equals(r.Ear, Ear.Left)) { fLeftReflex = true; }
                    if (Equals(r.Ear, Ear.Right)) { fRightReflex = true; }
                }
            }

            // diags first:
            if (fLeftDiag && fRightDiag)
                testGeneralAttribute1Property.Value = Resources.GenAttribBothEarPhrase;
            else
            {
                // Both flags cannot be true in this branch, so at most one assignment runs. With
                // neither flag set, the column keeps its empty string. For example, left and right
                // diagnostic tests with only a right reflex test give the both-ears phrase in
                // column 1 and the right-ear phrase in column 2.
                if (fLeftDiag)
                {
                    testGeneralAttribute1Property.Value = Resources.GenAttribLeftEarPhrase;
                }
                if (fRightDiag)
                {
                    testGeneralAttribute1Property.Value = Resources.GenAttribRightEarPhrase;
                }
            }

            // reflex next:
            if (fLeftReflex && fRightReflex)
                testGeneralAttribute2Property.Value = Resources.GenAttribBothEarPhrase;
            else 
            {
                // Same rule as the diagnostic column: a single ear gives its phrase, and no reflex
                // tympanogram on either ear leaves the column empty.
                if (fLeftReflex)
                {
                    testGeneralAttribute2Property.Value = Resources.GenAttribLeftEarPhrase;
                }
                if (fRightReflex)
                {
                    testGeneralAttribute2Property.Value = Resources.GenAttribRightEarPhrase;
                }
            }
        }
        #endregion Private Methods
    }
}
