/*
 * Holds one trace's intensity, amplitude and reflex result in a property factory. All three
 * constructors pass a value chooser to CtorHelper: a delegate chooser reads from any ITrace (a
 * copy or the private Initializer), and a deserializer chooser reads from an object source.
 * Serialize writes the properties, then the name and version. Equals and GetHashCode both defer to
 * the factory, so value equality and hashing agree. Dispose releases the factory.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  /// <summary>
  /// One recorded reflex point: stimulus intensity, response amplitude and its result.
  /// </summary>
  public class Trace : ITrace, ISerializable, IDisposable
  {
    #region Constructor(s)

    public Trace(
      Decibel intensity,
      double amplitude)
    {
      // Wraps the two arguments as an ITrace so all constructors share the chooser path;
      // ReflexResult starts at its default from the Initializer.
      var otherTrace = new Initializer()
      {
        Intensity = intensity,
        Amplitude = amplitude
      };
      CtorHelper(new DelegateValueChooser<ITrace>(otherTrace));
    }
  
    /// <summary>
    /// Copies the other trace's current values through the delegate chooser; the argument is passed
    /// to VerifyMandatoryArgument before it is used.
    /// </summary>
    public Trace(
      Trace other)
    {
      CtorHelper(new DelegateValueChooser<ITrace>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
    }

    public Trace(
      IObjectSource objectSource)
    {
      // Same construction path, but every initial value comes from objectSource rather than from
      // another instance.
      CtorHelper(new DeserializerValueChooser<ITrace>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
    }
    
    /// <summary>
    /// Each constructor ends here, so all three property fields are assigned before any accessor
    /// can dereference them.
    /// </summary>
    private void CtorHelper(
      IValueChooser<ITrace> initialValueChooser)
    {
      propertyFactory = new PropertyFactory<ITrace>();
      propertyFactory.CreateProperty(IntensityPropertyName, out intensityProperty, initialValueChooser.Choose(x => x.Intensity));
      propertyFactory.CreateProperty(AmplitudePropertyName, out amplitudeProperty, initialValueChooser.Choose(x => x.Amplitude));
      propertyFactory.CreateProperty(ReflexResultPropertyName, out reflexResultProperty, initialValueChooser.Choose(x => x.ReflexResult));
    }
    #endregion

    #region Published Interface

    #region Intensity

    public Decibel Intensity
    {
      get { return intensityProperty.Value; }
      set { intensityProperty.Value = value; }
    }
    #endregion

    #region Amplitude

    public double Amplitude
    {
      get { return amplitudeProperty.Value; }
      set { amplitudeProperty.Value = value; }
    }
    #endregion

    #region Reflex Result

    public ReflexTestResults ReflexResult
    {
      get { return reflexResultProperty.Value; }
      set { reflexResultProperty.Value = value; }
    }
    #endregion

    #region Serialization

    public void Serialize(ISerializer serializer)
    {
      // A null serializer is ignored and nothing is written.
      if (serializer == null)
        return;

      propertyFactory.Serialize(serializer);

      // The name and version are written after the property values, in the same order
      // ScreenerReflexData uses.
      serializer.Name = Trace.Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }
    #endregion
    #region Object Overrides

    public override bool Equals(object obj)
    {
      // Reference-identity shortcut that avoids comparing the factories when both sides are the
      // same object.
      if (this == obj) { return true; }

      Trace other = obj as Trace;
      // Compares the property values, so two traces with equal properties are equal.
      return (other != null) &&
        propertyFactory.Equals(other.propertyFactory);
    }

    public override string ToString()
    {
      // The base is object, so this joins the type name with the factory's text, separated by a
      // comma.
      return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
    }

    public override int GetHashCode()
    {
      // Built from the same parts as Equals so equal traces hash alike.
      return propertyFactory.GetHashCode();
    }
    #endregion

    #endregion

    #region Implementation

    private static string GetPropertyName(Expression<Func<Trace, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }
    #endregion

    #region Constants

    /// <summary>
    /// Derived from the property expressions, so each name follows a rename of its property.
    /// </summary>
    public static readonly string IntensityPropertyName = GetPropertyName(x => x.Intensity);
    public static readonly string AmplitudePropertyName = GetPropertyName(x => x.Amplitude);
    public static readonly string ReflexResultPropertyName = GetPropertyName(x => x.ReflexResult);

    /// <summary>
    /// Written as the serializer name for every trace.
    /// </summary>
    public const string Moniker = "Trace";
    #endregion

    #region Implementation Details

    /// <summary>
    /// Bump when the serialized property set changes.
    /// </summary>
    private const string VersionValue = "1.2";

    /// <summary>
    /// Typed on ITrace rather than Trace, so the same choosers can read from a Trace or from the
    /// Initializer.
    /// </summary>
    private PropertyFactory<ITrace> propertyFactory;

    private Property<Decibel> intensityProperty;
    private Property<double> amplitudeProperty;
    private Property<ReflexTestResults> reflexResultProperty;

    private const double MinimumChange = 0.02;

    #region Initializer (private)
    /// <summary>
    /// Minimal ITrace used only by the two-argument constructor to carry its arguments into the
    /// delegate chooser.
    /// </summary>
    private class Initializer : ITrace
    {
      public Decibel Intensity { get; set; }
      public double Amplitude { get; set; }
      public ReflexTestResults ReflexResult { get; set; }
    }
    #endregion
    #endregion

    #region IDisposable Support

    public void Dispose()
    {
      // Releases the factory that owns every property of this trace.
      propertyFactory.Dispose();
    }
    #endregion
  }
}
