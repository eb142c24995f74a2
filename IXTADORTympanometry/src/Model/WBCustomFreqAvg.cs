/*
 * Holds a wideband custom frequency average setting: an enabled flag, a minimum and maximum
 * frequency, a peak pressure and a peak absorbance, each stored as a Property built by one shared
 * PropertyFactory. All three constructors route into CtorHelper with a value chooser that supplies
 * the initial values: no source object, another instance to copy, or deserialized data. Equality,
 * hashing, serialization and disposal go through the factory together with the base class, while
 * IsSameKind compares the five values directly.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
   using System;

   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

   using HashUtil = ValbeLia.IxtadorCore.Util.ObjectUtil;
   using ISerializer = ValbeLia.IxtadorCore.Framework.ISerializer;
   using ISerializable = ValbeLia.IxtadorCore.Framework.ISerializable;

   ///<summary>
   /// Models a Wideband Custom Frequency Average
   ///</summary>
   public class WBCustomFreqAvg : TympanometryWideBandProperties, IWBCustomFreqAvg, ICustomSerializableEx, ISerializable
   {
      /// <summary>
      /// True if the custom frequency average is enabled.
      /// </summary>
      public static readonly string EnabledPropertyName = GetPropertyName(x => x.Enabled);

      /// <summary>
      /// Each name is resolved from its lambda by TypeUtil when the type initializes, so it matches
      /// the C# property name and is the name CtorHelper registers with the factory.
      /// </summary>
      public static readonly string MinFrequencyPropertyName = GetPropertyName(x => x.MinFrequency);

      public static readonly string MaxFrequencyPropertyName = GetPropertyName(x => x.MaxFrequency);

      public static readonly string PeakPressurePropertyName = GetPropertyName(x => x.PeakPressure);

      public static readonly string PeakAbsorbancePropertyName = GetPropertyName(x => x.PeakAbsorbance);

      /// <summary>
      /// The moniker to use for serialization.
      /// </summary>
      public const string Moniker = "WBCustomFreqAvg";
      /// <summary>
      /// Serialize writes this tag, and CreateValueChooser accepts only data whose "Version" is
      /// exactly this string.
      /// </summary>
      private const string VersionValue = "1.0";

      private PropertyFactory<WBCustomFreqAvg> propertyFactory;
      private Property<bool> enabledProperty;
      private Property<int> minFrequencyProperty;
      private Property<int> maxFrequencyProperty;
      private Property<int> peakPressureProperty;
      private Property<double> peakAbsorbanceProperty;

      public WBCustomFreqAvg()
      {
         // The chooser gets no source object, whereas the copy constructor hands the other
         // instance to the same chooser type.
         CtorHelper(new DelegateValueChooser<WBCustomFreqAvg>(null));
      }

      public WBCustomFreqAvg(WBCustomFreqAvg other) : base(other)
      {
         // base(other) runs first and copies the base-class state, then the chooser takes the five
         // property values from other.
         CtorHelper(new DelegateValueChooser<WBCustomFreqAvg>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
      }

      /// <param name="objectSource">Source of inputs</param>
      public WBCustomFreqAvg(IObjectSource objectSource)
         : base(objectSource)
      {
         // The version check runs before any property exists, so data with the wrong version
         // throws before CtorHelper is reached.
         var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
         CtorHelper(valueChooser);
         // OnCompletion receives this only after every property has been created from the source.
         valueChooser.OnCompletion(this);
         // Clears the changed state last, so values just loaded from the source do not leave the
         // new object marked as changed.
         propertyFactory.ResetIsChanged();
      }

      /// <summary>
      /// Shared constructor code.
      /// </summary>
      protected void CtorHelper(IValueChooser<WBCustomFreqAvg> initialValueChooser)
      {
         // The factory must exist before any CreateProperty call, and it is handed
         // OnPropertyChangedEvent as its callback; each property field is filled through the out
         // parameter.
         this.propertyFactory = new PropertyFactory<WBCustomFreqAvg>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(EnabledPropertyName, out this.enabledProperty, initialValueChooser.Choose(x => x.Enabled));
         propertyFactory.CreateProperty(MinFrequencyPropertyName, out this.minFrequencyProperty, initialValueChooser.Choose(x => x.MinFrequency));
         propertyFactory.CreateProperty(MaxFrequencyPropertyName, out this.maxFrequencyProperty, initialValueChooser.Choose(x => x.MaxFrequency));
         propertyFactory.CreateProperty(PeakPressurePropertyName, out this.peakPressureProperty, initialValueChooser.Choose(x => x.PeakPressure));
         propertyFactory.CreateProperty(PeakAbsorbancePropertyName, out this.peakAbsorbanceProperty, initialValueChooser.Choose(x => x.PeakAbsorbance));
      }

      public bool Enabled
      {
         get { return enabledProperty.Value; }
         set { enabledProperty.Value = value; }
      }

      public int MinFrequency
      {
         get { return minFrequencyProperty.Value; }
         set { minFrequencyProperty.Value = value; }
      }

      public int MaxFrequency
      {
         get { return maxFrequencyProperty.Value; }
         set { maxFrequencyProperty.Value = value; }
      }

      public int PeakPressure
      {
         get { return peakPressureProperty.Value; }
         set { peakPressureProperty.Value = value; }
      }

      public double PeakAbsorbance
      {
         get { return peakAbsorbanceProperty.Value; }
         set { peakAbsorbanceProperty.Value = value; }
      }

      /// <param name="other">Incoming IKind object.</param>
      /// <returns>True if incoming object is the same kind of test.</returns>
      public override bool IsSameKind(IKind other)
      {
         // Unlike Equals, this check ignores base-class state and looks only at the five values
         // here.
         var theOtherType = other as WBCustomFreqAvg;
         if (theOtherType == null)
         {
            return false;
         }

         if (!Equals(theOtherType.PeakPressure, peakPressureProperty.Value))
         {
            return false;
         }

         // The static object.Equals calls double.Equals here, so a NaN absorbance on both sides
         // counts as equal.
         if (!Equals(theOtherType.PeakAbsorbance, peakAbsorbanceProperty.Value))
         {
            return false;
         }

         if (!Equals(theOtherType.MinFrequency, minFrequencyProperty.Value))
         {
            return false;
         }

         if (!Equals(theOtherType.MaxFrequency, maxFrequencyProperty.Value))
         {
            return false;
         }

         return Equals(theOtherType.Enabled, enabledProperty.Value);
      }

      /// <summary>
      /// Routes to the generic GetPropertyName equivalent.
      /// </summary>
      /// <returns>The property's name</returns>
      private static string GetPropertyName(System.Linq.Expressions.Expression<Func<WBCustomFreqAvg, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Overridden to return a description of this test.
      /// </summary>
      public override string TestDescription
      {
         get
         {
            return "WB Custom Freq Avg";
         }
      }

      /// <summary>
      /// No constructor here assigns this get-only property, so it reads false.
      /// </summary>
      public override bool IsEmpty { get; }

      /// <summary>
      /// Create a duplicate of this object.
      /// </summary>
      /// <returns>A new copy of the data object</returns>
      public override ITest Clone()
      {
         return new WBCustomFreqAvg(this);
      }

      /// <returns>True if objects are equal</returns>
      public override bool Equals(object obj)
      {
         if (ReferenceEquals(this, obj))
         {
            return true;
         }

         var other = obj as WBCustomFreqAvg;
         // The as cast also accepts subclasses; both base.Equals and equal factory property values
         // are required.
         return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
      }

      /// <returns>Computed hash code</returns>
      public override int GetHashCode()
      {
         // Combines the same two parts that Equals compares, so equal objects hash alike.
         return HashUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
      }

      public override void Serialize(ISerializer serializer)
      {
         if (serializer == null)
         {
            // A null serializer writes nothing and raises no error.
            return;
         }

         propertyFactory.Serialize(serializer);
         serializer.Name = Moniker;
         // This version tag is the value that CreateValueChooser later reads back under "Version".
         serializer.WriteVersion(VersionValue);
      }

      private static DeserializerValueChooser<WBCustomFreqAvg> CreateValueChooser(IObjectSource objectSource)
      {
         string version;
         // For example, "1.0" returns a deserializing chooser, while "1.1" or "2.0" throws
         // FrameworkException with the newer-data phrase.
         objectSource.Choose("Version", out version);
         if (version == VersionValue)
         {
            return new DeserializerValueChooser<WBCustomFreqAvg>(objectSource);
         }
         throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
      }

      /// <summary>
      /// Called when done with using this object.
      /// </summary>
      public override void Dispose()
      {
         // The factory is disposed before the base class.
         this.propertyFactory.Dispose();
         base.Dispose();
      }
   }
}
