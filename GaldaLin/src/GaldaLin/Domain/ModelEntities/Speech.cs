using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using NLog;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;


using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
  /// <summary>
  /// Represents a Speech Test.
  /// </summary>
  public partial class Speech : Audiometry, ISpeech<SpeechMeasure>
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    #region Fields

    /// <summary>
    ///    Serialization name of this model entity.
    /// </summary>
    public const string Moniker = "Speech";

    /// <summary>
    ///    Version of serialized object.
    /// </summary>
    private const String VersionValue = "1.1";

    /// <summary>
    /// Encapsulates the creation of properties implementing support for change tracking.
    /// </summary>
    private PropertyFactory<Speech> propertyFactory;

    private Property<Stenger> stengerProperty;

    private Property<List<SpeechMeasure>> speechMeasuresProperty;

    #endregion // Fields

    #region Properties

    /// <summary>
    /// Public Property names
    /// </summary>
    public static readonly string StengerPropertyName = GetPropertyName(x => x.Stenger);
    public static readonly string SpeechMeasuresPropertyName = GetPropertyName(x => x.SpeechMeasures);

    /// <inheritdoc />
    public Stenger Stenger { get => stengerProperty.Value; set => stengerProperty.Value = value; }

    /// <inheritdoc />
    public IEnumerable<SpeechMeasure> SpeechMeasures { get => speechMeasuresProperty.Value; set => speechMeasuresProperty.Value = (List<SpeechMeasure>)value; }

    /// <inheritdoc />
    public override string TestDescription => Resources.SpeechTestPhrase;

    /// <inheritdoc />
    public override bool IsEmpty
    {
      get
      {
        var speechMeasureList = speechMeasuresProperty.Value;
        // A test counts as empty only when it has no measures and no cross-check result; a Stenger
        // value on its own keeps it non-empty.
        return (speechMeasureList is null || speechMeasureList.Count <= 0) && stengerProperty.Value is null;
      }
    } // IsEmpty

    /// <inheritdoc />
    public override TestType TestType => TestType.Speech;

    /// <summary>
    /// Short Date string of the time this test was created.
    /// </summary>
    public string ShortDateString => CreationDate.ToShortDateString();

    #endregion // Properties

    /// <summary>
    /// Constructs new instances of <see cref="Speech" />.
    /// </summary>
    public Speech()
    {
      // The parameterless path passes null to the chooser, so every property starts at its
      // default.
      CtorHelper(new DelegateValueChooser<Speech>(null));
    }

    /// <inheritdoc cref="Speech"/>
    /// <param name="other">Source model entity for cloning/copying.</param>
    /// <exception cref="T:System.ArgumentNullException">When any of the <paramref name="other"/> is null.</exception>
    public Speech(Speech other) : base(other)
    {
      // The base copy runs first, then the Speech-specific properties are copied from the same
      // source.
      CtorHelper(new DelegateValueChooser<Speech>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
    }

    /// <inheritdoc cref="Speech"/>
    /// <param name="objectSource">Source from which data is read and used to recreate the state of the object.</param>
    /// <exception cref="T:System.ArgumentNullException">When any of the <paramref name="objectSource"/> is null.</exception>
    /// <exception cref="T:ValbeLia.IxtadorCore.Framework.FrameworkException">When the version of the serialized object is not supported.</exception>
    public Speech(IObjectSource objectSource) : base(objectSource)
    {
      // The base reads its own data before the version check here, so a version mismatch is found
      // only after the base has read from the source.
      CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
    }

    private void CtorHelper(IValueChooser<ISpeech<SpeechMeasure>> initialValueChooser)
    {
      propertyFactory = new PropertyFactory<Speech>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(StengerPropertyName, out stengerProperty, initialValueChooser.Choose(x => x.Stenger));
      propertyFactory.CreateProperty(SpeechMeasuresPropertyName, out speechMeasuresProperty, initialValueChooser.Choose(x => x.SpeechMeasures));
    }  // CtorHelper()

    /// <inheritdoc />
    public void Add(SpeechMeasure speechMeasure, SpeechPoint speechPoint)
    {
      if (speechMeasure is null || speechPoint is null)
      {
        return;
      }

      // The list is cloned and reassigned instead of changed in place, so the property sees a new
      // value and records the change.
      var existingMeasures = speechMeasuresProperty.Value;
      // The point goes into the measure before the measure is appended, so the stored measure
      // already contains it.
      speechMeasure.Add(speechPoint);
      var speechMeasures = ObjectUtil.Clone(existingMeasures);
      speechMeasures.Add(speechMeasure);
      speechMeasuresProperty.Value = speechMeasures;
    }  // Add()

    /// <inheritdoc />
    public void Add(SpeechMeasure speechMeasure)
    {
      if (speechMeasure is null)
      {
        return;
      }

      Add(new List<SpeechMeasure>() { speechMeasure });
    }  // Add()

    /// <inheritdoc />
    public void Add(IEnumerable<SpeechMeasure> speechMeasures)
    {
      if (speechMeasures is null)
      {
        return;
      }

      var wasChanged = false;
      // Works on a clone so that nothing is stored unless at least one item actually changes the
      // list.
      var measures = ObjectUtil.Clone(speechMeasuresProperty.Value);
      foreach (var item in speechMeasures)
      {
        if (item is null)
        {
          continue;
        }

        var speechMeasure = item;
        // Measures are matched by value; an equal but different instance replaces the stored one.
        // For example, a stored measure A and an equal new instance A2 leave only A2 in the list.
        var duplicate = measures.Find(element => element.Equals(speechMeasure));
        // When the very same instance is already present, nothing happens, so adding the same
        // measure twice does not duplicate it. If no match is found, Remove(null) has no effect
        // and the item is simply appended.
        if (!ReferenceEquals(duplicate, item))
        {
          measures.Remove(duplicate);
          measures.Add(item);
          wasChanged = true;
        }
      }

      if (wasChanged)
      {
        speechMeasuresProperty.Value = measures;
      }

    }  // Add()


    /// <inheritdoc />
    public bool Remove(SpeechMeasure speechMeasure)
    {
      if (speechMeasure is null)
      {
        return false;
      }

      var existingMeasures = speechMeasuresProperty.Value;
      // Make sure we have this very instance.
      if (!existingMeasures.Contains(speechMeasure, new ReferenceComparer<SpeechMeasure>()))
      {
        return false;
      }

      var remainingMeasures = ObjectUtil.Clone(existingMeasures);
      if (!remainingMeasures.Remove(speechMeasure))
      {
        return false;
      }

      speechMeasuresProperty.Value = remainingMeasures;
      return true;
    }  // Remove()

    /// <inheritdoc />
    public bool Remove(SpeechMeasure speechMeasure, SpeechPoint speechPoint)
    {
      if (speechMeasure is null || speechPoint is null)
      {
        return false;
      }

      var existingMeasures = speechMeasuresProperty.Value;
      // Make sure we have this very instance.
      if (!existingMeasures.Contains(speechMeasure, new ReferenceComparer<SpeechMeasure>()))
      {
        return false;
      }

      // The point is removed from the measure first; the measure itself is dropped from the test
      // only once it has no points left.
      if (!speechMeasure.Remove(speechPoint))
      {
        return false;
      }

      if (speechMeasure.IsEmpty)
      {
        var remainingMeasures = ObjectUtil.Clone(existingMeasures);
        if (!remainingMeasures.Remove(speechMeasure))
        {
          Logger.Warn("Failed to remove speech measure from list.");
          // Putting the point back undoes the earlier removal, so a failed call leaves the measure
          // as it was.
          speechMeasure.Add(speechPoint);
          return false;
        }

        speechMeasuresProperty.Value = remainingMeasures;
      }
      return true;
    }  // Remove()

    /// <inheritdoc />
    public override bool IsSameKind(IKind other)
    {
      return other is Speech;
    }  // IsSameKind()

    /// <inheritdoc />
    public override ITest Clone()
    {
      return new Speech(this);
    }  // Clone()

    /// <inheritdoc />
    public override void Serialize(ISerializer serializer)
    {
      if (serializer is null)
      {
        return;
      }

      // The base writes first; the two Moniker and version writes that follow then describe this
      // Speech level.
      base.Serialize(serializer);

      propertyFactory.Serialize(serializer);
      serializer.Name = Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }  // Serialize()

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      Speech speech = obj as Speech;

      return ReferenceEquals(this, obj) ||
             (speech != null && base.Equals(obj) && propertyFactory.Equals(speech.propertyFactory));
    }  // Equals()

    /// <inheritdoc />
    public override string ToString()
    {
      return $"{typeof(Speech).Name}: Id = {EntityId}";
    }  // ToString()

    /// <inheritdoc />
    public override string CreateStateSnapshot()
    {
      return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
    }  // CreateStateSnapshot()

    /// <inheritdoc />
    public override int GetHashCode()
    {
      return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
    }  // GetHashCode()

    /// <inheritdoc />
    public override bool IsChanged()
    {
      // A test counts as changed when either its base data or its own properties are changed.
      return base.IsChanged() || propertyFactory.IsChanged();
    }  // IsChanged()

    /// <inheritdoc />
    public override bool IsChanged(string propertyName)
    {
      return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
    }  // IsChanged()

    /// <inheritdoc />
    public override void ResetIsChanged()
    {
      // Changes inside each measure are cleared as well, because the factory's reset covers only
      // the list property itself, not the measures it holds.
      base.ResetIsChanged();
      propertyFactory.ResetIsChanged();
      foreach (var item in speechMeasuresProperty.Value)
      {
        item.ResetIsChanged();
      }
    }  // ResetIsChanged()

    /// <summary>
    /// Convenience method to create property names from an expression.
    /// </summary>
    /// <param name="propertyExpression">Expression representing a property of this class.</param>
    /// <returns>Property name of the property defined in ths expression.</returns>
    private static string GetPropertyName(Expression<Func<Speech, Object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }  // getPropertyName()

    /// <summary>
    /// Convenience method for deserialization constructor.
    /// </summary>
    /// <param name="objectSource">Source from which data is read and used to recreate the state of the object.</param>
    /// <exception cref="T:ValbeLia.IxtadorCore.Framework.FrameworkException">When there is a problem 
    /// with version number of the serialized object.</exception>
    private static DeserializerValueChooser<ISpeech<SpeechMeasure>> CreateValueChooser(IObjectSource objectSource)
    {
      var obtainedVersion = SerializableUtil.ReadVersion(objectSource);
      if (obtainedVersion == VersionValue)
      {
        return new DeserializerValueChooser<ISpeech<SpeechMeasure>>(objectSource);
      }
      else
      {
        // Any version other than "1.1" makes the load fail.
        throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SpeechTestPhrase);
      }
    }  // createValueChooser()


    /// <inheritdoc />
    public override void Dispose()
    {
      base.Dispose();
      propertyFactory.Dispose();
      
      // The measures are disposed after the properties; a null list is skipped.
      speechMeasuresProperty.Value?.ForEach(m => m.Dispose());
    } // Dispose()

  }

}
