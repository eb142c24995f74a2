/*
 * Drives a patient edit dialog. The caller assigns Patient; the view model keeps that original and
 * gives a clone to the base demographics model for editing. The Ok, Cancel and Delete routed
 * commands end the dialog by setting CompletionStatus. Ok validates the clone with PatientRules,
 * copies it back onto the original and saves it through the repository. Delete asks for
 * confirmation through MessageBoxService and then removes the original. Whether fields can be
 * edited follows the repository's CanMutatePatient flag, which is re-read whenever
 * PatientRepository is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Views;
using ValbeLia.IxtadorSuiteCore.Domain.Rules;
using Ixtador.Wpf.Services;
using Patient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;

namespace ValbeLia.IxtadorSuite.Screens.PatientEditScreen
{
    public class PatientEditViewModel : DemographicsViewModel
    {
        /// <summary>
        /// Filled in the static constructor from a lambda, so the string comes from the
        /// CompletionStatus member itself.
        /// </summary>
        public static readonly string CompletionStatusPropertyName;

        public static readonly RoutedUICommand CancelCommand;
        public static readonly RoutedUICommand OkCommand;
        public static readonly RoutedUICommand DeleteCommand;

        private static readonly Type ClassType;

        /// <summary>
        /// Null while the dialog is open, false after Cancel, and true after a successful Ok or a
        /// confirmed Delete.
        /// </summary>
        private readonly Property<bool?> completionStatus;
        private Patient originalPatient;
        private PropertyFactory<PatientEditViewModel> propertyFactory;
        private IPatientRepository<Patient> patientRepository;

        static PatientEditViewModel()
        {
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
            ClassType = typeof(PatientEditViewModel);

            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
            DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Delete");
        }

        public PatientEditViewModel()
        {
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted, OkCanExecute);
            RegisterClassCommandBinding(ClassType, DeleteCommand, DeleteExecuted, DeleteCanExecute);
            // Properties created by the factory report their changes through
            // OnPropertyChangedEvent, so CompletionStatus notifies the view like any bound
            // property.
            propertyFactory = new PropertyFactory<PatientEditViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatus);
            // IsEditable is set to true first, but the PatientRepository assignment on the next
            // line overwrites it with CanMutatePatient, or with false when the repository is null.
            IsEditable = true;
            PatientRepository = MainOffice.Instance.Repository;
            IsSummaryView = false;
        }

        public bool? CompletionStatus
        {
            get => completionStatus.Value;
            private set => completionStatus.Value = value;
        }

        public IPatientRepository<Patient> PatientRepository
        {
            get => patientRepository;
            set
            {
                patientRepository = value;
                IsEditable = patientRepository?.CanMutatePatient ?? false;
            }
        }

        public IMessageBoxService MessageBoxService { get; set; }

        /// <summary>
        /// The getter returns the untouched original while the base model edits a clone, so edits
        /// reach the original only when Ok copies them back; assigning null clears both.
        /// </summary>
        public override Patient Patient
        {
            get => originalPatient;
            set
            {
                originalPatient = value;
                base.Patient = value?.Clone();
                // Delete visibility depends on originalPatient, so the view is told to re-read it
                // on every assignment.
                RaisePropertyChangedEvent(nameof(DeleteButtonVisibility));
            }
        }

        public Visibility DeleteButtonVisibility
        {
            get
            {
                // Collapsed when there is no original, no identifier, or an identifier whose text
                // is empty; visible otherwise.
                return originalPatient?.Identifier == null || string.IsNullOrEmpty(originalPatient.Identifier.ToString())
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        private static string GetPropertyName(Expression<Func<PatientEditViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatus.Value = false;
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Service and repository are read into locals, so the Yes callback uses the ones
            // present when the dialog opened.
            IMessageBoxService messageBoxService = MessageBoxService;
            IPatientRepository<Patient> repository = PatientRepository;

            if (messageBoxService == null || originalPatient == null || repository == null)
            {
                return;
            }

            messageBoxService.Message = Properties.Resources.AreYouSureDeletePhrase;
            // Runs only on confirmation: it deletes the original, then sets Patient to null, which
            // clears the clone and hides the Delete button before the dialog is marked complete.
            messageBoxService.Yes = () =>
            {
                repository.Delete(originalPatient);

                Patient = null;
                MainOffice.Instance.IsCurrentPatientLoadedAndEditable = false;

                completionStatus.Value = true;
            };
            messageBoxService.No = () =>
            {
                return;
            };
            messageBoxService.ShowDialog();
        }

        private void DeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            IPatientRepository<Patient> repository = PatientRepository;

            // Patient here is the original, through the overridden getter; Delete also stays
            // disabled without a MessageBoxService, because the confirmation needs it.
            e.CanExecute = Patient != null &&
                           repository != null &&
                           repository.CanDeleteExecute &&
                           MessageBoxService != null;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IPatientRepository<Patient> repository = PatientRepository;
            // base.Patient is the edited clone, and it is the object validated below.
            Patient patient = base.Patient;

            if (repository == null)
            {
                return;
            }

            // allowEmpty is true when the edited identifier is null or empty or differs from the
            // original's; an unchanged identifier gives false.
            bool allowEmpty = patient.Identifier == null || patient.Identifier.IsEmpty() ||
                              !patient.Identifier.Equals(originalPatient.Identifier);
            List<Violation> violations = PatientRules.Verify(patient, PatientRepository, allowEmpty);

            // Each violation goes on its own line of a single warning, and the method returns
            // without saving, so the dialog stays open.
            if (violations.Count > 0)
            {
                var builder = new StringBuilder();
                foreach (Violation violation in violations)
                {
                    builder.AppendLine(violation.ToString());
                }
                MessageBoxUtil.ShowWarning(builder.ToString());
                return;
            }

            // Edits are copied onto the original before saving, so the instance the caller passed
            // in is the one that gets persisted.
            originalPatient.Refresh(patient);

            try
            {
                repository.Save(originalPatient, true);

                CompletionStatus = true;
            }
            catch (Exception ex)
            {
                // On a save failure only the exception message is shown and CompletionStatus stays
                // unset, so the dialog stays open, with the original already holding the edits.
                MessageBoxUtil.ShowWarning(ex.Message);
            }
        }

        private void OkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the original through the overridden getter, not the clone.
            e.CanExecute = Patient != null && PatientRepository != null;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The factory is disposed after the base class has released its own resources.
            propertyFactory.Dispose();
        }
    }
}
