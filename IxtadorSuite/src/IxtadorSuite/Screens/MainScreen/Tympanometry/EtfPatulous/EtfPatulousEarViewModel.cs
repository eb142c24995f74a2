/*
 * Lists the patulous Eustachian tube function (ETF) tympanometry tests of the current session for
 * one ear and one probe tone, with one data view model per matching test. The ear and probe tone
 * are read from a shared PatulousEtfConfiguration. The list is rebuilt whenever that
 * configuration's Ear or ProbeTone changes, and whenever the session's principals change. The
 * constructor registers both kinds of handler and then fills the list once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPatulous
{
  public class EtfPatulousEarViewModel : ViewModel
  {
    private readonly PrincipalHolder<PatulousEtfConfiguration> configurationHolder;
    private readonly IDataProvider                             dataProvider;

    public EtfPatulousEarViewModel(PatulousEtfConfiguration configuration, IDataProvider dataProvider)
    {
      configurationHolder = new PrincipalHolder<PatulousEtfConfiguration>(configuration);
      // Each registration runs its handler when that configuration property changes, so the owner
      // can retarget this model by setting the configuration alone.
      configurationHolder.Add(p => p.Ear,       OnEarPropertyChanged);
      configurationHolder.Add(p => p.ProbeTone, OnProbeTonePropertyChanged);
      this.dataProvider = dataProvider;
      // Any property change on the session principals reloads the tests, so new or removed tests
      // appear without a manual refresh.
      this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
      // The collection must exist before UpdateData runs, because UpdateData clears it first.
      ViewModels = new ObservableCollection<EtfPatulousDataViewModel>();
      UpdateData();
    }

    public Ear Ear => configurationHolder.Principal.Ear;

    public ProbeTone ProbeTone => configurationHolder.Principal.ProbeTone;

    public ObservableCollection<EtfPatulousDataViewModel> ViewModels { get; }

    private void OnDataProviderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => UpdateData();

    private void UpdateData()
    {
      // Clearing first means every call rebuilds the whole list, and a missing session leaves it
      // empty.
      ViewModels.Clear();
      
      // Keeps only tests whose Ear and ProbeTone equal this model's current values; the ?. gives
      // null when there is no session principal.
      List<EtfPatulousTympanometry> list = this.dataProvider.SessionHolder.Principal?.FindTests(delegate(EtfPatulousTympanometry t) { return Equals(((IxtadorTympanometry.Domain.ModelEntities.Tympanometry)t).Ear, Ear) && Equals(((IxtadorTympanometry.Domain.ModelEntities.Tympanometry)t).ProbeTone, ProbeTone); });
      if(list == null) return;

      foreach(EtfPatulousTympanometry tympanometry in list)
      {
        // One data view model per matching test, added in the order FindTests returns them.
        EtfPatulousDataViewModel viewModel = new EtfPatulousDataViewModel();
        viewModel.UpdateData(tympanometry);
        ViewModels.Add(viewModel);
      }
    }

    private void OnEarPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Ear reads through to the configuration, so bindings are told it changed before the list is
      // rebuilt for the new ear.
      RaisePropertyChangedEvent(TypeUtil.GetPropertyName<EtfPatulousEarViewModel>(p => p.Ear));
      UpdateData();
    }

    private void OnProbeTonePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      RaisePropertyChangedEvent(TypeUtil.GetPropertyName<EtfPatulousEarViewModel>(p => p.ProbeTone));
      UpdateData();
    }
  }
}
