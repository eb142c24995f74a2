/*
 * Models a QuickSIN audiometry test that holds three signal-to-noise ratios, one each for the left
 * ear, the right ear and both ears. Each ratio sits in a property made by one shared property
 * factory. Every constructor ends in CtorHelper, passing a value chooser: one with no source
 * instance, one over another test to copy, or one that reads serialized data whose version must be
 * "1.1". Equality, hashing, change tracking, reset, snapshot, serialization and disposal each
 * combine the base audiometry state with the factory's state.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
   public partial class QuickSinTest11 : Audiometry, IEmpty, IQuickSinTest11
   {
      public const string Moniker = "QuickSIN";
      private const string VersionValue = "1.1";

      public QuickSinTest11()
      {
         CtorHelper(new DelegateValueChooser<QuickSinTest11>((QuickSinTest11)null));
      }

      public QuickSinTest11(QuickSinTest11 other)
         : base(other)
      {
         CtorHelper(new DelegateValueChooser<QuickSinTest11>(other.VerifyMandatoryArgument("other")));
      }

      public QuickSinTest11(IObjectSource objectSource)
         : base(objectSource)
      {
         CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
      }

      /// <summary>
      /// Builds the factory first, wired to OnPropertyChangedEvent, because the property fields are
      /// created through it. Each property then takes its first value from the chooser, which is
      /// given a lambda naming which property of the source to read.
      /// </summary>
      private void CtorHelper(IValueChooser<QuickSinTest11> initialValueChooser)
      {
         propertyFactory = new PropertyFactory<QuickSinTest11>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(LeftEarSignalToNoiseRatioPropertyName, out leftEarSignalToNoiseRatioProperty,
            initialValueChooser.Choose(x => x.LeftEarSignalToNoiseRatio));
         propertyFactory.CreateProperty(RightEarSignalToNoiseRatioPropertyName, out rightEarSignalToNoiseRatioProperty,
            initialValueChooser.Choose(x => x.RightEarSignalToNoiseRatio));
         propertyFactory.CreateProperty(BothEarsSignalToNoiseRatioPropertyName, out bothEarsSignalToNoiseRatioProperty,
            initialValueChooser.Choose(x => x.BothEarsSignalToNoiseRatio));
      }

      /// <summary>
      /// The name comes from the lambda through TypeUtil, so this string follows the property's
      /// actual name.
      /// </summary>
      public static readonly string LeftEarSignalToNoiseRatioPropertyName =
         GetPropertyName(x => x.LeftEarSignalToNoiseRatio);

      public SignalToNoiseRatio LeftEarSignalToNoiseRatio
      {
         get { return leftEarSignalToNoiseRatioProperty.Value; }
         set { leftEarSignalToNoiseRatioProperty.Value = value; }
      }

      public static readonly string RightEarSignalToNoiseRatioPropertyName =
         GetPropertyName(x => x.RightEarSignalToNoiseRatio);

      public SignalToNoiseRatio RightEarSignalToNoiseRatio
      {
         get { return rightEarSignalToNoiseRatioProperty.Value; }
         set { rightEarSignalToNoiseRatioProperty.Value = value; }
      }

      public static readonly string BothEarsSignalToNoiseRatioPropertyName =
         GetPropertyName(x => x.BothEarsSignalToNoiseRatio);

      public SignalToNoiseRatio BothEarsSignalToNoiseRatio
      {
         get { return bothEarsSignalToNoiseRatioProperty.Value; }
         set { bothEarsSignalToNoiseRatioProperty.Value = value; }
      }

      /// <summary>
      /// Only the factory's properties decide emptiness, and base audiometry state is not checked.
      /// </summary>
      public override bool IsEmpty
      {
         get { return propertyFactory.IsEmpty(); }
      }

      public override TestType TestType
      {
         get { return TestType.QuickSin; }
      }

      private static string GetPropertyName(Expression<Func<QuickSinTest11, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      private static DeserializerValueChooser<QuickSinTest11> CreateValueChooser(IObjectSource objectSource)
      {
         // The stored version must equal "1.1" exactly. Any other value, older or newer, falls
         // through to the exception below.
         if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            return new DeserializerValueChooser<QuickSinTest11>(objectSource);

         throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.QuickSINPhrase);
      }

      /// <summary>
      /// A type test, so an instance of any subclass also counts as the same kind.
      /// </summary>
      public override bool IsSameKind(IKind other)
      {
         return (other is QuickSinTest11);
      }

      public override string TestDescription
      {
         get { return Resources.QuickSINPhrase; }
      }

      public override ITest Clone()
      {
         return new QuickSinTest11(this);
      }

      public override void Serialize(ISerializer serializer)
      {
         // A null serializer makes this a silent no-op that writes nothing.
         if (serializer == null) return;

         base.Serialize(serializer);

         propertyFactory.Serialize(serializer);
         // The name and version are written after the base and property data. CreateValueChooser
         // reads that version back when rebuilding.
         serializer.Name = Moniker;
         SerializableUtil.WriteVersion(serializer, VersionValue);
      }

      public override bool Equals(object obj)
      {
         if (ReferenceEquals(this, obj)) return true;

         // Any obj that isn't a QuickSinTest11 gives a null here, so the method returns false
         // before any property comparison.
         var other = obj as QuickSinTest11;
         return (other != null &&
                 base.Equals(obj) &&
                 propertyFactory.Equals(other.propertyFactory));
      }

      public override string ToString()
      {
         return string.Format("{0}: Id = {1}", typeof(QuickSinTest11).Name, EntityId);
      }

      public override string CreateStateSnapshot()
      {
         return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
      }

      public override int GetHashCode()
      {
         // Combines the same two parts that Equals compares.
         return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
      }

      public override bool IsChanged()
      {
         return base.IsChanged() || propertyFactory.IsChanged();
      }

      public override bool IsChanged(string propertyName)
      {
         // A name can belong to the base class or to one of the three ratio properties, so both
         // layers are asked.
         return (base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName));
      }

      public override void ResetIsChanged()
      {
         // Both layers are reset because IsChanged reports a change if either layer has one.
         base.ResetIsChanged();
         propertyFactory.ResetIsChanged();
      }

      public override void Dispose()
      {
         base.Dispose();
         propertyFactory.Dispose();
      }

      /// <summary>
      /// Assigned only in CtorHelper. It holds the three ratio properties and serves equality,
      /// hashing, change tracking, serialization and disposal.
      /// </summary>
      private PropertyFactory<QuickSinTest11> propertyFactory;

      #region QuickSINTest Properties

      private Property<SignalToNoiseRatio> leftEarSignalToNoiseRatioProperty;
      private Property<SignalToNoiseRatio> rightEarSignalToNoiseRatioProperty;
      private Property<SignalToNoiseRatio> bothEarsSignalToNoiseRatioProperty;

      #endregion QuickSINTest Properties
   }
}
