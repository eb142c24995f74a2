using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using IxtadorOtoscopyModel = ValbeLia.IxtadorOtoscopy.Domain.Model;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy
{
    /// <summary>
    /// OtoscopyTestEarViewModel Class definition
    /// </summary>
    public class OtoscopyTestEarViewModel : ViewModel
    {
        private readonly PropertyFactory<OtoscopyTestEarViewModel> propertyFactory;
        private static readonly string EarPropertyName = "Ear";
        private Property<Ear> earProperty;

        private static readonly string ImageTypeDetail1PropertyName = "ImageTypeDetail1";
        private Property<ImageTypeDetail> imageTypeDetail1Property;

        private static readonly string ImageTypeDetail2PropertyName = "ImageTypeDetail2";
        private Property<ImageTypeDetail> imageTypeDetail2Property;

        /// <summary>
        /// Initializes a new instance of the <see cref="OtoscopyTestEarViewModel"/> class.
        /// </summary>
        /// <param name="ear">The ear.</param>
        /// <param name="imageType1">The image type1.</param>
        /// <param name="imageType2">The image type2.</param>
        /// <param name="dataProvider">The data provider.</param>
        public OtoscopyTestEarViewModel(Ear ear, IxtadorOtoscopyModel.ImageType imageType1, IxtadorOtoscopyModel.ImageType imageType2, IDataProvider dataProvider)
        {
            this.propertyFactory = new PropertyFactory<OtoscopyTestEarViewModel>(this.OnPropertyChangedEvent);

            // The ear property is created before the details, and both details start on the same
            // ear as this view model.
            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, ear);
            this.propertyFactory.CreateProperty(ImageTypeDetail1PropertyName, out this.imageTypeDetail1Property, new ImageTypeDetail(ear, imageType1, dataProvider));
            this.propertyFactory.CreateProperty(ImageTypeDetail2PropertyName, out this.imageTypeDetail2Property, new ImageTypeDetail(ear, imageType2, dataProvider));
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

                // The setter can run before the details are created, so these null checks guard
                // against that.
                if (ImageTypeDetail1 != null)
                {
                    // Setting the ear on a detail makes it reload its image, label, time stamp and
                    // comments for the new ear.
                    ImageTypeDetail1.Ear = value;
                }

                if (ImageTypeDetail2 != null)
                {
                    ImageTypeDetail2.Ear = value;
                }
            }
        }

        /// <summary>
        /// Gets the image type detail1.
        /// </summary>
        /// <value>
        /// The image type detail1.
        /// </value>
        public ImageTypeDetail ImageTypeDetail1
        {
            get { return this.imageTypeDetail1Property.Value; }
            set { this.imageTypeDetail1Property.Value = value; }
        }

        /// <summary>
        /// Gets the image type detail2.
        /// </summary>
        /// <value>
        /// The image type detail2.
        /// </value>
        public ImageTypeDetail ImageTypeDetail2
        {
            get { return this.imageTypeDetail2Property.Value; }
            set { this.imageTypeDetail2Property.Value = value; }
        }
		
        /// <summary>
        /// Releases the resources used by this view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The two image details are disposed here, so their session handlers are
            // unsubscribed.
            this.ImageTypeDetail1?.Dispose();
            this.ImageTypeDetail2?.Dispose();
            this.propertyFactory.Dispose();
        }
    }
}
