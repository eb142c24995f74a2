/*
 * Defines a report component that holds one PatientInformationConfiguration and builds view models
 * over it. Every public constructor ends in the private one through a value chooser. The
 * parameterless constructor supplies a fresh configuration, the copy constructors supply a copy of
 * another component's configuration, and the object-source constructor supplies values taken from
 * the object source. Serialize writes the configuration under the same name the private
 * constructor reads it by. The changed state is the configuration's own flag.
 */
#region

using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  public class PatientInformationComponent : Component, IPatientInformationComponent
  {
    public const string Moniker = "PatientInformationComponent";
    public const string VersionValue = "1.0";
    /// <summary>
    /// Key shared by Serialize and the private constructor, taken from the Configuration property
    /// expression so that writing and reading use one name.
    /// </summary>
    private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<PatientInformationComponent>(x => x.Configuration);
    private readonly PatientInformationConfiguration configuration;

    public PatientInformationComponent()
      : this(new Initializer() {Configuration = new PatientInformationConfiguration()}.ToValueChooser())
    {
    }

    /// <summary>
    /// The as-cast gives null for any type other than PatientInformationComponent, and the chained
    /// constructor then reads Configuration from it, so callers must pass this type.
    /// </summary>
    public PatientInformationComponent(IReportComponent other)
      : this(other as PatientInformationComponent)
    {
    }

    /// <summary>
    /// The configuration goes through its copy constructor, so the new component does not share the
    /// settings object with other.
    /// </summary>
    public PatientInformationComponent(PatientInformationComponent other)
      : this(new Initializer() {Configuration = new PatientInformationConfiguration(other.Configuration)}.ToValueChooser())
    {
    }

    public PatientInformationComponent(IObjectSource objectSource)
      : this(objectSource.ToValueChooser<IPatientInformationComponent>())
    {
    }

    /// <summary>
    /// The chooser picks the Configuration value from the source it wraps, looked up under
    /// ConfigurationPropertyName.
    /// </summary>
    private PatientInformationComponent(IValueChooser<IPatientInformationComponent> initialValueChooser)
      : base(ComponentType<PatientInformationComponentType>.Instance)
    {
      configuration = initialValueChooser.ChooseSerializable(
        x => x.Configuration,
        () => Configuration)(ConfigurationPropertyName);
    }

    public PatientInformationConfiguration Configuration
    {
      get { return configuration; }
    }

    public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
    {
      // The design flag and size are not used; the view model gets the base component settings,
      // this configuration and the data provider.
      return new PatientInformationComponentViewModel(componentConfiguration, configuration, dataProvider);
    }

    public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
    {
      return new ComponentConfigurationViewModel(configuration);
    }

    /// <summary>
    /// Writes the moniker and version first, then the base component data, then the configuration
    /// under ConfigurationPropertyName.
    /// </summary>
    public override void Serialize(ISerializer serializer)
    {
      serializer.Name = Moniker;
      serializer.WriteVersion(VersionValue);
      base.Serialize(serializer);
      serializer.WriteValue(ConfigurationPropertyName, configuration);
    }

    public override bool IsChanged()
    {
      return configuration.IsChanged();
    }

    public override void ResetIsChanged()
    {
      configuration.ResetIsChanged();
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Carries a configuration into the value chooser for the constructors that do not read from an
    /// object source.
    /// </summary>
    private class Initializer : IPatientInformationComponent
    {
      public PatientInformationConfiguration Configuration { get; set; }
    }
  }
}
