namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
   using System;
   using System.Collections.Generic;

   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;

   using ISerializer = ValbeLia.IxtadorCore.Framework.ISerializer;
   using ISerializable = ValbeLia.IxtadorCore.Framework.ISerializable;

   /// <summary>
   /// Models a normative curve for a WideBand Test.
   /// </summary>
   public class WBNorm : IWBNorm, ISerializable, IDisposable
   {
      /// <summary>
      /// The norm's title.
      /// </summary>
      public static readonly string TitlePropertyName = GetPropertyName(x => x.Title);

      /// <summary>
      /// The norm's description, if any.
      /// </summary>
      public static readonly string DescriptionPropertyName = GetPropertyName(x => x.Description);

      /// <summary>
      /// The clients age.
      /// </summary>
      public static readonly string ClientAgePropertyName = GetPropertyName(x => x.ClientAge);

      /// <summary>
      /// The set of points for this norm.
      /// </summary>
      public static readonly string PointListPropertyName = GetPropertyName(x => x.PointList);

      /// <summary>
      /// The norm identity.
      /// </summary>
      public static readonly string IdPropertyName = GetPropertyName(x => x.Id);

      /// <summary>
      /// The version of the model.
      /// </summary>
      public static readonly string VersionPropertyName = GetPropertyName(x => x.Version);

      /// <summary>
      /// The moniker to use for serialization.
      /// </summary>
      public const string Moniker = "WBNorm";
      private const string VersionValue = "1.0";

      private PropertyFactory<WBNorm> propertyFactory;
      private Property<string> titleProperty;
      private Property<string> descriptionProperty;
      private Property<string> clientAgeProperty;
      private Property<IEnumerable<WideBandNormDataPoint>> pointListProperty;
      private Property<Guid> idProperty;
      private Property<string> versionProperty;

      public WBNorm()
      {
         // The parameterless form passes a null source to the chooser, so each property starts
         // from whatever default the chooser yields for a missing source.
         CtorHelper(new DelegateValueChooser<WBNorm>(null));
      }

      public WBNorm(WBNorm other)
      {
         // Copy constructor: every property value is taken from the other norm through the same
         // chooser path, so adding a property to CtorHelper also makes it copied.
         CtorHelper(new DelegateValueChooser<WBNorm>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
      }

      /// <param name="objectSource">Source of object properties</param>
      public WBNorm(IObjectSource objectSource)
      {
         // Unlike WBCustomFreqAvg, this path reads no stored version before building the chooser,
         // so any serialized version is accepted.
         CtorHelper(new DeserializerValueChooser<WBNorm>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
      }

      /// <summary>
      /// Shared constructor code.
      /// </summary>
      protected void CtorHelper(IValueChooser<WBNorm> initialValueChooser)
      {
         // The factory is created first because every CreateProperty call below registers its
         // property with it; Equals, GetHashCode, Serialize and Dispose all work through this one
         // factory.
         this.propertyFactory = new PropertyFactory<WBNorm>();
         propertyFactory.CreateProperty(TitlePropertyName, out this.titleProperty, initialValueChooser.Choose(x => x.Title));
         propertyFactory.CreateProperty(DescriptionPropertyName, out this.descriptionProperty, initialValueChooser.Choose(x => x.Description));
         // ClientAge and PointList go through ChooseSerializable while the others use Choose; keep
         // that split when adding or moving properties.
         propertyFactory.CreateProperty(ClientAgePropertyName, out this.clientAgeProperty, initialValueChooser.ChooseSerializable(x => x.ClientAge));
         propertyFactory.CreateProperty(PointListPropertyName, out this.pointListProperty, initialValueChooser.ChooseSerializable(x => x.PointList));
         propertyFactory.CreateProperty(IdPropertyName, out this.idProperty, initialValueChooser.Choose(x => x.Id));
         propertyFactory.CreateProperty(VersionPropertyName, out this.versionProperty, initialValueChooser.Choose(x => x.Version));
      }

      public string Title
      {
         get { return titleProperty.Value; }
         set { titleProperty.Value = value; }
      }

      public string Description
      {
         get { return descriptionProperty.Value; }
         set { descriptionProperty.Value = value; }
      }

      public string ClientAge
      {
         get { return clientAgeProperty.Value; }
         set { clientAgeProperty.Value = value; }
      }

      public IEnumerable<WideBandNormDataPoint> PointList
      {
         get { return pointListProperty.Value; }
         set { pointListProperty.Value = value; }
      }

      public Guid Id
      {
         get { return idProperty.Value; }
         set { idProperty.Value = value; }
      }

      public string Version
      {
         get { return versionProperty.Value; }
         set { versionProperty.Value = value; }
      }

      /// <summary>
      /// Routes to the generic GetPropertyName equivalent.
      /// </summary>
      /// <returns>The property's name</returns>
      private static string GetPropertyName(System.Linq.Expressions.Expression<Func<WBNorm, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <returns>True if objects are equal</returns>
      public override bool Equals(object obj)
      {
         if (ReferenceEquals(this, obj))
         {
            return true;
         }

         var other = obj as WBNorm;
         // Equality needs the same runtime type and equal property values held by
         // both factories.
         return other != null && propertyFactory.Equals(other.propertyFactory);
      }

      /// <returns>Computed hash code</returns>
      public override int GetHashCode()
      {
         // The hash is the factory hash, matching the part that
         // Equals compares.
         return propertyFactory.GetHashCode();
      }

      public void Serialize(ISerializer serializer)
      {
         // A null serializer makes this a silent no-op rather than an error.
         if (serializer == null)
         {
            return;
         }

         propertyFactory.Serialize(serializer);
         // Name and version are written after the properties; the version written here is the
         // class constant, not the Version property.
         serializer.Name = Moniker;
         serializer.WriteVersion(VersionValue);
      }

      /// <summary>
      /// Called when done with using this object.
      /// </summary>
      public void Dispose()
      {
         // Disposing the factory releases all properties at once, since they were all created
         // through it.
         this.propertyFactory.Dispose();
      }
   }
}
