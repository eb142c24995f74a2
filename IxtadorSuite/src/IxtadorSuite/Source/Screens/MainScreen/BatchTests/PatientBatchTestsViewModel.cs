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
    /// Patient with test information
    /// </summary>
    public class PatientBatchTestsViewModel : ViewModel
    {
        /// <summary>
        /// Readonly, so the wrapped patient is fixed at construction; unlike the battery model,
        /// this one exposes no Gender.
        /// </summary>
        private readonly IPatientDemographics patient;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientBatchTestsViewModel"/> class.
        /// </summary>
        public PatientBatchTestsViewModel()
        {
            AssignedTests = new ObservableCollection<BatchTestViewModel>();
            // The parameterless form creates an empty demographics object, so the accessors always
            // have a target.
            patient = new PatientDemographics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientBatchTestsViewModel"/> class.
        /// </summary>
        /// <param name="patient">The patient.</param>
        public PatientBatchTestsViewModel(IPatientDemographics patient)
        {
            AssignedTests = new ObservableCollection<BatchTestViewModel>();
            // Stored as given; a null patient makes every accessor throw NullReferenceException.
            this.patient = patient;
        }

        /// <summary>
        /// Gets the patient.
        /// </summary>
        /// <value>
        /// The patient.
        /// </value>
        public IPatientDemographics Patient
        {
            get { return patient; }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            get { return (string)patient.Identifier; }
            set
            {
                // The value goes through ShortText.Convert and is read back by a cast to string,
                // so Id returns the converted value; the notification is raised only after the
                // store.
                patient.Identifier = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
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
            get { return (string)patient.FirstName; }
            set
            {
                patient.FirstName = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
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
            get { return (string)patient.LastName; }
            set
            {
                patient.LastName = IxtadorCore.Domain.ModelProperties.ShortText.Convert(value);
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
            get { return patient.Birthdate; }
            set
            {
                patient.Birthdate = value;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("Birthdate"));
            }
        }

        /// <summary>
        /// Gets the assigned tests.
        /// </summary>
        /// <value>
        /// The assigned tests.
        /// </value>
        public ObservableCollection<BatchTestViewModel> AssignedTests { get; private set; }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Disposes every test still in AssignedTests; tests removed earlier are not disposed
            // here.
            foreach (BatchTestViewModel model in AssignedTests)
            {
                model.Dispose();
            }

            // Emptying the list after disposal means a repeated Dispose finds nothing left to
            // dispose.
            AssignedTests.Clear();
        }
    }
}
