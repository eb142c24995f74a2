using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
  /// <summary> This class is the Foundation for Reflex ARLT Graph Reports.</summary>
  public class ReflexArltGraphComponent : Component, IReflexArltGraphComponent
  {
    #region Constant Strings

    /// <summary>
    /// Serialized Tag for the Reflex ARLT Graph.
    /// </summary>
    public const string Moniker = "ReflexArltGraphComponent";

    /// <summary>
    /// Version for serialization.
    /// </summary>
    public const string VersionValue = "1.0";

    /// <summary>
    /// Serialized name of the Configuration Constant.
    /// </summary>
    private static readonly string ConfigurationPropertyName =
      TypeUtil.GetPropertyName<ReflexArltGraphComponent>(p => p.Configuration);
    #endregion

    /// <summary>
    /// The configuration is the only state this component holds. It is saved, change-tracked and
    /// handed to every view model this component creates.
    /// </summary>
    private readonly ReflexArltGraphConfiguration configuration;

    #region Public Constructors

    /// <summary> Initializes a new instance of the <see cref="ReflexArltGraphComponent"/> class.</summary>
    public ReflexArltGraphComponent()
      : this(new DelegateValueChooser<IReflexArltGraphComponent>(new Initializer {Configuration = new ReflexArltGraphConfiguration()}))
    {}

    /// <summary> Initializes a new instance of the <see cref="ReflexArltGraphComponent"/> class.</summary>
    public ReflexArltGraphComponent(IReportComponent other)
      : this(other as ReflexArltGraphComponent)
    {}

    /// <summary> Initializes a new instance of the <see cref="ReflexArltGraphComponent"/> class.</summary>
    public ReflexArltGraphComponent(ReflexArltGraphComponent other)
      : this(new DelegateValueChooser<IReflexArltGraphComponent>(new Initializer {Configuration = new ReflexArltGraphConfiguration(other.Configuration)}))
    {}

    /// <summary> Initializes a new instance of the <see cref="ReflexArltGraphComponent"/> class.</summary>
    /// <param name="objectSource">The object source.</param>
    public ReflexArltGraphComponent(IObjectSource objectSource)
      : this(new DeserializerValueChooser<IReflexArltGraphComponent>(objectSource))
    {}

    #endregion

    #region Private Constructors

    /// <summary> Initializes a new instance of the <see cref="ReflexArltGraphComponent"/> class.</summary>
    /// <param name="initialValueChooser">The initial value chooser.</param>
    private ReflexArltGraphComponent(IValueChooser<IReflexArltGraphComponent> initialValueChooser)
      : base(ComponentType<ReflexArltGraphComponentType>.Instance)
    {
      // Capture Values
      configuration = initialValueChooser.ChooseSerializable(p => p.Configuration,
                                                              TypeUtil.GetType(() => Configuration)).Invoke(
                                                                ConfigurationPropertyName);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the configuration information.
    /// </summary>
    /// <value>
    /// The configuration information.
    /// </value>
    public ReflexArltGraphConfiguration Configuration
    {
      // This returns the live instance. Edits made through it are what IsChanged reports and what
      // Serialize writes.
      get { return configuration; }
    }

    #endregion

    #region Public Methods

    /// <summary>Creates the report component view model.</summary>
    /// <param name="designMode">Set to true if we are in design mode.</param>
    /// <param name="dataProvider">Data provider, or null if not needed.</param>
    /// <param name="size">The size.</param>
    /// <returns>The current report component view model.</returns>
    public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider,
                                                                             Size? size = null)
    {
      // When the caller passes no size, the graph uses the type's default of 412 by 260.
      Size reflexGraphSize = size ?? new Size(ReflexArltGraphComponentType.Width, ReflexArltGraphComponentType.Height);

      // The view model receives the same configuration instance, not a copy, so it reflects later
      // edits to this component.
      return new ReflexArltGraphComponentViewModel(configuration, dataProvider, reflexGraphSize, designMode);
    }

    /// <summary> Creates the configuration view model. </summary>
    /// <returns> The Report Component Configuration View Model. </returns>
    public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
    {
      // The configuration view model edits the live configuration, which is how user changes reach
      // IsChanged and the saved output.
      return new ComponentConfigurationViewModel(configuration);
    }

    #endregion

    #region Public Methods (Inheritance)

    /// <summary>
    /// Serializes the specified serializer.
    /// </summary>
    /// <param name="serializer">The serializer.</param>
    public override void Serialize(ISerializer serializer)
    {
      // The tag name and version identify this component in saved reports. Changing either changes
      // what existing saved data is matched against.
      serializer.Name = Moniker;
      serializer.WriteVersion(VersionValue);

      // Serialize Component
      base.Serialize(serializer);
      // The key is derived from the Configuration property name, and the deserializing constructor
      // reads it back by the same key. Renaming the property therefore changes the saved format.
      serializer.WriteValue(ConfigurationPropertyName, configuration);
    }

    /// <summary>
    /// Determines whether this instance is changed.
    /// </summary>
    /// <returns></returns>
    public override bool IsChanged()
    {
      // Change state comes only from the configuration. Nothing else in this component is tracked.
      return configuration.IsChanged();
    }

    /// <summary>
    /// Resets the is changed flag.
    /// </summary>
    public override void ResetIsChanged()
    {
      // This clears the configuration's flag, so IsChanged returns false until the next edit.
      configuration.ResetIsChanged();
    }

    /// <summary>
    /// Disposes of instance objects.
    /// </summary>
    public override void Dispose()
    {
    }

    #endregion

    #region Private Nested Types

    /// <summary> 
    /// This is inside class is for the constructor.
    /// </summary>
    private class Initializer : IReflexArltGraphComponent
    {
      /// <summary>
      /// Gets the configuration.
      /// </summary>
      public ReflexArltGraphConfiguration Configuration { get; set; }
    }

    #endregion
  }
}
