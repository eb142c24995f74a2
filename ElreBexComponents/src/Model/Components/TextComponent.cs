/*
 * Defines a free-text report component that holds one TextConfiguration, passes it to each
 * TextViewModel it creates and tracks those view models for Dispose. All public constructors route
 * a configuration through a value chooser into the private constructor. Its configuration view
 * model is a placeholder built only from a resource phrase, not from the configuration.
 */
#region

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
using ValbeLia.ElreBex.Properties;
using ValbeLia.ElreBex.Views;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  public class TextComponent : Component, ITextComponent
  {
    public const string Moniker = "TextComponent";
    public const string VersionValue = "1.0";

    private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<TextComponent>(x => x.Configuration);
    private readonly TextConfiguration configuration;
    private readonly List<TextViewModel> componentViewModelList;


    public TextComponent()
      : this(new Initializer() { Configuration = new TextConfiguration() }.ToValueChooser())
    {
    }

    /// <summary>
    /// Only a TextComponent passes through the cast; any other type becomes null before the copy
    /// constructor reads Configuration from it.
    /// </summary>
    public TextComponent(IReportComponent other)
      : this(other as TextComponent)
    {
    }

    /// <summary>
    /// The configuration is copied through its copy constructor, so the two components do not share
    /// one settings object.
    /// </summary>
    public TextComponent(TextComponent other)
      : this(new Initializer() { Configuration = new TextConfiguration(other.Configuration) }.ToValueChooser())
    {
    }

    public TextComponent(IObjectSource objectSource)
      : this(objectSource.ToValueChooser<ITextComponent>())
    {
    }

    private TextComponent(IValueChooser<ITextComponent> initialValueChooser)
      : base(ComponentType<TextComponentType>.Instance)
    {
      // The fallback keeps configuration non-null, so IsChanged, ResetIsChanged, Serialize and the
      // view models can use it even when the chooser yields no value.
      configuration = initialValueChooser.ChooseSerializable(
        x => x.Configuration,
        () => Configuration)(ConfigurationPropertyName) ?? new TextConfiguration();
      componentViewModelList = new List<TextViewModel>();
    }

    public TextConfiguration Configuration
    {
      get { return configuration; }
    }

    public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
    {
      // Design flag and size are ignored; the view model receives this component's configuration
      // object and is recorded for Dispose.
      var vm = new TextViewModel(configuration, dataProvider);
      componentViewModelList.Add(vm);
      return vm;
    }

    public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
    {
      // Not added to any list, so Dispose does not release it.
      return new NullReportComponentConfigurationViewModel(Resources.TextPropertiesPhrase);
    }

    /// <summary>
    /// Writes the moniker and version, then the base data, then the configuration under the key the
    /// constructor reads.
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
      componentViewModelList.ForEach(vm => vm?.Dispose());
      componentViewModelList.Clear();
    }

    private class Initializer : ITextComponent
    {
      public TextConfiguration Configuration { get; set; }
    }
  }
}
