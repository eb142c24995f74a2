/*
 * Mirrors the patient held by the MainOffice singleton into a demographics panel and derives the
 * panel's header text. The constructor subscribes to MainOffice property changes, its status event
 * and the application settings, and each of these either reassigns Patient or recomputes the
 * header from the base class's FirstName and LastName. Field captions are fetched once, at
 * construction. The Edit command looks the patient up again in MainOffice's repository and hands
 * it, with the repository, to the edit service's dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Views;
using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Services;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
  public class PatientInformationViewModel : DemographicsViewModel
  {
    private static readonly Type ClassType = typeof(PatientInformationViewModel);
    public static readonly string HeaderStringPropertyName = TypeUtil.GetPropertyName<PatientInformationViewModel>(x => x.HeaderString);
    private readonly Property<string> headerStringProperty;

    public static readonly RoutedUICommand EditCommand = GuiUtil.CreateRoutedUICommand(ClassType, "EditCommand");

    private readonly IPatientEditService<Patient> patientEditService;


    public PatientInformationViewModel()
    {
      RegisterClassCommandBinding(ClassType, EditCommand, EditExecute, EditCanExecute);
      patientEditService = new PatientEditService();
      // The header property starts as an empty string and reports its changes through
      // OnPropertyChangedEvent, so bindings to HeaderString see each value SetHeaderString
      // assigns.
      var propertyFactory = new PropertyFactory<PatientInformationViewModel>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(HeaderStringPropertyName, out headerStringProperty, String.Empty);

      Domain.ModelEntities.MainOffice mainOffice = Domain.ModelEntities.MainOffice.Instance;
      mainOffice.PropertyChanged += OnMainOfficePropertyChangedEvent;
      // Each save of the patient ends with a status phrase; the patient, taken again, is saved then.
      mainOffice.StatusEvent += phrase => Patient = mainOffice.Patient;
      // Assigning through the overriding setter also sets IsEditable for the initial patient.
      Patient = mainOffice.Patient;
      
      // Captions are read only here, so a later change to the configured labels does not reach
      // this instance.
      PatientIdLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.PatientId);
      GenderLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.Gender);
      Address1Label = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.Address1);
      Address2Label = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.Address2);
      CityLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.City);
      StateLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.State);
      ZipLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.ZIP);
      CountryLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.Country);
      EmailLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.EmailAddress);
      PhoneLabel = Suite.ConfigurableFieldLabels.Instance.GetFieldLabel(Suite.FieldNames.PhoneNumber);

      Settings.Default.PropertyChanged += OnSettingChanged;
      // Computed after Patient is assigned, so it reads FirstName and LastName with the initial
      // patient in place.
      SetHeaderString();
      IsInComparedAudiogramMode = false;
    }

    /// <summary>
    /// The panel's fields are editable while its patient is not saved yet, so a new patient can be
    /// given its identifier.
    /// </summary>
    public override Patient Patient
    {
      get => base.Patient;
      set
      {
        // A null patient is read-only; when Repository is null the null-conditional yields null
        // and null == false is false, so that case is read-only too; only a patient the repository
        // reports as unsaved makes the panel editable.
        IsEditable = value != null && Domain.ModelEntities.MainOffice.Instance.Repository?.IsSaved(value) == false;
        base.Patient = value;
      }
    }

    public string HeaderString
    {
      get { return headerStringProperty.Value; }
    }

    public FieldLabel PatientIdLabel { get; private set; }
    public FieldLabel GenderLabel { get; private set; }
    public FieldLabel Address1Label { get; private set; }
    public FieldLabel Address2Label { get; private set; }
    public FieldLabel CityLabel { get; private set; }
    public FieldLabel StateLabel { get; private set; }
    public FieldLabel ZipLabel { get; private set; }
    public FieldLabel CountryLabel { get; private set; }
    public FieldLabel EmailLabel { get; private set; }
    public FieldLabel PhoneLabel { get; private set; }

    /// <summary>
    /// A plain property with no change notification; while it is true, EditCanExecute disables
    /// Edit.
    /// </summary>
    public bool IsInComparedAudiogramMode { get; set; }

    private void OnMainOfficePropertyChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Other MainOffice properties are ignored; Patient is assigned before SetHeaderString so the
      // header is computed with the new patient in place.
      if (Domain.ModelEntities.MainOffice.PatientPropertyName == propertyChangedEventArgs.PropertyName)
      {
        Patient = Domain.ModelEntities.MainOffice.Instance.Patient;
        SetHeaderString();
      }
    }

    private void OnSettingChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only this setting matters, because UseDefaultHeaderPhrase reads it.
      if (e.PropertyName != "InfoPanelPatientInfoExpanded")
        return;

      SetHeaderString();

    }

    protected void SetHeaderString()
    {
      if (UseDefaultHeaderPhrase())
      {
        headerStringProperty.Value = IxtadorSuite.Properties.Resources.PatientInformationPhrase;
      }
      else
      {
        // Example: "Ann" and null give "Ann " and, after trimming, "Ann"; null and "Lee" give "
        // Lee" and then "Lee".
        string headerString = FirstName + " " + LastName;
         headerStringProperty.Value = headerString.Trim(' ');
      }        
    }

    private bool UseDefaultHeaderPhrase()
    {
      bool firstAndLastAreNull = (Equals(FirstName, null) && Equals(LastName, null));
      bool firstAndLastAreEmptyStrings = (Equals(FirstName, string.Empty) && Equals(LastName, string.Empty));
      // The generic phrase wins whenever the section is expanded, whatever the names; otherwise it
      // is used only when both names are null or both are empty.
      return Settings.Default.InfoPanelPatientInfoExpanded || firstAndLastAreNull || firstAndLastAreEmptyStrings;
    }

    private void EditExecute(object sender, ExecutedRoutedEventArgs e)
    {
      // Do not allow edit if there is currently no patient loaded!
      if (Patient == null)
        return;

      var currentPatient = Domain.ModelEntities.MainOffice.Instance.Repository;

      // The dialog gets the repository's record found by identifier, not the panel's own Patient
      // object; the cast expects Identifier to hold a string.
      patientEditService.Patient = currentPatient.Find((string)Patient.Identifier);
      patientEditService.PatientRepository = currentPatient; 
      patientEditService.ShowDialog();

    }

    private void EditCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (Domain.ModelEntities.MainOffice.Instance.Session != null && Domain.ModelEntities.MainOffice.Instance.Session.IsSessionFromNoah)
        e.CanExecute = false;

      bool screenerExists = Domain.ModelEntities.MainOffice.Instance.IsCurrentPatientLoadedAndEditable;
      // Edit is enabled only when the patient has an identifier with a non-empty string form,
      // MainOffice reports the current patient loaded and editable, and the panel is not in
      // compared-audiogram mode.
      e.CanExecute = (Patient != null && Patient.Identifier != null && Patient.Identifier.ToString().Length > 0) &&
                        screenerExists && !IsInComparedAudiogramMode ;
    }
  }
}
