using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Source.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// Patient with battery test information
    /// </summary>
    public class PatientBatchTestBatteriesViewModel : ViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientBatchTestBatteriesViewModel"/> class.
        /// </summary>
        public PatientBatchTestBatteriesViewModel()
        {
            AssignedTests = new ObservableCollection<BatchTestBatteryViewModel>();
            // The parameterless form gets its own empty demographics object, so the accessors
            // below always have a target.
            Patient = new PatientDemographics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientBatchTestBatteriesViewModel"/> class.
        /// </summary>
        /// <param name="patient">The patient.</param>
        public PatientBatchTestBatteriesViewModel(IPatientDemographics patient)
        {
            AssignedTests = new ObservableCollection<BatchTestBatteryViewModel>();
            // The given patient is stored as is, not copied; passing null makes every accessor
            // below throw NullReferenceException.
            Patient = patient;
        }

        /// <summary>
        /// Gets the patient.
        /// </summary>
        /// <value>
        /// The patient.
        /// </value>
        public IPatientDemographics Patient { get; private set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            // Each wrapper reads and writes the patient directly, so changes made to the patient
            // elsewhere raise no change notification here.
            get { return (string)Patient.Identifier; }
            set
            {
                // The value is stored through ShortText.Convert and read back by a cast to string,
                // so Id returns the converted value rather than the exact string that was set.
                Patient.Identifier = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("Id"));
            }
        }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName
        {
            get { return (string)Patient.FirstName; }
            set
            {
                Patient.FirstName = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("FirstName"));
            }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName
        {
            get { return (string)Patient.LastName; }
            set
            {
                Patient.LastName = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("LastName"));
            }
        }

        /// <summary>
        /// Gets or sets the birthdate.
        /// </summary>
        /// <value>
        /// The birthdate.
        /// </value>
        public DateTime Birthdate
        {
            get { return Patient.Birthdate; }
            set
            {
                Patient.Birthdate = value;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("Birthdate"));
            }
        }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public Gender Gender
        {
            get { return Patient.Gender; }
            set
            {
                Patient.Gender = value;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("Gender"));
            }
        }

        /// <summary>
        /// Gets the assigned tests.
        /// </summary>
        /// <value>
        /// The assigned tests.
        /// </value>
        public ObservableCollection<BatchTestBatteryViewModel> AssignedTests { get; private set; }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Every test still in AssignedTests is disposed by this owner; tests removed from the
            // list earlier are not disposed here.
            foreach (BatchTestBatteryViewModel model in AssignedTests)
            {
                model.Dispose();
            }

            // Clearing after disposal leaves the list empty, so a repeated Dispose call does not
            // dispose the same tests twice.
            AssignedTests.Clear();
        }
    }
}
