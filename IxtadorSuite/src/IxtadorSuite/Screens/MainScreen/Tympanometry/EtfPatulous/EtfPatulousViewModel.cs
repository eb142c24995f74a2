/*
 * Backs the patulous ETF tympanometry screen with two ear view models, one for the primary ear and
 * one for the other ear. Both draw on a single DataProvider, and each is driven by its own
 * PatulousEtfConfiguration. The probe tone comes from the selected test when the current test
 * family is Tympanometry, and from the enumeration default otherwise. Later changes are pushed
 * into the two configurations: a change to the general configuration resets both ears, and a
 * change to ProbeTone updates both probe tones. Each ear view model then rebuilds its own list.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPatulous
{
  public class EtfPatulousViewModel : TympanometryBaseViewModel
  {
    /// <summary>
    /// Computed once, these names both create the backing properties and identify them in change
    /// notifications.
    /// </summary>
    public static readonly string PrimaryEarViewModelPropertyName = TypeUtil.GetPropertyName<EtfPatulousViewModel>(p => p.PrimaryEarViewModel);

    public static readonly string SecondaryEarViewModelPropertyName = TypeUtil.GetPropertyName<EtfPatulousViewModel>(p => p.SecondaryEarViewModel);

    private readonly Property<EtfPatulousEarViewModel> primaryEarViewModelProperty;

    private readonly Property<EtfPatulousEarViewModel> secondaryEarViewModelProperty;

    private readonly PrincipalProperty<MainOffice, bool> isPrimaryEarFirstProperty;

    /// <summary>
    /// The configurations are kept as fields so the handlers below can change them; the ear view
    /// models watch them for Ear and ProbeTone changes.
    /// </summary>
    private readonly PatulousEtfConfiguration primaryEarConfiguration;

    private readonly PatulousEtfConfiguration secondaryEarConfiguration;

    public EtfPatulousViewModel()
    {
      MainOffice mainOffice = MainOffice.Instance;
      if(mainOffice.CurrentTestFamily.Equals(IxtadorSuiteCore.Domain.ModelEntities.TestFamily.Tympanometry))
      {
        ProbeTone = (mainOffice.CurrentSelectedTest as ITympanometry).ProbeTone;
      }
      else
      {
        ProbeTone = Enumeration<ProbeTone>.DefaultValue;
      }
      
      // Sharing one provider makes both ears read the same session.
      DataProvider dataProvider = new DataProvider();
      PropertyFactory<EtfPatulousViewModel> propertyFactory = new PropertyFactory<EtfPatulousViewModel>(OnPropertyChangedEvent);
      
      // ProbeTone is set above, before either configuration is built, so both ears start with the
      // same probe tone.
      primaryEarConfiguration = new PatulousEtfConfiguration
      {
        Ear       = mainOffice.PrimaryEar,
        ProbeTone = ProbeTone
      };
      propertyFactory.CreateProperty<EtfPatulousEarViewModel>(PrimaryEarViewModelPropertyName, out primaryEarViewModelProperty, new EtfPatulousEarViewModel(primaryEarConfiguration, dataProvider));
      
      // The secondary ear is always the opposite of the primary, both here and when the general
      // configuration changes.
      secondaryEarConfiguration = new PatulousEtfConfiguration
      {
        Ear       = EarUtil.GetOtherEar(mainOffice.PrimaryEar),
        ProbeTone = ProbeTone
      };
      propertyFactory.CreateProperty<EtfPatulousEarViewModel>(SecondaryEarViewModelPropertyName, out secondaryEarViewModelProperty, new EtfPatulousEarViewModel(secondaryEarConfiguration, dataProvider));

      PrincipalHolder<MainOffice> mainOfficeHolder = new PrincipalHolder<MainOffice>();
      // IsPrimaryEarFirst mirrors the property of the same name on MainOffice through this holder.
      new PropertyFactory<EtfPatulousViewModel, MainOffice>(mainOfficeHolder, OnPropertyChangedEvent).CreateProperty(p => p.IsPrimaryEarFirst, m => m.IsPrimaryEarFirst, out isPrimaryEarFirstProperty);

      // The principal is assigned only after the property has been created from the holder.
      mainOfficeHolder.Principal                             =  mainOffice;
      Configuration.Instance.PropertyChanged                 += OnConfigurationPropertyChanged;
      MyPropertyChanged                                      += OnMyPropertyChanged;
    }

    public bool IsPrimaryEarFirst => isPrimaryEarFirstProperty.Value;

    public EtfPatulousEarViewModel PrimaryEarViewModel => primaryEarViewModelProperty.Value;

    public EtfPatulousEarViewModel SecondaryEarViewModel => secondaryEarViewModelProperty.Value;

    private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change to the whole GeneralConfiguration is handled; the new primary ear is then
      // taken from it rather than from MainOffice.
      if(e.PropertyName != Configuration.GeneralConfigurationPropertyName) return;

      primaryEarConfiguration.Ear   = Configuration.Instance.GeneralConfiguration.PrimaryEar;
      secondaryEarConfiguration.Ear = EarUtil.GetOtherEar(Configuration.Instance.GeneralConfiguration.PrimaryEar);
    }

    private void OnMyPropertyChanged(string propertyName)
    {
      // ProbeTone is inherited, so its change arrives here by name; setting it on each
      // configuration makes each ear view model refilter its tests.
      if(propertyName != ProbeTonePropertyName) return;

      primaryEarConfiguration.ProbeTone   = ProbeTone;
      secondaryEarConfiguration.ProbeTone = ProbeTone;
    }
  }
}
