using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
  /// <summary>
  /// Represents one SpeechPoint in a Speech test.
  /// </summary>
  public class SpeechPoint : NotifyPropertyChanged, ISpeechPoint, ISerializable, IChanged, IDisposable
  {
    #region Properties

    /// <summary>
    /// Public Property names
    /// </summary>
    public static readonly string IntensityLevelPropertyName = GetPropertyName(x => x.IntensityLevel);
    public static readonly string IntensityMaskingLevelPropertyName = GetPropertyName(x => x.IntensityMaskingLevel);
    public static readonly string ScorePropertyName = GetPropertyName(x => x.Score);
    public static readonly string StatusPropertyName = GetPropertyName(x => x.Status);
    public static readonly string TotalWordsRepeatedCorrectlyPropertyName = GetPropertyName(x => x.TotalWordsRepeatedCorrectly);
    public static readonly string WordlistNamePropertyName = GetPropertyName(x => x.WordlistName);

    #endregion // Properties

    #region Fields

    /// <summary>
    ///    Serialization name of this model entity.
    /// </summary>
    public const string Moniker = "SpeechPoint";

    /// <summary>
    ///    Version of serialized object.
    /// </summary>
    private const String VersionValue = "1.1";

    /// <summary>
    /// Encapsulates the creation of properties implementing support for change tracking.
    /// </summary>
    private readonly PropertyFactory<SpeechPoint> propertyFactory;

    private readonly Property<Decibel> intensityLevelProperty;

    private readonly Property<Decibel> intensityMaskingLevelProperty;

    private readonly Property<Percent> scoreProperty;

    private readonly Property<CompletionStatus> statusProperty;

    private readonly Property<int> totalWordsRepeatedCorrectlyProperty;

    private readonly Property<ShortText> wordlistNameProperty;

    #endregion // Fields

    /// <summary>
    /// Constructs new instances of <see cref="SpeechPoint" />.
    /// </summary>
    public SpeechPoint()
      : this(new DelegateValueChooser<ISpeechPoint>(null))
    { }

    /// <inheritdoc cref="SpeechPoint"/>
    /// <param name="other">Source model entity for cloning/copying.</param>
    /// <exception cref="T:System.ArgumentNullException">When any of the <paramref name="other"/> is null.</exception>
    public SpeechPoint(ISpeechPoint other)
      : this(new DelegateValueChooser<ISpeechPoint>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))))
    { }

    /// <inheritdoc cref="SpeechPoint"/>
    /// <param name="objectSource">Source from which data is read and used to recreate the state of the object.</param>
    /// <exception cref="T:System.ArgumentNullException">When any of the <paramref name="objectSource"/> is null.</exception>
    /// <exception cref="T:ValbeLia.IxtadorCore.Framework.FrameworkException">When the version of the serialized object is not supported.</exception>
    public SpeechPoint(IObjectSource objectSource)
      : this(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))))
    { }

    /// <summary>
    /// Private generic constructor shared by all public constructors.
    /// </summary>
    /// <param name="initialValueChooser">Factory delegate to choose which value (existing or a default) to use for creating instance.</param>
    private SpeechPoint(IValueChooser<ISpeechPoint> initialValueChooser)
    {
      // The factory must exist before any property is created, since every CreateProperty call
      // registers its property with it and routes change notifications through
      // OnPropertyChangedEvent.
      propertyFactory = new PropertyFactory<SpeechPoint>(OnPropertyChangedEvent);
      // Each value comes from the chooser: the default for a new point, the source's value when
      // copying, or the stored value when loading.
      propertyFactory.CreateProperty(IntensityLevelPropertyName, out intensityLevelProperty, initialValueChooser.Choose(x => x.IntensityLevel));
      propertyFactory.CreateProperty(IntensityMaskingLevelPropertyName, out intensityMaskingLevelProperty, initialValueChooser.Choose(x => x.IntensityMaskingLevel));
      propertyFactory.CreateProperty(ScorePropertyName, out scoreProperty, initialValueChooser.Choose(x => x.Score));
      propertyFactory.CreateProperty(StatusPropertyName, out statusProperty, initialValueChooser.Choose(x => x.Status));
      propertyFactory.CreateProperty(TotalWordsRepeatedCorrectlyPropertyName, out totalWordsRepeatedCorrectlyProperty, initialValueChooser.Choose(x => x.TotalWordsRepeatedCorrectly));
      propertyFactory.CreateProperty(WordlistNamePropertyName, out wordlistNameProperty, initialValueChooser.Choose(x => x.WordlistName));
    }  // SpeechPoint()

    /// <summary>
    /// Convenience method for deserialization constructor.
    /// </summary>
    /// <param name="objectSource">Source from which data is read and used to recreate the state of the object.</param>
    private static DeserializerValueChooser<ISpeechPoint> CreateValueChooser(IObjectSource objectSource)
    {
      // Only the exact version "1.1" is accepted; any other string, older or newer, fails the load
      // rather than being read with a guessed layout.
      var obtainedVersion = SerializableUtil.ReadVersion(objectSource);
      if (obtainedVersion == VersionValue)
      {
        return new DeserializerValueChooser<ISpeechPoint>(objectSource);
      }
      else
      {
        // Throwing here stops construction, so no partly loaded point is ever created.
        throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SpeechPointPhrase);
      }
    }  // createValueChooser()

    #region ISpeechPoint Members

    /// <inheritdoc />
    public Percent Score { get => scoreProperty.Value; set => scoreProperty.Value = value; }

    /// <inheritdoc />
    public int TotalWordsRepeatedCorrectly { get => totalWordsRepeatedCorrectlyProperty.Value; set => totalWordsRepeatedCorrectlyProperty.Value = value; }

    /// <inheritdoc />
    public CompletionStatus Status { get => statusProperty.Value; set => statusProperty.Value = value; }

    /// <inheritdoc />
    public Decibel IntensityLevel { get => intensityLevelProperty.Value; set => intensityLevelProperty.Value = value; }

    /// <inheritdoc />
    public Decibel IntensityMaskingLevel { get => intensityMaskingLevelProperty.Value; set => intensityMaskingLevelProperty.Value = value; }

    /// <inheritdoc />
    public ShortText WordlistName { get => wordlistNameProperty.Value; set => wordlistNameProperty.Value = value; }

    #endregion // ISpeechPoint Members

    /// <summary>
    /// Writes the data of this class into the specified serializer.
    /// </summary>
    /// <param name="serializer">The Serializer to write this object contents to.</param>
    public void Serialize(ISerializer serializer)
    {
      // A null serializer is ignored silently rather than raising an exception, so callers get no
      // signal that nothing was written.
      if (serializer is null)
      {
        return;
      }

      // Property values are written first, then the name and version, matching what
      // CreateValueChooser reads back through the object source.
      propertyFactory.Serialize(serializer);
      serializer.Name = Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }  // Serialize()


    /// <summary>
    /// Convenience method to create property names from an expression.
    /// </summary>
    /// <param name="propertyExpression">Expression representing a property of this class.</param>
    /// <returns>Property name of the property defined in ths expression.</returns>
    private static string GetPropertyName(Expression<Func<SpeechPoint, Object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }  // getPropertyName()

    #region IChanged Members

    /// <inheritdoc />
    public bool IsChanged()
    {
      return propertyFactory.IsChanged();
    }  // IsChanged()

    /// <inheritdoc />
    public bool IsChanged(string propertyName)
    {
      return propertyFactory.IsChanged(propertyName);
    }  // IsChanged()

    /// <inheritdoc />
    public void ResetIsChanged()
    {
      propertyFactory.ResetIsChanged();
    }  // ResetIsChanged()

    #endregion // IChanged Members

    /// <summary>
    /// Creates a full clone/copy of this object.
    /// </summary>
    /// <returns>Newly created full clone/copy of this object.</returns>
    public SpeechPoint Clone()
    {
      // The copy constructor reads every property through the value chooser, so the clone starts
      // with the same values and its own change tracking.
      return new SpeechPoint(this);
    }  // Clone()

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>A hash code for the current Object.</returns>
    /// <seealso cref="M:System.Object.GetHashCode()" />
    public override int GetHashCode()
    {
      // Combines the base hash with the property values, so the hash moves whenever a tracked
      // property changes; a point used as a dictionary key must not be edited.
      return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
    }  // GetHashCode()

    /// <summary>
    /// Determines whether the specified System.Object is equal to the current System.Object.
    /// </summary>
    /// <param name="obj">The System.Object to compare with the current System.Object.</param>
    /// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
    /// <seealso cref="M:System.Object.Equals(System.Object)" />
    public override bool Equals(object obj)
    {
      SpeechPoint speechPoint = obj as SpeechPoint;

      // Equality needs the same type, base equality and equal property values; reference identity
      // is only a shortcut.
      return ReferenceEquals(this, obj) ||
             (speechPoint != null && base.Equals(obj) && propertyFactory.Equals(speechPoint.propertyFactory));
    }  // Equals()

    /// <summary>
    /// Returns a System.String that represents the current System.Object.
    /// </summary>
    /// <returns>
    /// A System.String that represents the current System.Object.
    /// </returns>
    /// <seealso cref="M:System.Object.ToString()" />
    public override string ToString()
    {
      return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
    }  // ToString()

    /// <summary>
    /// Release all Disposable resources held by this Disposable object.
    /// </summary>
    public void Dispose()
    {
      // Disposing the factory releases the properties it created; the point should not be used
      // afterwards.
      propertyFactory.Dispose();
    }  // Dispose()

  } // end class SpeechPoint

} // end namespace ValbeLia.GaldaLin.Domain.ModelEntities
