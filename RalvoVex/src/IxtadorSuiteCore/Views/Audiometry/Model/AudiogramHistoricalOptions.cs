/*
 * Holds one on/off option that controls whether historical audiograms are shown, kept in a
 * property created by a property factory, which handles its serialization and change tracking.
 * Every public constructor hands a value chooser to the private one: defaults of false, a copy of
 * another instance's option, or values read from an object source. CtorHelper builds the property
 * from that chooser, replaces a missing option with the default, applies the localized label and
 * then builds the options list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
  public class AudiogramHistoricalOptions : OptionsBase, IAudiogramHistoricalOptions
  {
    #region Constructors

    public AudiogramHistoricalOptions() :
      this(new DelegateValueChooser<IAudiogramHistoricalOptions>(new Initializer
      {
        ShowHistoricalAudiograms = new Option(false, ShowHistoricalAudiogramsMoniker)
      }))
    {
    }

    /// <summary>
    /// Wraps the other instance's option in a new Option, so other must not be null.
    /// </summary>
    public AudiogramHistoricalOptions(AudiogramHistoricalOptions other) :
      this(new DelegateValueChooser<IAudiogramHistoricalOptions>(new Initializer
      {
        ShowHistoricalAudiograms = new Option(other.ShowHistoricalAudiograms)
      }))
    {
    }

    public AudiogramHistoricalOptions(IObjectSource objectSource) :
      this(new DeserializerValueChooser<IAudiogramHistoricalOptions>(objectSource))
    {
    }

    private AudiogramHistoricalOptions(IValueChooser<IAudiogramHistoricalOptions> initialValueChooser)
    {
      CtorHelper(initialValueChooser);
    }
    #endregion Constructors

    #region Properties
    public Option ShowHistoricalAudiograms
    {
      get { return showHistoricalAudiogramsProperty.Value; }
      set { showHistoricalAudiogramsProperty.Value = value; }
    }

    public override IEnumerable<Option> Options
    {
      get { return options; }
    }

    #endregion
    #region Methods

    public void Serialize(ISerializer serializer)
    {
      serializer.Name = Moniker;
      // Writes the name, then the version, then the factory's properties.
      SerializableUtil.WriteVersion(serializer, VersionValue);
      propertyFactory.Serialize(serializer);
    }

    public bool IsChanged()
    {
      // Reports a change if either the factory or the property itself says it changed.
      return propertyFactory.IsChanged() || showHistoricalAudiogramsProperty.IsChanged();
    }

    public void ResetIsChanged()
    {
      propertyFactory.ResetIsChanged();
      // Clears the flag on the current Option value as well as the factory's own flags.
      ShowHistoricalAudiograms.ResetIsChanged();
    }

    public override void Dispose()
    {
      base.Dispose();
      propertyFactory.Dispose();
      // The list is cleared after the factory is disposed, so Options becomes empty.
      options.Clear();
    }

    private void CtorHelper(IValueChooser<IAudiogramHistoricalOptions> initialValueChooser)
    {
      // The property must exist before CheckMissingOptions and SetOptionLabels run, because both
      // read showHistoricalAudiogramsProperty.Value.
      propertyFactory = new PropertyFactory<Option>();
      propertyFactory.CreateProperty(
        ShowHistoricalAudiogramsPropertyName,
        out showHistoricalAudiogramsProperty,
        initialValueChooser.ChooseSerializable(x => x.ShowHistoricalAudiograms,
          TypeUtil.GetType(() => ShowHistoricalAudiograms)));

      CheckMissingOptions();

      SetOptionLabels();

      options = new List<Option>
      {
        ShowHistoricalAudiograms
      };
    }

    private static string GetPropertyName(Expression<Func<AudiogramHistoricalOptions, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }
    #endregion

    #region Helper Methods

    protected override void SetOptionLabels()
    {
      showHistoricalAudiogramsProperty.Value.Label = Resources.ShowHistoricalAudiogramsPhrase;
      // Resetting right after setting the label keeps a freshly built option from staying flagged
      // as changed.
      showHistoricalAudiogramsProperty.Value.ResetIsChanged();
    }

    protected override void SetOptionTooltips()
    {
    }
    #endregion

    protected override void CheckMissingOptions()
    {
      if (showHistoricalAudiogramsProperty.Value == null)
      {
        // Covers a chooser that yields no option, for example a source without this entry, by
        // using the same default as the parameterless constructor.
        showHistoricalAudiogramsProperty.Value = new Option(false, ShowHistoricalAudiogramsMoniker);
      }
    }

    public const string Moniker = "AudiogramHistoricalOptions";
    public const string ShowHistoricalAudiogramsMoniker = "ShowHistoricalAudiograms";

    /// <summary>
    /// Derived from the property expression, so it always matches the ShowHistoricalAudiograms
    /// property's name.
    /// </summary>
    public static readonly string ShowHistoricalAudiogramsPropertyName = GetPropertyName(x => x.ShowHistoricalAudiograms);

    private const string VersionValue = "1.0";
    public Property<Option> showHistoricalAudiogramsProperty;
    private List<Option> options;
    private PropertyFactory<Option> propertyFactory;

    #region Nested Type: Initializer

    /// <summary>
    /// Only carries initial values for DelegateValueChooser. Its change tracking always reports
    /// false and does nothing on reset.
    /// </summary>
    private class Initializer : IAudiogramHistoricalOptions
    {
      #region Properties

      public Option ShowHistoricalAudiograms { get; set; }

      #endregion Properties

      #region Methods

      public bool IsChanged()
      {
        return false;
      }

      public void ResetIsChanged()
      {
      }
      #endregion
    }

    #endregion
  }
}
