/*
 * Backs a dialog that edits a session's user-defined fields and records whether it was confirmed
 * or cancelled. The constructor takes the session's own field entries when it has any, and
 * otherwise builds one blank entry per field label in the general configuration. Field1 to Field4
 * pick entries out of that list by the configured keys, while their tooltips are read from the
 * configuration on every get. The Ok and Cancel commands only set CompletionStatus to true or
 * false; it stays null until one of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Screens.PatientEditScreen;
using ValbeLia.IxtadorSuite.Services;
using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
  public class SessionInformationEditViewModel : ViewModel
  {
    public static readonly string CompletionStatusPropertyName = TypeUtil.GetPropertyName<SessionInformationEditViewModel>(x => x.CompletionStatus);

    private static readonly Type ClassType = typeof(SessionInformationEditViewModel);

    public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
    public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");

    private readonly Property<bool?> completionStatus;

    public SessionInformationEditViewModel(Session session)
    {
      RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
      RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);

      var propertyFactory = new PropertyFactory<PatientEditViewModel>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatus);

      // The session's fields are copied into a new list, so adding or removing entries here leaves
      // the session's own collection unchanged.
      List<UserDefinedFieldData> userDefinedFieldData = session.UserDefinedFields.ToList();
      if (userDefinedFieldData.Any())
      {
        UserDefinedFieldData = userDefinedFieldData.ToList();
      }
      else
      {
        UserDefinedFieldData = new List<UserDefinedFieldData>();
        // With no stored entries, each configured label becomes an entry built from its FieldKey,
        // Label and IsEnabled with an empty string, so every configured field has an entry to bind
        // to.
        foreach (UserDefinedFieldLabel label in IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.UserDefinedFields)
        {
          UserDefinedFieldData.Add(new UserDefinedFieldData(label.FieldKey, label.Label, string.Empty, label.IsEnabled));
        }
      }
    }

    public List<UserDefinedFieldData> UserDefinedFieldData { get; private set; }

    public UserDefinedFieldData Field1
    {
      // Null when no entry carries Label1's key, for example when the session's stored entries
      // lack that field.
      get { return UserDefinedFieldData.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label1.Key)); }
    }

    public string Field1ToolTip
    {
      get
      {
        // Looked up in the configuration rather than in UserDefinedFieldData, so the tooltip
        // follows the current configuration even for entries taken from the session.
        var label =
          IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label1.Key));
        // A missing label gives an empty tooltip instead of null.
        if (label == null)
          return String.Empty;
        return label.ToolTip;
      }
    }

    public UserDefinedFieldData Field2
    {
      // Same lookup as Field1 with Label2's key; Field3 and Field4 repeat it with their own keys.
      get { return UserDefinedFieldData.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label2.Key)); }
    }

    public string Field2ToolTip
    {
      get
      {
        var label =
          IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label2.Key));
        if (label == null)
          return String.Empty;
        return label.ToolTip;
      }
    }

    public UserDefinedFieldData Field3
    {
      get { return UserDefinedFieldData.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label3.Key)); }
    }

    public string Field3ToolTip
    {
      get
      {
        var label =
          IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label3.Key));
        if (label == null)
          return String.Empty;
        return label.ToolTip;
      }
    }

    public UserDefinedFieldData Field4
    {
      get { return UserDefinedFieldData.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label4.Key)); }
    }

    public string Field4ToolTip
    {
      get
      {
        var label =
          IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.UserDefinedFields.FirstOrDefault(x => x.FieldKey.Equals(Suite.UserDefinedFields.Label4.Key));
        if (label == null)
          return String.Empty;
        return label.ToolTip;
      }
    }

    private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Goes through the property created with OnPropertyChangedEvent, so observers of
      // CompletionStatus are notified; true marks a confirmation.
      completionStatus.Value = true;
    }

    private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // False marks a cancel, distinct from null, which means neither command has run.
      completionStatus.Value = false;
    }

    public bool? CompletionStatus
    {
      get { return completionStatus.Value; }
    }
  }
}
