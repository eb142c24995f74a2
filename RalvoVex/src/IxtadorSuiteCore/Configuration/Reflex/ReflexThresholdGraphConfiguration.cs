/*
 * Holds the reflex threshold graph settings (ear layout, probe tone, admittance status, stimulus
 * ear, stimulus options and graph layout) as factory-built properties, and exposes them as
 * configuration items for an editor. Each constructor supplies an IValueChooser: defaults, a copy
 * of another instance, or a deserializer. CtorHelper then creates every property from that chooser
 * through one PropertyFactory and fills any null with a default. Serialize writes version "1.1"
 * followed by the factory's properties. Reading accepts "1.1" directly, or "1.0" through a
 * converter that turns the old row count into a GraphLayout once construction ends. Change
 * tracking is forwarded to the factory, and Dispose also disposes the configuration items.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using NLog;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
  public class ReflexThresholdGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IReflexThresholdGraphConfiguration
  {
    #region Fields

    /// <summary>
    /// Written as the serializer name and used in the version error thrown by the 1.0 converter.
    /// </summary>
    public const string Moniker = "ReflexThresholdGraphConfiguration";

    /// <summary>
    /// Version written by Serialize; CreateValueChooser accepts this value or "1.0" and rejects any
    /// other.
    /// </summary>
    private const string VersionValue = "1.1";

    /// <summary>
    /// Backing properties assigned through out parameters in CtorHelper; the public accessors only
    /// read and write their Value.
    /// </summary>
    private Property<Ear> layoutProperty;
    private Property<ProbeTone> probeToneProperty;
    private Property<AdmittanceStatus> admittanceStatusProperty;
    private Property<StimulusEarOption> stimulusEarOptionProperty;
    private Property<ReflexGraphStimulusOptions> reflexGraphStimulusOptionsProperty;
    private Property<GraphLayout> graphLayoutProperty;
    /// <summary>
    /// Created with OnPropertyChangedEvent as its callback. Serialize, IsChanged, ResetIsChanged
    /// and Dispose all delegate to it, so every constructor must run CtorHelper before any of them
    /// is used.
    /// </summary>
    private PropertyFactory<ReflexThresholdGraphConfiguration> propertyFactory;

    /// <summary>
    /// Names are taken from property expressions, so renaming a property renames its key; they are
    /// passed to the factory when the properties are created.
    /// </summary>
    public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);
    public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
    public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);
    public static readonly string StimulusEarOptionPropertyName = GetPropertyName(p => p.StimulusEarOption);
    public static readonly string ReflexGraphStimulusOptionsPropertyName = GetPropertyName(p => p.ReflexGraphStimulusOptions);
    public static readonly string GraphLayoutPropertyName = GetPropertyName(p => p.GraphLayout);

    #endregion

    /// <summary>
    /// Plain holder implementing the interface, so the default and copy constructors can feed
    /// values to a DelegateValueChooser the same way a deserializer would; its Dispose and event do
    /// nothing.
    /// </summary>
    private class Initializer : IReflexThresholdGraphConfiguration
    {
      public Ear Layout { get; set; }
      public ProbeTone ProbeTone { get; set; }
      public AdmittanceStatus AdmittanceStatus { get; set; }
      public StimulusEarOption StimulusEarOption { get; set; }
      public ReflexGraphStimulusOptions ReflexGraphStimulusOptions { get; set; }
      public GraphLayout GraphLayout { get; set; }
      public void Dispose() { }
      public event PropertyChangedEventHandler PropertyChanged;
    }

    #region CC and D

    /// <summary>
    /// Defaults are the right ear, each enumeration's default value (Both for StimulusEarOption), a
    /// new stimulus options object and a one-by-one layout. These match what
    /// SetMissingOptionDefault fills in.
    /// </summary>
    public ReflexThresholdGraphConfiguration()
    {
      var initializer = new Initializer
                        {
                          Layout = Ear.Right,
                          ProbeTone = Enumeration<ProbeTone>.DefaultValue,
                          AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue, 
                          StimulusEarOption = Enumeration<StimulusEarOption>.DefaultValue,
                          ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(),
                          GraphLayout = GraphLayout.OneByOne
                        };
      CtorHelper(new DelegateValueChooser<IReflexThresholdGraphConfiguration>(initializer));
    }

    /// <summary>
    /// Copy constructor: the stimulus options are rebuilt with new, so the two instances never
    /// share one options object; the other values are assigned as they are. A null other throws
    /// when its first property is read.
    /// </summary>
    public ReflexThresholdGraphConfiguration(ReflexThresholdGraphConfiguration other)
    {
      var initializer = new Initializer
                        {
                          Layout = other.Layout,
                          ProbeTone = other.ProbeTone,
                          AdmittanceStatus = other.AdmittanceStatus, 
                          StimulusEarOption = other.StimulusEarOption,
                          ReflexGraphStimulusOptions = new ReflexGraphStimulusOptions(other.ReflexGraphStimulusOptions),
                          GraphLayout = other.GraphLayout
                        };
      CtorHelper(new DelegateValueChooser<IReflexThresholdGraphConfiguration>(initializer)); 
    }

    /// <summary>
    /// OnCompletion runs only after CtorHelper, so a version converter can overwrite values the old
    /// data lacked. For example, a 1.0 record gets its GraphLayout from the row count, replacing
    /// the OneByOne default set for the missing value.
    /// </summary>
    public ReflexThresholdGraphConfiguration(IObjectSource objectSource)
    {
      var valueChooser = CreateValueChooser(objectSource);
      CtorHelper(valueChooser);
      valueChooser.OnCompletion(this);
    }

    /// <summary>
    /// Order matters: the properties must exist before SetMissingOptionDefault reads them, and
    /// before the configuration items that bind to them are built.
    /// </summary>
    private void CtorHelper(IValueChooser<IReflexThresholdGraphConfiguration> valueChooser)
    {
      propertyFactory = new PropertyFactory<ReflexThresholdGraphConfiguration>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(LayoutPropertyName, out layoutProperty, valueChooser.Choose(p => p.Layout));
      propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, valueChooser.Choose(p => p.ProbeTone));
      propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, valueChooser.Choose(p => p.AdmittanceStatus));
      propertyFactory.CreateProperty(StimulusEarOptionPropertyName, out stimulusEarOptionProperty, valueChooser.Choose(p => p.StimulusEarOption));
      propertyFactory.CreateProperty(ReflexGraphStimulusOptionsPropertyName, out reflexGraphStimulusOptionsProperty, valueChooser.ChooseSerializable(p => p.ReflexGraphStimulusOptions));
      propertyFactory.CreateProperty(GraphLayoutPropertyName, out graphLayoutProperty, valueChooser.Choose(p => p.GraphLayout));
      // Covers data that lacks a value, such as a 1.0 record with no GraphLayout, so no property
      // is left null.
      SetMissingOptionDefault();

      Header = Resources.ReflexThresholdGraphPropertiesPhrase;

      // Each mapper pairs a value with its string from the type's tuple list, for the matching
      // configuration item.
      Mapper<Ear, string> mapEar = new Mapper<Ear, string>(Ear.EarTuples);
      Mapper<ProbeTone, string> mapProbeTone = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);
      Mapper<AdmittanceStatus, string> mapAdmittanceStatus = new Mapper<AdmittanceStatus, string>(AdmittanceStatus.AdmittanceStatusTuples);
      Mapper<StimulusEarOption, string> mapStimulusEarOption = new Mapper<StimulusEarOption, string>(StimulusEarOption.StimulusEarOptionTuples);
      // Five items bind to a property through a selector plus a label and tooltip. The stimulus
      // options item instead receives the options object held at this point.
      var settings = new List<IConfigurationItem>
      {
        new EnumerationConfigurationItem<ReflexThresholdGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip, mapEar),
        new EnumerationConfigurationItem<ReflexThresholdGraphConfiguration, ProbeTone>(this, p => p.ProbeTone, Resources.ProbeTonePhrase, Resources.ProbeToneToolTip, mapProbeTone),
        new EnumerationConfigurationItem<ReflexThresholdGraphConfiguration, AdmittanceStatus>(this, p => p.AdmittanceStatus, Resources.AdmittanceStatusPhrase, Resources.AdmittanceStatusTooltip, mapAdmittanceStatus),
        new EnumerationConfigurationItem<ReflexThresholdGraphConfiguration, StimulusEarOption>(this, p => p.StimulusEarOption, Resources.StimulusEarPhrase, Resources.StimulusEarTooltip, mapStimulusEarOption),
        new OptionsConfigurationItem<ReflexThresholdGraphConfiguration, ReflexGraphStimulusOptions>(this, ReflexGraphStimulusOptions, Resources.StimulusOptionsPhrase, Resources.StimulusOptionsTooltip),
        new ListConfigurationItem<ReflexThresholdGraphConfiguration, GraphLayout>(
          this, 
          p => p.GraphLayout, 
          Resources.GraphLayout, 
          Resources.GraphLayoutToolTip,
          new Mapper<GraphLayout, string>(GraphLayout.ReflexGraphLayoutTuples))
      };
      ConfigurationItems = settings;
    }

    /// <summary>
    /// Each null property gets the same default the parameterless constructor uses.
    /// </summary>
    private void SetMissingOptionDefault()
    {
      if (layoutProperty.Value == null)
      {
        layoutProperty.Value = Ear.Right;
      }
      if(probeToneProperty.Value == null)
      {
        probeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;
      }
      if(admittanceStatusProperty.Value == null)
      {
        admittanceStatusProperty.Value = Enumeration<AdmittanceStatus>.DefaultValue;
      }
      if(stimulusEarOptionProperty.Value == null)
      {
        stimulusEarOptionProperty.Value = Enumeration<StimulusEarOption>.DefaultValue;
      }
      if(reflexGraphStimulusOptionsProperty.Value == null)
      {
        reflexGraphStimulusOptionsProperty.Value = new ReflexGraphStimulusOptions();
      }
      if(graphLayoutProperty.Value == null)
      {
        graphLayoutProperty.Value = GraphLayout.OneByOne;
      }
    }

    #endregion

    #region Properties

    #region IComponentConfiguration

    /// <summary>
    /// Built once in CtorHelper; Dispose disposes each item and then empties the list.
    /// </summary>
    public List<IConfigurationItem> ConfigurationItems { get; private set; }
    public string Header { get; private set; }

    #endregion

    #region IReflexFamilyGraphConfiguration

    public Ear Layout
    {
      get
      {
        return layoutProperty.Value;
      }
      set
      {
        layoutProperty.Value = value;
      }
    }

    #endregion

    #region ITympanometryBaseConfiguration

    public ProbeTone ProbeTone
    {
      get
      {
        return probeToneProperty.Value;
      }
      set
      {
        probeToneProperty.Value = value;
      }
    }
    public AdmittanceStatus AdmittanceStatus
    {
      get
      {
        return admittanceStatusProperty.Value;
      }
      set
      {
        admittanceStatusProperty.Value = value;
      }
    }

    #endregion

    #region IReflexThresholdGraphConfiguration

    public StimulusEarOption StimulusEarOption
    {
      get
      {
        return stimulusEarOptionProperty.Value;
      }
      set
      {
        stimulusEarOptionProperty.Value = value;
      }
    }
    public ReflexGraphStimulusOptions ReflexGraphStimulusOptions
    {
      get
      {
        return reflexGraphStimulusOptionsProperty.Value;
      }
      set
      {
        reflexGraphStimulusOptionsProperty.Value = value;
      }
    }

    /// <summary>
    /// Besides normal use, set by Version10ToVersion11.OnCompletion when 1.0 data is read.
    /// </summary>
    public GraphLayout GraphLayout
    {
      get
      {
        return graphLayoutProperty.Value;
      }
      set
      {
        graphLayoutProperty.Value = value;
      }
    }

    #endregion

    #endregion

    #region ISerializable

    /// <summary>
    /// Writes the name, then the version, then the factory's properties; CreateValueChooser reads
    /// the version back before anything else.
    /// </summary>
    public void Serialize(ISerializer serializer)
    {
      serializer.Name = Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
      propertyFactory.Serialize(serializer);
    }

    #region Serialization support

    /// <summary>
    /// Picks the reader by version: "1.1" is read directly, "1.0" goes through the converter, and
    /// any other text throws.
    /// </summary>
    private static DeserializerValueChooser<ReflexThresholdGraphConfiguration> CreateValueChooser(IObjectSource objectSource)
    {
      string versionText = SerializableUtil.ReadVersion(objectSource);

      if (versionText == VersionValue)
      {
        return new DeserializerValueChooser<ReflexThresholdGraphConfiguration>(objectSource);
      }
      if (versionText == Version10ToVersion11.Version10)
      {
        return new Version10ToVersion11(objectSource);
      }
      throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.ReflexDecayGraphPropertiesPhrase);
    }

    #region Version10ToVersion11 deserializer

    /// <summary>
    /// Reads a 1.0 record, which stores a row count instead of a GraphLayout, and maps that count
    /// once the configuration is built.
    /// </summary>
    private class Version10ToVersion11 : DeserializerValueChooser<ReflexThresholdGraphConfiguration>
    {
      public const string Version10 = "1.0";
      private const string RowCountMoniker = "RowCount";
      private readonly string rowCountValue;

      public Version10ToVersion11(IObjectSource objectSource)
        : base(objectSource)
      {
        this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

        // The constructor itself rejects any version other than "1.0".
        if (SerializableUtil.ReadVersion(objectSource) != Version10)
        {
          throw new FrameworkException(SerializableUtil.NewerDataPhrase, ReflexThresholdGraphConfiguration.Moniker); 
        }
        // The row count is kept as text and compared as strings in OnCompletion.
        this.objectSource.Choose(RowCountMoniker, out rowCountValue);
      }

      /// <summary>
      /// Worked cases: "1" gives OneByOne, "2" gives TwoByOne, and anything else, such as "3", "4"
      /// or an absent value, gives FourByOne.
      /// </summary>
      public override void OnCompletion(ReflexThresholdGraphConfiguration configuration)
      {
        if (rowCountValue == "1")
        {
          configuration.GraphLayout = GraphLayout.OneByOne;
        }
        else if (rowCountValue == "2")
        {
          configuration.GraphLayout = GraphLayout.TwoByOne;
        }
        else
        {
          configuration.GraphLayout = GraphLayout.FourByOne;
        }
      }
    }

    #endregion

    #endregion

    #endregion

    #region IChanged

    /// <summary>
    /// Forwards to the factory that created every property.
    /// </summary>
    public bool IsChanged()
    {
      return propertyFactory.IsChanged();
    }

    public void ResetIsChanged()
    {
      propertyFactory.ResetIsChanged();
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// The factory is disposed first, then each configuration item, then the list is cleared.
    /// </summary>
    public void Dispose()
    {
      propertyFactory.Dispose();
      ConfigurationItems.ForEach(item => item.Dispose());
      ConfigurationItems.Clear();
    }

    #endregion

    #region Private members

    /// <summary>
    /// Turns a lambda such as p =&gt; p.Layout into its property name via TypeUtil; used for the
    /// static name fields.
    /// </summary>
    private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexThresholdGraphConfiguration, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }

    #endregion

  }
}
