/*
 * Wraps a session test list and keeps its selected test in step with MainOffice's
 * CurrentSelectedTest in both directions. A selection made in the list sets SelectedTestViewModel
 * and raises isSourceOfChange, which makes the next CurrentSelectedTest notification be skipped
 * once; any other such notification selects MainOffice's test in the list. Session passes straight
 * through to the list view model. Dispose removes both event subscriptions and disposes the list.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
  public class SessionTestViewModel : ViewModel
  {
    public static readonly string IsExpandedPropertyName = TypeUtil.GetPropertyName<SessionTestViewModel>(x => x.IsExpanded);
    public static readonly string SessionTestListViewModelPropertyName = TypeUtil.GetPropertyName<SessionTestViewModel>(x => x.SessionTestListViewModel);
    public static readonly string SelectedTestViewModelPropertyName = TypeUtil.GetPropertyName<SessionTestViewModel>(x => x.SelectedTestViewModel);
    private readonly Property<bool> isExpandedProperty;
    private readonly Property<SessionTestListViewModel> sessionTestListViewModelProperty;
    private readonly Property<TestViewModel> selectedTestViewModelProperty;
    private PropertyFactory<SessionTestViewModel> propertyFactory;
    /// <summary>
    /// Set when the list's selection changes and cleared by the next CurrentSelectedTest
    /// notification, so that notification is not applied back to the list.
    /// </summary>
    private bool isSourceOfChange;

    public SessionTestViewModel(bool showListBorder = true)
    {
      propertyFactory = new PropertyFactory<SessionTestViewModel>(this.OnPropertyChangedEvent);
      // Created once here; the property has no setter, so the list is never replaced.
      propertyFactory.CreateProperty(SessionTestListViewModelPropertyName,
                                     out sessionTestListViewModelProperty,
                                     new SessionTestListViewModel {IsInMainView = true, IsFromPatientSelection = false});
      // Passing false removes the list's border by setting its thickness to 0.
      if (!showListBorder)
        SessionTestListViewModel.ListBorderThickness = 0;
      propertyFactory.CreateProperty(SelectedTestViewModelPropertyName, out selectedTestViewModelProperty);
      propertyFactory.CreateProperty(IsExpandedPropertyName, out isExpandedProperty, true);

      SessionTestListViewModel.SessionTestSelectionChanged += SessionTestListViewModel_TestSelectionChanged;
      Domain.ModelEntities.MainOffice.Instance.PropertyChanged += MainOfficeOnPropertyChanged;
    }

    public bool IsExpanded
    {
      get { return isExpandedProperty.Value; }
      set { isExpandedProperty.Value = value; }
    }

    public SessionTestListViewModel SessionTestListViewModel
    {
      get { return sessionTestListViewModelProperty.Value; }
    }

    public Session Session
    {
      get { return SessionTestListViewModel.Session; }
      set { SessionTestListViewModel.Session = value; }
    }

    public TestViewModel SelectedTestViewModel
    {
      get { return selectedTestViewModelProperty.Value; }
      set { selectedTestViewModelProperty.Value = value; }
    }

    private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != Domain.ModelEntities.MainOffice.CurrentSelectedTestPropertyName)
        return;

      // One skipped notification clears the flag, whichever source raised it.
      if (isSourceOfChange)
      {
        isSourceOfChange = false;
        return;
      }

      if (Domain.ModelEntities.MainOffice.Instance.Session == null)
        return;

      Test zmSelectedTest = null;
      if (SessionTestListViewModel.SelectedTest != null)
        zmSelectedTest = SessionTestListViewModel.SelectedTest.Test;

      Test currentSelected = Domain.ModelEntities.MainOffice.Instance.CurrentSelectedTest;

      // Equality stops the reselection only when the MainOffice test is not an OAEScreenerTest or
      // is of the same kind as the list's test; example: an OAEScreenerTest of a different kind
      // from the list's selection is always selected in the list.
      if (!(currentSelected is OAEScreenerTest) || currentSelected.IsSameKind(zmSelectedTest))
      {
        if (Equals(zmSelectedTest, currentSelected))
          return;
      }

      // SelectedTestViewModel is refreshed from the list afterwards so both report the same
      // selection.
      SessionTestListViewModel.SelectTest(currentSelected);
      SelectedTestViewModel = SessionTestListViewModel.SelectedTest;
    }

    public void SetSelectedTest(Test test)
    {
      if (test != null)
        SessionTestListViewModel.SelectTest(test);
    }

    private void SessionTestListViewModel_TestSelectionChanged()
    {
      isSourceOfChange = true;
      // When the list already matches, no property changes, so the flag is cleared at once rather
      // than left to skip an unrelated MainOffice notification.
      if (Equals(SessionTestListViewModel.SelectedTest, SelectedTestViewModel))
      {
        isSourceOfChange = false;
        return;
      }
      SelectedTestViewModel = SessionTestListViewModel.SelectedTest;
    }

    public override void Dispose()
    {
      base.Dispose();
      propertyFactory.Dispose();
      SessionTestListViewModel.SessionTestSelectionChanged -= SessionTestListViewModel_TestSelectionChanged;
      // The MainOffice singleton's event holds a reference to this handler, which would keep this
      // instance alive and reacting after disposal.
      Domain.ModelEntities.MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
      SessionTestListViewModel.Dispose();
    }
  }
}
