/*
 * Holds the settings of a screening frequency-response table, which consist of one
 * AudiometryClassification kept in a property created by a PropertyFactory. Each of the three
 * constructors builds a value chooser and hands it to CtorHelper. The chooser is either an
 * Initializer holding a fresh or copied classification, or a deserializer over an object source.
 * CtorHelper creates the property, ensures the classification is not null, and fixes the header
 * and an empty item list. Serialize writes the moniker, the version and then the factory's
 * properties, and CreateValueChooser reads that version back first and rejects any other value.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
  public class ScreeningFrequencyResponseTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IScreeningFrequencyResponseTableConfiguration
  {
    /// <summary>
    /// Plain holder of starting values; the DelegateValueChooser wrapping it supplies the
    /// classification when CtorHelper creates the property.
    /// </summary>
    private class Initializer: IScreeningFrequencyResponseTableConfiguration
    {
      #region IScreeningFrequencyResponseTableConfiguration Members

        public AudiometryClassification AudiometryClassification { get; set; }

      #endregion
    }

    #region Constants and Fields

    public const string Moniker = "ScreeningFrequencyResponseTableConfiguration";
    /// <summary>
    /// Written by Serialize and compared by CreateValueChooser, so data carrying any other version
    /// string, older or newer, is rejected.
    /// </summary>
    public const string VersionValue = "1.0";

    private Property<AudiometryClassification> audiometryClassificationProperty;
    private PropertyFactory<ScreeningFrequencyResponseTableConfiguration> propertyFactory;

    /// <summary>
    /// Computed once at type initialization from the interface property, and used as the key under
    /// which the factory creates and serializes the property.
    /// </summary>
    public static readonly string AudiometryClassificationPropertyName =
      GetPropertyName(p => p.AudiometryClassification);


    #endregion

    /// <summary>
    ///   Initializes a new instance of the <see cref="ScreeningFrequencyResponseTableConfiguration" /> class.
    /// </summary>
    public ScreeningFrequencyResponseTableConfiguration()
    {
        var init = new Initializer
        {
            AudiometryClassification = new AudiometryClassification()
        };
        CtorHelper(new DelegateValueChooser<IScreeningFrequencyResponseTableConfiguration>(init));
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ScreeningFrequencyResponseTableConfiguration" /> class.
    /// </summary>
    public ScreeningFrequencyResponseTableConfiguration(ScreeningFrequencyResponseTableConfiguration other)
    {
        // Throws NullReferenceException if other is null. The copy gets a classification of its
        // own, built from the other's.
        var init = new Initializer
        {
            AudiometryClassification = new AudiometryClassification(other.AudiometryClassification)
        };
        CtorHelper(new DelegateValueChooser<IScreeningFrequencyResponseTableConfiguration>(init));
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ScreeningFrequencyResponseTableConfiguration" /> class.
    /// </summary>
    /// <param name="objectSource">The object source.</param>
    public ScreeningFrequencyResponseTableConfiguration(IObjectSource objectSource)
    {
      var valueChooser =
        CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
      CtorHelper(valueChooser);
      // Called only after CtorHelper has created the property, so the chooser is handed a fully
      // built instance.
      valueChooser.OnCompletion(this);
    }

    private void CtorHelper(IValueChooser<IScreeningFrequencyResponseTableConfiguration> initialValueChooser)
    {
      propertyFactory = new PropertyFactory<ScreeningFrequencyResponseTableConfiguration>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(AudiometryClassificationPropertyName, out audiometryClassificationProperty,
                                     initialValueChooser.ChooseSerializable(p => p.AudiometryClassification));
      // Falls back to an empty classification when the chooser yields null, so the getter returns
      // a value right after construction.
      if (audiometryClassificationProperty.Value == null)
      {
        audiometryClassificationProperty.Value = new AudiometryClassification();
      }

        // Header and items are neither chosen nor serialized; every constructor sets them here,
        // and the empty list gives this table no editable items.
        Header = Resources.ScreeningHzResponsePropertiesPhrase;
        ConfigurationItems = new List<IConfigurationItem>();
    }

    #region IScreeningFrequencyResponseTableConfiguration Members

      public AudiometryClassification AudiometryClassification
      {
          get { return audiometryClassificationProperty.Value; }
          set { audiometryClassificationProperty.Value = value; }
      }

    #region IComponentConfiguration Members

      public string Header { get; private set; }

      public List<IConfigurationItem> ConfigurationItems { get; private set; }

    #endregion

    #endregion

    private static string GetPropertyName(
      Expression<Func<IScreeningFrequencyResponseTableConfiguration, object>>
        propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }

    #region Implementation of ICustomSerializable

    /// <summary>
    /// The version is written before the properties, matching the IObjectSource constructor, which
    /// reads the version before the deserializer reads any property.
    /// </summary>
    public void Serialize(ISerializer serializer)
    {
      serializer.Name = Moniker;
      serializer.WriteVersion(VersionValue);
      propertyFactory.Serialize(serializer);
    }

    /// <summary>
    ///   Creates the value chooser.
    /// </summary>
    /// <param name="objectSource"> The object source. </param>
    public static DeserializerValueChooser<ScreeningFrequencyResponseTableConfiguration> CreateValueChooser(
      IObjectSource objectSource)
    {
      // Example: data written with "1.0" gets a deserializer, while data written with "2.0" or
      // "0.9" throws FrameworkException, with Moniker passed as its argument.
      if (objectSource.ReadVersion() == VersionValue)
      {
        return new DeserializerValueChooser<ScreeningFrequencyResponseTableConfiguration>(objectSource);
      }

      throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
    }

    #endregion

    #region Implementation of IChanged

    public bool IsChanged()
    {
      return propertyFactory.IsChanged();
    }

    public void ResetIsChanged()
    {
      propertyFactory.ResetIsChanged();
    }

    #endregion

    #region Implementation of IDisposable

    public void Dispose()
    {
      propertyFactory.Dispose();
      // The null check covers a classification set to null through the public setter after
      // construction.
      AudiometryClassification?.Dispose();
        ConfigurationItems.ForEach(item => item.Dispose());
        ConfigurationItems.Clear();
    }

    #endregion
  }
}
