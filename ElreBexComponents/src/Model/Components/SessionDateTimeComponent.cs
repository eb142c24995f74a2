/*
 * Defines a report component that holds one SessionDateTimeConfiguration, builds view models over
 * it and tracks each one it hands out. Every public constructor ends in the private one, which
 * picks the configuration from a value chooser and creates the two tracking lists. Serialize
 * writes the configuration under the name the constructor reads it by. IsChanged and
 * ResetIsChanged pass straight to the configuration, and Dispose releases every tracked view
 * model.
 */
#region

using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCoreReporting.Util;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  public class SessionDateTimeComponent : Component, ISessionDateTimeComponent
  {
    public const string Moniker = "SessionDateTimeComponent";
    public const string VersionValue = "1.0";
    private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<SessionDateTimeComponent>(x => x.Configuration);
    private readonly SessionDateTimeConfiguration configuration;
    private readonly List<SessionDateTimeComponentViewModel> componentViewModelList;
    private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

    public SessionDateTimeComponent()
      : this(new Initializer() { Configuration = new SessionDateTimeConfiguration() }.ToValueChooser())
    {
    }

    /// <summary>
    /// Casts to the interface rather than the class, so any ISessionDateTimeComponent
    /// implementation is accepted; anything else becomes null, and the next constructor reads
    /// Configuration from it.
    /// </summary>
    public SessionDateTimeComponent(IReportComponent other)
      : this(other as ISessionDateTimeComponent)
    {
    }

    /// <summary>
    /// The configuration is copied, so edits on the new component do not reach the settings object
    /// of other.
    /// </summary>
    public SessionDateTimeComponent(ISessionDateTimeComponent other)
      : this(new Initializer() { Configuration = new SessionDateTimeConfiguration(other.Configuration) }.ToValueChooser())
    {
    }

    public SessionDateTimeComponent(IObjectSource objectSource)
      : this(objectSource.ToValueChooser<ISessionDateTimeComponent>())
    {
    }

    private SessionDateTimeComponent(IValueChooser<ISessionDateTimeComponent> initialValueChooser)
      : base(ComponentType<SessionDateTimeComponentType>.Instance)
    {
      // The chooser returns the Configuration found in its source under ConfigurationPropertyName,
      // the same key Serialize writes.
      configuration = initialValueChooser.ChooseSerializable(
        x => x.Configuration,
        () => Configuration)(ConfigurationPropertyName);
      // Both lists are read-only fields, so they are created only here, once per component.
      componentViewModelList = new List<SessionDateTimeComponentViewModel>();
      configurationViewModelList = new List<ComponentConfigurationViewModel>();
    }

    public SessionDateTimeConfiguration Configuration
    {
      get { return configuration; }
    }

    public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
    {
      // Size and design flag are ignored; each view model is recorded so that Dispose can release
      // it.
      var vm = new SessionDateTimeComponentViewModel(componentConfiguration, Configuration, dataProvider);
      componentViewModelList.Add(vm);
      return vm;
    }

    public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
    {
      // Recorded in its own list and released in Dispose alongside the component view models.
      var vm = new ComponentConfigurationViewModel(configuration);
      configurationViewModelList.Add(vm);
      return vm;
    }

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

    /// <summary>
    /// Null-conditional calls skip null entries, and clearing both lists means a repeated Dispose
    /// releases nothing again.
    /// </summary>
    public override void Dispose()
    {
      componentViewModelList.ForEach(vm => vm?.Dispose());
      componentViewModelList.Clear();
      configurationViewModelList.ForEach(vm => vm?.Dispose());
      configurationViewModelList.Clear();
    }

    private class Initializer : ISessionDateTimeComponent
    {
      public SessionDateTimeConfiguration Configuration { get; set; }
    }
  }
}
