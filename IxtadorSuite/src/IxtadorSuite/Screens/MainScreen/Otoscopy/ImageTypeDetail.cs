using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Util;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using IxtadorOtoscopyModel = ValbeLia.IxtadorOtoscopy.Domain.Model;
using OtoscopyTest = ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy
{
    /// <summary>
    /// ImageTypeDetail Class definition
    /// </summary>
    public class ImageTypeDetail : ViewModel
    {
        private readonly PropertyFactory<ImageTypeDetail> propertyFactory;
        private readonly IxtadorOtoscopyModel.ImageType imageType;
        private readonly IDataProvider dataProvider;

        private static readonly string EarPropertyName = "Ear";
        private Property<Ear> earProperty;

        private static readonly string ImagePropertyName = "Image";
        private Property<BitmapSource> imageProperty;
        
        private static readonly string ImageTypeLabelPropertyName = "ImageTypeLabel";
        private Property<string> imageTypeLabelProperty;

        private static readonly string TimeStampPropertyName = "TimeStamp";
        private Property<string> timeStampProperty;
        
        private static readonly string CommentsPropertyName = "Comments";
        private Property<string> commentsProperty;

        private const int ImageWidth = 640;
        private const int ImageHeight = 480;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageTypeDetail"/> class.
        /// </summary>
        /// <param name="ear">The ear.</param>
        /// <param name="imageType">Type of the image.</param>
        /// <param name="dataProvider">The data provider.</param>
        public ImageTypeDetail(Ear ear, IxtadorOtoscopyModel.ImageType imageType, IDataProvider dataProvider)
        {
            // The view model subscribes to the session holder here, so every instance must be
            // disposed to drop that handler, or the holder keeps it alive and updating.
            this.imageType = imageType;
            this.dataProvider = dataProvider;
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnSessionTestsChangedEvent;

            this.propertyFactory = new PropertyFactory<ImageTypeDetail>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, ear);
            this.propertyFactory.CreateProperty(ImageTypeLabelPropertyName, out this.imageTypeLabelProperty, this.GetImageTypeLabel(imageType));
            this.propertyFactory.CreateProperty(ImagePropertyName, out this.imageProperty);
            this.propertyFactory.CreateProperty(TimeStampPropertyName, out this.timeStampProperty);
            this.propertyFactory.CreateProperty(CommentsPropertyName, out this.commentsProperty);

            // This runs after all properties exist, because it writes to the image, label, time
            // stamp and comments properties and reads Ear.
            UpdateProperties();
        }

        /// <summary>
        /// Gets or sets the ear.
        /// </summary>
        /// <value>
        /// The ear.
        /// </value>
        public Ear Ear
        {
            get { return this.earProperty.Value; }
            set
            {
                this.earProperty.Value = value;
                UpdateProperties();
            }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>
        /// The image associated with this view.
        /// </value>
        public BitmapSource Image
        {
            get { return this.imageProperty.Value; }
            private set { this.imageProperty.Value = value; }
        }

        /// <summary>
        /// Gets the image type label.
        /// </summary>
        /// <value>
        /// The image type label.
        /// </value>
        public string ImageTypeLabel
        {
            get { return this.imageTypeLabelProperty.Value; }
            private set { this.imageTypeLabelProperty.Value = value; }
        }

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public string TimeStamp
        {
            get { return this.timeStampProperty.Value; }
            private set { this.timeStampProperty.Value = value; }
        }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public string Comments
        {
            get { return this.commentsProperty.Value; }
            private set { this.commentsProperty.Value = value; }
        }

        /// <summary>
        /// Called when [session tests changed event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnSessionTestsChangedEvent(object sender, EventArgs e)
        {
            var forSession = MainOffice.Instance.Session;
            var tests = forSession?.Tests.ToList();
            var otoscopyTests = forSession?.FindTests<OtoscopyTest>(null).ToList();

            // When the session is null, "tests" and "otoscopyTests" are null too, but the null
            // check on the session comes first and short-circuits before Any is called on them.
            if (forSession == null || !tests.Any() || !otoscopyTests.Any())
            {
                // The label is reset to the default for this image type, because an earlier stored
                // test may have set a custom label.
                ImageTypeLabel = this.GetImageTypeLabel(this.imageType);
                // A blank 640 by 480 bitmap is used instead of null, so the view keeps the same
                // size when the session has no tests or no otoscopy test.
                Image = TransparentImageUtil.CreateTransparentImage(ImageWidth, ImageHeight);
                TimeStamp = string.Empty;
                Comments = string.Empty;
            }
            else
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Gets the type of the image.
        /// </summary>
        /// <param name="forImageType">Type of the for image.</param>
        /// <returns></returns>
        private string GetImageTypeLabel(IxtadorOtoscopyModel.ImageType forImageType)
        {
            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.Canal1))
            {
                return Resources.Canal1Phrase;
            }

            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.Canal2))
            {
                return Resources.Canal2Phrase;
            }

            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.OuterEar1))
            {
                return Resources.OuterEar1Phrase;
            }

            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.OuterEar2))
            {
                return Resources.OuterEar2Phrase;
            }

            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.Other1))
            {
                return Configuration.Instance.VideoOtoscopeConfiguration.Other1;
            }

            if (forImageType.Equals(IxtadorOtoscopyModel.ImageType.Other2))
            {
                return Configuration.Instance.VideoOtoscopeConfiguration.Other2;
            }

             return string.Empty;
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        public void UpdateProperties()
        {
            // With no session, every displayed value is left as it was, not cleared.
            if (this.dataProvider.Session == null)
            {
                return;
            }

            // Only the first otoscopy test for the current ear is used; if there are more, the
            // rest are ignored.
            var otoscopy = dataProvider.Session.FindTests<OtoscopyTest>(t => t.Ear.Equals(Ear)).FirstOrDefault();
            // At most one detail of this image type is used. The ordering is by the same key the
            // filter fixes, so it does not change which detail comes first.
            var tuple = otoscopy?.OtoscopyDetails
                .Where(td => td.ImageType.Equals(this.imageType))
                .OrderBy(t => t.ImageType)
                .FirstOrDefault();

            // A missing test or a missing detail resets the displayed values to the defaults for
            // this image type.
            if (tuple == null)
            {
                ImageTypeLabel = this.GetImageTypeLabel(this.imageType);
                Image = TransparentImageUtil.CreateTransparentImage(ImageWidth, ImageHeight);
                TimeStamp = string.Empty;
                Comments = string.Empty;
                return;
            }

            ImageTypeLabel = tuple.Label;
            // An empty image string means nothing was captured, so a blank bitmap is shown and, on
            // the next line, the time stamp is blanked as well.
            Image = (tuple.Image.Equals(string.Empty)) ? TransparentImageUtil.CreateTransparentImage(ImageWidth, ImageHeight) : ConvertStringToBitmapSource(tuple.Image);
            // This uses the short date and short time patterns of the current culture, joined by a
            // single space.
            TimeStamp = tuple.Image.Equals(string.Empty) ? string.Empty : tuple.TimeStamp.ToShortDateString() + " " + tuple.TimeStamp.ToShortTimeString();
            Comments = tuple.Comments;
        }

        /// <summary>
        /// Converts the string to bitmap source.
        /// </summary>
        /// <param name="imageString">The image string.</param>
        /// <returns></returns>
        private BitmapSource ConvertStringToBitmapSource(string imageString)
        {
            // The stored image is Base64 text. A malformed string makes FromBase64String throw a
            // FormatException, which is not caught here.
            using (var stream = new MemoryStream(Convert.FromBase64String(imageString)))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = stream;
                // OnLoad reads the whole stream during EndInit, so the bitmap still works after
                // the using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the bitmap read-only, so it can be used on threads other than the
                // one that created it.
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Releases the resources used by this view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();

            // Removing this handler undoes the subscription made in the constructor.
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnSessionTestsChangedEvent;
        }
    }
}
