/*
 * Holds one otoscopy image and its data as six properties made by a PropertyFactory. That factory
 * also gives equality, hashing, the text form, serialization and disposal, so a detail is
 * compared, shown and written by its property values. Both constructors end in CtorHelper and
 * differ only in the value source: no source, or a deserializer over an object source. There is no
 * base class, the factory gets no change handler and there is no change tracking. After the
 * properties are made, null image and comment text become empty strings.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOtoscopy.Domain.Model;

namespace ValbeLia.IxtadorOtoscopy.Domain.ModelEntities
{
    /// <summary>
    /// One image of an otoscopy test: the ear and image type it was taken for, the picture as
    /// Base64 text (empty when nothing was captured), when it was taken, its label and comments.
    /// </summary>
    public class OtoscopyDetail : ISerializable, IDisposable
    {
        public const string Moniker = "OtoscopyDetail";
        private const string VersionValue = "1.0";

        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.Ear);
        public static readonly string ImageTypePropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.ImageType);
        public static readonly string LabelPropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.Label);
        public static readonly string ImagePropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.Image);
        public static readonly string TimeStampPropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.TimeStamp);
        public static readonly string CommentsPropertyName = TypeUtil.GetPropertyName<OtoscopyDetail>(x => x.Comments);

        private PropertyFactory<OtoscopyDetail> propertyFactory;
        private Property<Ear> earProperty;
        private Property<ImageType> imageTypeProperty;
        private Property<string> labelProperty;
        private Property<string> imageProperty;
        private Property<DateTime> timeStampProperty;
        private Property<string> commentsProperty;

        public OtoscopyDetail()
        {
            CtorHelper(new DelegateValueChooser<OtoscopyDetail>(null));
        }

        public OtoscopyDetail(IObjectSource objectSource)
        {
            // Every property is read from the object source through a deserializing chooser.
            CtorHelper(new DeserializerValueChooser<OtoscopyDetail>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<OtoscopyDetail> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<OtoscopyDetail>();
            // The six properties are created here; each one takes its starting value from the
            // chooser.
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(ImageTypePropertyName, out imageTypeProperty, initialValueChooser.Choose(x => x.ImageType));
            propertyFactory.CreateProperty(LabelPropertyName, out labelProperty, initialValueChooser.Choose(x => x.Label));
            propertyFactory.CreateProperty(ImagePropertyName, out imageProperty, initialValueChooser.Choose(x => x.Image));
            propertyFactory.CreateProperty(TimeStampPropertyName, out timeStampProperty, initialValueChooser.Choose(x => x.TimeStamp));
            propertyFactory.CreateProperty(CommentsPropertyName, out commentsProperty, initialValueChooser.Choose(x => x.Comments));

            // The views compare and decode these without a null check.
            Image = Image ?? string.Empty;
            Comments = Comments ?? string.Empty;
        }

        public Ear Ear
        {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        public ImageType ImageType
        {
            get { return imageTypeProperty.Value; }
            set { imageTypeProperty.Value = value; }
        }

        public string Label
        {
            get { return labelProperty.Value; }
            set { labelProperty.Value = value; }
        }

        /// <summary>
        /// The picture as Base64 text.
        /// </summary>
        public string Image
        {
            get { return imageProperty.Value; }
            set { imageProperty.Value = value; }
        }

        public DateTime TimeStamp
        {
            get { return timeStampProperty.Value; }
            set { timeStampProperty.Value = value; }
        }

        public string Comments
        {
            get { return commentsProperty.Value; }
            set { commentsProperty.Value = value; }
        }

        /// <summary>
        /// Only the properties, the moniker and the version are written; with no base class there
        /// is no base data to write first.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                // A null serializer writes nothing.
                return;
            }
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as OtoscopyDetail;
            // Details are compared through their property factories only; the reference check
            // settles the case of the same object first.
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override int GetHashCode()
        {
            // The hash comes from the same factory as Equals, so two details that are equal get
            // the same hash.
            return propertyFactory.GetHashCode();
        }

        public override string ToString()
        {
            // The text form is the factory's own text form of the property values.
            return propertyFactory.ToString();
        }

        public void Dispose()
        {
            // Only the factory holds anything to dispose.
            propertyFactory.Dispose();
        }
    }
}
