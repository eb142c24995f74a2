/*
 * Holds one screener reflex entry (ear, stimulus ear status, contralateral side, reflex frequency,
 * result and intensity), with each value kept in a Property created by a PropertyFactory. All
 * three constructors lead into CtorHelper. They differ only in the value chooser that supplies the
 * initial values: a chooser over a null instance, one over another entry, or one over a
 * deserialization source. The display brush is derived from Ear and ContralateralEarSide during
 * construction. Serialize writes the factory's properties and then the moniker and version, and
 * CompareTo orders entries by the rank of their reflex frequency.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  public class ScreenerReflexData : ISerializable, IComparable, IDisposable
  {
    #region Constructor(s)

    /// <summary>
    /// Builds the chooser over a null instance, so each initial value is whatever the chooser
    /// yields with no source; ContralateralEarSide is still given its default afterwards if it
    /// comes out null.
    /// </summary>
    public ScreenerReflexData()
    {
      CtorHelper(new DelegateValueChooser<ScreenerReflexData>((ScreenerReflexData)null));
    }

    /// <summary>
    /// Copy constructor: each property starts from the matching member read off other through the
    /// delegate chooser.
    /// </summary>
    public ScreenerReflexData(
      ScreenerReflexData other)
    {
      CtorHelper(new DelegateValueChooser<ScreenerReflexData>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
    }

    /// <summary>
    /// Restores an entry from a serialized source; the deserializing chooser supplies each
    /// property's initial value by the member selected in CtorHelper.
    /// </summary>
    public ScreenerReflexData(
      IObjectSource objectSource)
    {
      CtorHelper(new DeserializerValueChooser<ScreenerReflexData>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
    }

    /// <summary>
    /// Creates the factory and registers the six properties, each under its static name constant
    /// and seeded by the chooser. The out fields must be filled before GetForegroundBrush reads
    /// earProperty and contralateralEarSideProperty, so the brush is computed last.
    /// </summary>
    private void CtorHelper(
      IValueChooser<ScreenerReflexData> initialTympanometryValueChooser)
    {
      propertyFactory = new PropertyFactory<ScreenerReflexData>();
      propertyFactory.CreateProperty(StimulusEarStatusPropertyName, out stimulusEarStatusProperty, initialTympanometryValueChooser.Choose(x => x.StimulusEarStatus));
      propertyFactory.CreateProperty(ReflexFrequencyPropertyName, out reflexFrequencyProperty, initialTympanometryValueChooser.Choose(x => x.ReflexFrequency));
      propertyFactory.CreateProperty(ReflexResultPropertyName, out reflexResultProperty, initialTympanometryValueChooser.Choose(x => x.ReflexResult));
      propertyFactory.CreateProperty(IntensityPropertyName, out intensityProperty, initialTympanometryValueChooser.Choose(x => x.Intensity));
      propertyFactory.CreateProperty(EarPropertyName, out earProperty, initialTympanometryValueChooser.Choose(x => x.Ear));
      propertyFactory.CreateProperty(ContralateralEarSidePropertyName, out contralateralEarSideProperty, initialTympanometryValueChooser.Choose(x => x.ContralateralEarSide));
      // When the chooser yields no contralateral side, the enumeration's default is stored, so
      // GetForegroundBrush and later readers see a value.
      if (contralateralEarSideProperty.Value == null) { contralateralEarSideProperty.Value = Enumeration<ContralateralEarSide>.DefaultValue; }
      // Foreground is computed only here; later changes to Ear or ContralateralEarSide leave it as
      // it is unless a caller reassigns it, for instance with GetForegroundBrush().
      Foreground = GetForegroundBrush();
    }
    #endregion

    #region Published Interface

    #region Ear
    public Ear Ear
    {
      get { return earProperty.Value; }
      set { earProperty.Value = value; }
    }
    #endregion

    #region Stimulus EarStatus

    public ScreeningStimulusEarStatus StimulusEarStatus
    {
      get { return stimulusEarStatusProperty.Value; }
      set { stimulusEarStatusProperty.Value = value; }
    }
    #endregion

    #region Contralateral Ear Side

    public ContralateralEarSide ContralateralEarSide
    {
      get { return contralateralEarSideProperty.Value; }
      set { contralateralEarSideProperty.Value = value; }
    }
    #endregion

    #region Reflex Frequency

    public Stimulus ReflexFrequency
    {
      get { return reflexFrequencyProperty.Value; }
      set { reflexFrequencyProperty.Value = value; }
    }
    #endregion

    #region Reflex Test Results

    public ReflexTestResults ReflexResult
    {
      get { return reflexResultProperty.Value; }
      set { reflexResultProperty.Value = value; }
    }
    #endregion

    #region Intensity

    public string Intensity
    {
      get { return intensityProperty.Value; }
      set { intensityProperty.Value = value; }
    }
    #endregion

    #region Foreground
    /// <summary>
    /// Not backed by a Property, so it is not registered with the factory and Serialize does not
    /// write it.
    /// </summary>
    public SolidColorBrush Foreground { get; set; }
    #endregion

    #region Serialization
    /// <summary>
    /// A null serializer is ignored without error. Property data is written first; then the element
    /// name is set to Moniker and the version string is written.
    /// </summary>
    public void Serialize(ISerializer serializer)
    {
      if (serializer == null)
        return;

      propertyFactory.Serialize(serializer);

      serializer.Name = ScreenerReflexData.Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }
    #endregion

    #endregion

    #region Implementation
   
    /// <summary>
    /// Starts from black, which is kept when Ear is null or is neither Left nor Right. Left maps to
    /// blue and Right to red. A Stimulus contralateral side swaps these, while Probe or any other
    /// side keeps the first mapping. Example: Ear.Left with ContralateralEarSide.Stimulus returns
    /// red.
    /// </summary>
    public SolidColorBrush GetForegroundBrush()
    {
      var result = Brushes.Black;
      if (earProperty.Value != null)
      {

        if (earProperty.Value.Equals(Ear.Left)) { result = Brushes.Blue; }
        else if (earProperty.Value.Equals(Ear.Right)) { result = Brushes.Red; }

        if (contralateralEarSideProperty.Value != null)
        {
          if (contralateralEarSideProperty.Value.Equals(ContralateralEarSide.Stimulus))
          {
            if (earProperty.Value.Equals(Ear.Left)) { result = Brushes.Red; }
            else if (earProperty.Value.Equals(Ear.Right)) { result = Brushes.Blue; }
          }
          else if (contralateralEarSideProperty.Value.Equals(ContralateralEarSide.Probe)) 
          {
            if (earProperty.Value.Equals(Ear.Left)) { result = Brushes.Blue; }
            else if (earProperty.Value.Equals(Ear.Right)) { result = Brushes.Red; }
          }
        }
      }
      return result;
    }

    private static string GetPropertyName(Expression<Func<ScreenerReflexData, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }
    #endregion

    #region IComparable implementations
    /// <summary>
    /// Returns 0, treated as equal, when other is not a ScreenerReflexData or this entry has no
    /// reflex frequency. Otherwise Stimulus.CompareTo ranks the two frequencies by the threshold
    /// list; for example, Tone500Hz against Tone2000Hz gives 1 - 3 = -2. If only the other entry's
    /// frequency is null, the result is +1.
    /// </summary>
    public int CompareTo(object other)
    {
      if (!(other is ScreenerReflexData) || ReflexFrequency == null) { return 0; }
      ScreenerReflexData compareObject = (ScreenerReflexData)other;
      return ReflexFrequency.CompareTo(compareObject.ReflexFrequency);
    }
    #endregion

    #region IDisposable Support

    /// <summary>
    /// Disposes the factory that created and holds the six properties.
    /// </summary>
    public void Dispose()
    {
      this.propertyFactory.Dispose();
    }
    #endregion


    #region Constants

    /// <summary>
    /// Names are derived from the member expressions rather than written as literals; CtorHelper
    /// registers each property under these names.
    /// </summary>
    public static readonly string StimulusEarStatusPropertyName = GetPropertyName(x => x.StimulusEarStatus);
    public static readonly string ReflexFrequencyPropertyName = GetPropertyName(x => x.ReflexFrequency);
    public static readonly string ReflexResultPropertyName = GetPropertyName(x => x.ReflexResult);
    public static readonly string IntensityPropertyName = GetPropertyName(x => x.Intensity);
    public static readonly string ContralateralEarSidePropertyName = GetPropertyName(x => x.ContralateralEarSide);
    public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
    
    /// <summary>
    /// Element name that Serialize sets, together with VersionValue.
    /// </summary>
    public const string Moniker = "ScreeningReflexData";
    #endregion

    #region Implementation Details

    private const string VersionValue = "1.0";

    private PropertyFactory<ScreenerReflexData> propertyFactory;

    private Property<ScreeningStimulusEarStatus> stimulusEarStatusProperty;
    private Property<Stimulus> reflexFrequencyProperty;
    private Property<ReflexTestResults> reflexResultProperty;
    private Property<string> intensityProperty;
    private Property<ContralateralEarSide> contralateralEarSideProperty;
    private Property<Ear> earProperty;
    #endregion
  }
}
