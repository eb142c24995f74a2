using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Reporting;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Source.Automation.OtoAccess;
using ValbeLia.IxtadorSuite.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Ixtador.Audiogram;
using Ixtador.Wpf.Services;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
	/// <summary>
	/// Represents the instruments attached to the controlling software.
	/// </summary>
	public partial class MainOffice : NotifyPropertyChanged, IMainOffice
	{
		#region nested type for singleton

		private partial class SingletonHelper
		{
			/// <summary>
			/// Created once, when the nested class is first used, with the default message box,
			/// configuration and patient selection services.
			/// </summary>
			internal readonly static MainOffice instance = new MainOffice(
				new MessageBoxService(),
				ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance,
				new PatientSelectionService());
		}

		#endregion


		#region private patient repository

		/// <summary>
		/// Represents a repository proxy for testing to confirm patient has unsaved changes and authorize
		/// adding a session.
		/// </summary>
		private class SupervisedPatientRepository : IPatientRepository<Patient> 
		{
			#region fields

			/// <summary>
			/// The wrapped repository gets all calls passed to it. This class adds warnings on
			/// failure and keeps mainOffice's open patient in step.
			/// </summary>
			private readonly IPatientRepository<Patient> patientRepository;
			private readonly MainOffice mainOffice;

			#endregion


			/// <summary>
			/// Both arguments are required and are checked when the object is built.
			/// </summary>
			public SupervisedPatientRepository(IPatientRepository<Patient> patientRepository,
				MainOffice mainOffice)
			{
				this.patientRepository = ArgumentUtil.VerifyMandatoryArgument(patientRepository, 
					"patientRepository");
				this.mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");
			}

			/// <summary>
			/// Gets a value indicating whether <see cref="patientRepository"/> represents a
			/// <see cref="FileSystemPatientRepository"/>.
			/// </summary>
			public bool IsFileRepository
			{ get { return patientRepository is FileSystemPatientRepository; } }

			/// <summary>
			/// Gets a value indicating whether <see cref="patientRepository"/> represents
			/// an <see cref="OtoAccessRepository"/>.
			/// </summary>
			public bool IsOtoAccessRepository
			{ get { return patientRepository is OtoAccessRepository; } }

			/// <summary>
			/// Gets a value indicating whether <see cref="patientRepository"/> represents
			/// a <see cref="ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation.NoahRepository"/>.
			/// </summary>
			public bool IsNoahRepository
			{ get { return patientRepository is ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation.NoahRepository; } }

			/// <summary>
			/// Gets a list of patients.
			/// </summary>
			public List<IPatientDemographics> PatientDemographics
			{ get { return patientRepository.PatientDemographics; } }


			/// <summary>
			/// Gets a value indicating if the repository is able to delete a patient.
			/// </summary>
			public bool CanDeleteExecute
			{ get { return patientRepository.CanDeleteExecute; } }


			public bool CanSaveNewPatient
			{ get { return patientRepository.CanSaveNewPatient; } }


			public bool CanMutatePatient
			{ get { return patientRepository.CanMutatePatient; } }


			public bool CanAddNewPatientSession
			{ get { return patientRepository.CanAddNewPatientSession; } }


			public bool CanLockPatientSession
			{ get { return patientRepository.CanLockPatientSession; } }


			/// <summary>
			/// Gets a value indicating whether the repository is able to identify a patient to the view
			/// software in order to follow procedure on another device, set a new patient or another operation
			/// that requires the operator to identify a patient.
			/// </summary>
			public bool CanSetCurrentPatient
			{ get { return patientRepository.CanSetCurrentPatient; } }


			/// <summary>
			/// Gets a value indicating whether the operator can search patients.
			/// </summary>
			public bool CanSearchPatients
			{ get { return patientRepository.CanSearchPatients; } }


			public bool CanSelectPatient
			{ get { return patientRepository.CanSelectPatient; } }


			/// <param name="patient"></param>
			/// <returns>true if the patient's session last updated time equals the session's last updated time
			/// in the repository, that is, the session has not been changed outside of the context of this application.
			/// </returns>
			public bool IsSaved(Patient patient)
			{
				return patientRepository.IsSaved(patient);
			}


			/// <summary>
			/// Determines if another application has changed a patient's session that is currently loaded
			/// in the current application.
			/// </summary>
			/// <returns></returns> true if:
			/// 1. the repository contains the patient.
			/// 2. if another application has changed any of the sessions in the loaded patient session; otherwise, false.
			public bool IsChangedByAnother(Patient patientToTest)
			{
				return patientRepository.IsChangedByAnother(patientToTest);
			}


			/// <summary>
			/// Every failure shows a warning and returns null, so callers see a null result both
			/// when nothing is found and when loading fails. A found patient is always prepared by
			/// GetModifiedPatient.
			/// </summary>
			public Patient Find(IPatientDemographics client)
			{
				Patient patient;
				try
				{
					patient = patientRepository.Find(client);
				}
				catch (FrameworkException exception)
				{
					MessageBoxUtil.ShowWarning(exception.Message);
					return null;
				}
				catch (ArgumentNullException exception)
				{
					string message = GetFormattedExceptionMessage(exception);
					Logger.Error(message);
					string displayMessage = string.Format(Resources.FailedToLoadPatient, client.Identifier);
					Logger.Error(displayMessage);
					MessageBoxUtil.ShowWarning(displayMessage);
					return null;
				}
				catch (Exception exception)
				{
					Logger.Warn(exception);
					MessageBoxUtil.ShowWarning(string.Format(Resources.FailedToLoadPatient, client.Identifier));
					return null;
				}
				return patient == null ? null : GetModifiedPatient(patient);
			}


			/// <summary>
			/// Has the same failure handling as Find by demographics. Here the null check sits
			/// inside the try block, so a missing patient returns before any preparation.
			/// </summary>
			public Patient Find(string patientId)
			{
				Patient patient;
				try
				{
					patient = patientRepository.Find(patientId);
					if (patient == null)
					{
						return null;
					}
				}
				catch (FrameworkException exception)
				{
					MessageBoxUtil.ShowWarning(exception.Message);
					return null;
				}
				catch (ArgumentNullException exception)
				{
					string message = GetFormattedExceptionMessage(exception);
					Logger.Error(message);
					string displayMessage = string.Format(Resources.FailedToLoadPatient, patientId);
					Logger.Error(displayMessage);
					MessageBoxUtil.ShowWarning(displayMessage);
					return null;
				}
				catch (Exception exception)
				{
					Logger.Warn(exception);
					MessageBoxUtil.ShowWarning(string.Format(Resources.FailedToLoadPatient, patientId));
					return null;
				}
				return GetModifiedPatient(patient);
			}

			/// <summary>
			/// Builds text such as "Namespace.Type.Method threw ArgumentNullException for argument:
			/// name". The type prefix is left out when the throwing method has no declaring type.
			/// </summary>
			private static string GetFormattedExceptionMessage(ArgumentException exception)
			{
				return (exception.TargetSite.DeclaringType != null
						? exception.TargetSite.DeclaringType.FullName + "."
						: string.Empty)
					+ exception.TargetSite.Name
					+ " threw ArgumentNullException for argument: "
					+ exception.ParamName;
			}

			/// <summary>
			/// Marks a freshly loaded patient read-only and unchanged so loading never counts as an
			/// edit. Each session becomes editable only when it is not locked. The three audiometry
			/// tests are added only when the current audiometer is a Beldevia and the session is
			/// editable.
			/// </summary>
			private Patient GetModifiedPatient(Patient patient)
			{
				patient.IsEditable = false;
				patient.ResetIsChanged();

				// Sessions for other devices are also made editable and reset. Only the audiometry
				// additions depend on this check.
				IAudiometer audiometer = mainOffice.Audiometer;
				bool isBeldevia = (audiometer != null) &&
					Equals(audiometer.AudiometerType, AudiometerType.Beldevia);

				// The patient holds sessions for several devices (tympanometry, OAE, otoscopes, etc.),
				// and those devices have no audiometer, so the iteration runs for every session and
				// only the audiometry additions depend on the audiometer type.
				foreach (Session session in patient.Sessions)
				{
					bool isEditable = !session.IsLocked;
					session.IsEditable = isEditable;

					// Instantiate Stengers and speech test 
					if (isBeldevia && isEditable)
					{
						if (session.FindTest<ValbeLia.GaldaLin.Domain.ModelEntities.StengerTest>(
							null) == null)
						{
							session.Add(AudiometryUtil.Initialize(
								audiometer, 
								new ValbeLia.GaldaLin.Domain.ModelEntities.StengerTest()));
						}

						if (session.FindTest<Speech>(null) == null)
						{
							session.Add(
								AudiometryUtil.Initialize(audiometer, new Speech()));
						}

						if (session.FindTest<QuickSinTest>(null) == null)
						{
							session.Add(
								AudiometryUtil.Initialize(audiometer, new QuickSinTest()));
						}
					}

					// Make sure the session is not marked as changed because it's demographics were changed?
					session.ResetIsChanged();
				}

				return patient;
			}

			public bool Save(Patient patientToSaveOrUpdate, bool userChanged = false)
			{
				// A null patient counts as a successful save, so callers may pass the open patient
				// without checking whether one exists.
				if (patientToSaveOrUpdate == null)
				{
					return true;
				}
				try
				{
					// A false result from the repository is passed back unchanged, and no flags
					// are reset or patient synchronized.
					if (!patientRepository.Save(patientToSaveOrUpdate, userChanged))
					{
						return false;
					}
				}
				catch (FrameworkException exception)
				{
					MessageBoxUtil.ShowWarning(exception.Message);
					return false;
				}
				catch (Exception exception)
				{
					Logger.Warn(exception);

					MessageBoxUtil.ShowWarning(string.Format(Resources.FailedToSavePatient, exception.Message));
					return false;
				}

				// A machine save resets the saved instance itself. A user save resets the open
				// patient instead, and only when it is the same patient as the one saved.
				if (!userChanged)
				{
					// Assume the operator doesn't want default synchronization.
					patientToSaveOrUpdate.IsEditable = false;
					patientToSaveOrUpdate.ResetIsChanged();

					foreach (Session session in patientToSaveOrUpdate.Sessions)
					{
						session.IsEditable = !session.IsLocked;
						session.ResetIsChanged();
					}
				}
				else if (mainOffice.Patient != null && mainOffice.Patient.IsSameButDifferent(patientToSaveOrUpdate))
				{
					mainOffice.Patient.IsEditable = false;
					mainOffice.Patient.ResetIsChanged();

					foreach (Session session in mainOffice.Patient.Sessions)
					{
						session.IsEditable = !session.IsLocked;
						session.ResetIsChanged();
					}
				}

				// The current patient is read after the reset above, so it reflects any reset just
				// applied to it.
				Patient currentPatient = mainOffice.Patient;
				if (currentPatient == null)
				{
					return true;
				}


				// When the user is changing the patient demographics but the patient is the same --
				// reset currently loaded patient so it can be synchronized - when the user is 
				// changing the demographics but the patient is different, the view software
				// reloaded the patient.
				if (currentPatient.IsSameButDifferent(patientToSaveOrUpdate))
				{
					if (!userChanged)
					{
						// Only changed by machine - synchronize.
						mainOffice.SetPatient(patientToSaveOrUpdate);
					}
					else
					{
						// When changed by the user, use a reference rather than replacing the patient:
						// 1. Saves reloading tests.
						// 2. Saves having to change fields in the demographics strip because the user is typing into them
						// and generating a FrameWorkException when IsChanged before the user can break away.
						mainOffice.patientProperty.Value.FirstName = patientToSaveOrUpdate.FirstName;
						mainOffice.patientProperty.Value.LastName = patientToSaveOrUpdate.LastName;
						mainOffice.patientProperty.Value.Birthdate = patientToSaveOrUpdate.Birthdate;
						mainOffice.patientProperty.Value.Gender = patientToSaveOrUpdate.Gender;
						mainOffice.patientProperty.Value.Identifier = patientToSaveOrUpdate.Identifier;

						mainOffice.patientProperty.Value.Address1 = patientToSaveOrUpdate.Address1;
						mainOffice.patientProperty.Value.Address2 = patientToSaveOrUpdate.Address2;
						mainOffice.patientProperty.Value.City = patientToSaveOrUpdate.City;
						mainOffice.patientProperty.Value.State = patientToSaveOrUpdate.State;
						mainOffice.patientProperty.Value.ZipCode = patientToSaveOrUpdate.ZipCode;
						mainOffice.patientProperty.Value.Country = patientToSaveOrUpdate.Country;

						mainOffice.patientProperty.Value.PhoneNumber = patientToSaveOrUpdate.PhoneNumber;
						mainOffice.patientProperty.Value.Email = patientToSaveOrUpdate.Email;

						mainOffice.SetPatient(currentPatient);
					}
				}


				return true;
			}

			/// <summary>
			/// Deletes the patient represented by <see cref="patientDemographics"/>.
			/// </summary>
			/// <param name="patientDemographics"></param>
			public void Delete(IPatientDemographics patientDemographics)
			{
				// Does nothing when there are no demographics or when the repository cannot
				// delete.
				if (patientDemographics == null || !patientRepository.CanDeleteExecute)
				{
					return;
				}

				try
				{
					patientRepository.Delete(patientDemographics);
				}
				catch (FrameworkException exception)
				{
					MessageBoxUtil.ShowWarning(exception.Message);
					return;
				}
				catch (Exception exception)
				{
					Logger.Warn(exception);
					MessageBoxUtil.ShowWarning(string.Format(Resources.FailedToDeletePatient, patientDemographics.Identifier));
					return;
				}

				Patient patient = mainOffice.Patient;
				if (patient == null)
				{
					return;
				}

				// Patients are matched by EntityId. When the deleted patient is the open one, a
				// new empty patient replaces it so the deleted record no longer stays on screen.
				if (patient.EntityId.Equals(patientDemographics.EntityId))
				{
					mainOffice.CreateNewPatient(null);
				}
			}

			/// <summary>
			/// Implements clean up when closing the application.
			/// </summary>
			public void Cleanup()
			{
				patientRepository.Cleanup();
			}

			/// <summary>
			/// Identifies a patient to the view software in order to follow procedure on another device,
			/// set a new patient or another operation that requires the operator to identify a patient.
			/// </summary>
			/// <param name="patient"></param>
			public void SetCurrentPatient(IPatientDemographics patient)
			{
				patientRepository.SetCurrentPatient(patient);
			}


			/// <summary>
			/// Allows the operator to select a patient from a list.
			/// </summary>
			public Patient SelectPatient()
			{
				return patientRepository.SelectPatient();
			}
		}

		#endregion
	}
}
