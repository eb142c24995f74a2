using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuiteCore.Source.Views;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE {
    /// <summary>
    /// View model for one OAE screener test, holding the test, its date, a display status and
    /// whether the status icon shows. The status and icon values are set only by Update.
    /// </summary>
    public class OaeScreenerTestViewModel : BatchTestViewModel {

        /// <summary>
        /// View model default constructor
        /// </summary>
        public OaeScreenerTestViewModel() {
            CtorHelper( null );
        }

        /// <summary>
        /// View model ctor setting the view model to the test
        /// </summary>
        /// <param name="test"></param>
        public OaeScreenerTestViewModel( ITest test ) : this() {
            CtorHelper( test );
        }

        /// <summary>
        /// The test status property.
        /// </summary>
        private Property<TestStatus> testStatusProperty;

        /// <summary>
        /// The test status property name.
        /// </summary>
        private static readonly string TestStatusPropertyName = GetPropertyName( x => x.TestStatus );

        /// <summary>
        /// The status icon visibility property.
        /// </summary>
        private Property<Visibility> statusIconVisibilityProperty;

        /// <summary>
        /// The status icon visibility property name.
        /// </summary>
        private static readonly string StatusIconVisibilityPropertyName = GetPropertyName( x => x.StatusIconVisibility );

        /// <summary>
        /// Property factory - holds all properties
        /// </summary>
        private PropertyFactory<OaeScreenerTestViewModel> propertyFactory;

        /// <summary>
        /// Gets the test status (overall pass/fail/refer).
        /// </summary>
        public TestStatus TestStatus {
            get => testStatusProperty.Value;
        }

        /// <summary>
        /// Gets or sets the visibility of the status icon.
        /// </summary>
        public Visibility StatusIconVisibility {
            get => statusIconVisibilityProperty.Value;
            private set => statusIconVisibilityProperty.Value = value;
        }

        /// <summary>
        /// Helper function that does all the real work for constructing our view model.
        /// </summary>
        /// <param name="test"></param>
        private void CtorHelper( ITest test ) {

            propertyFactory = new PropertyFactory<OaeScreenerTestViewModel>( OnPropertyChangedEvent );
            // Starts as a new DpTest so the test property holds an object even when no
            // OAEScreenerTest is given.
            propertyFactory.CreateProperty( TestPropertyName, out testProperty, (ITest)new DpTest() );
            propertyFactory.CreateProperty( TestDatePropertyName, out testDateProperty );
            propertyFactory.CreateProperty( TestStatusPropertyName, out testStatusProperty );
            propertyFactory.CreateProperty( StatusIconVisibilityPropertyName, out statusIconVisibilityProperty );

            // Any other ITest, or null, skips Update and leaves the starting values in place.
            if( test is OAEScreenerTest oae ) {
                Update( oae );
            }
        }

        /// <summary>
        /// Updates the view model with the new test
        /// </summary>
        /// <param name="test">The new test</param>
        public virtual void Update( OAEScreenerTest test ) {
            // Set the test and test date
            testProperty.Value = test;
            // test must not be null, since reading its members throws on null. The
            // OaeTestViewModel override returns before reaching here when given null.
            testDateProperty.Value = test.CreationDate;

            // Disable is shown as None. The icon appears only for Pass or Refer, so None and
            // Disable both hide it.
            var status = test.TestStatus;
            TestStatus testStatus = ( status == TestStatus.Disable ) ? TestStatus.None : status;
            testStatusProperty.Value = testStatus;

            // Toggle the status visibility
            StatusIconVisibility = status.EqualsOneOf( TestStatus.Pass, TestStatus.Refer ) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the name of the property using selector.
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        public static string GetPropertyName( Expression<Func<OaeScreenerTestViewModel, object>> propertyExpression ) {
            return TypeUtil.GetPropertyName( propertyExpression );
        }

        /// <summary>
        /// Converts the list of OaeScreenerTest to OaeScreenerTestViewModels
        /// </summary>
        /// <param name="tests"></param>
        /// <returns></returns>
        public static IEnumerable<OaeScreenerTestViewModel> Convert( IEnumerable<OAEScreenerTest> tests ) {
            // Select is lazy. Each enumeration builds new view models, and the caller owns them
            // and must dispose them.
            return tests.Select( t => new OaeScreenerTestViewModel( t ) );
        }

        /// <summary>
        /// Converts the list of OaeScreenerTestViewModel to OaeScreenerTests
        /// </summary>
        /// <param name="tests"></param>
        /// <returns></returns>
        public static IEnumerable<OAEScreenerTest> Convert( IEnumerable<OaeScreenerTestViewModel> tests ) {
            return tests.Select( vm => vm.OaeScreenerTest );
        }

        /// <summary>
        /// Clean up as needed.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
