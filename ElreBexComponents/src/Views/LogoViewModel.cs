/*
 * Supplies a report component with a logo image taken from the report configuration's logo path,
 * and falls back to a shared default image when needed. The constructor loads the image and wraps
 * it in a view-model property. A subscription to the report data provider reloads the image
 * whenever the whole configuration is replaced. Every image is created through one static helper,
 * which substitutes the default for empty, missing, default or unloadable paths. Dispose detaches
 * the subscription and releases the property and its factory.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Ixtador.Wpf.Util;
using NLog;

namespace ValbeLia.ElreBex.Views
{
    public class LogoViewModel : ReportComponentViewModel
    {
        private static readonly System.Type ClassType = typeof(LogoViewModel);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static readonly string ImagePropertyName = ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName<LogoViewModel>(x => x.Image);

        private string logoPath;
        private ViewModelProperty<ImageSource> imageProperty;
        private ViewModelPropertyFactory<LogoViewModel> propertyFactory;
        private IDataProvider dataProvider;
        /// <summary>
        /// Static, so it is shared by all instances: each constructor call and each configuration
        /// reload overwrites it with the most recently loaded image.
        /// </summary>
        private static BitmapImage logoImage;
        /// <summary>
        /// Created once by the static constructor and returned whenever a path is empty, missing,
        /// equal to the default path or yields no image.
        /// </summary>
        private static BitmapImage defaultLogo;

        private const string DefaultLogoPath =
            "pack://application:,,,/RalvoVex;component/Resources/EmptyLogo.png";

        private const string UseDefaultMsg = "Unable to load Logo file; reverting to default";

        static LogoViewModel()
        {
            // While this runs defaultLogo is still null, so CreateLogoImage skips its fallback
            // check and loads the pack resource through ImageUtil; if that yields null,
            // defaultLogo stays null.
            defaultLogo = CreateLogoImage(DefaultLogoPath);
        }

        public LogoViewModel(IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            if (dataProvider?.ReportDataProvider != null)
            {
                dataProvider.ReportDataProvider.PropertyChanged += Config_PropertyChanged;
            }
            // The null-conditional chain leaves logoPath null when the provider or its report data
            // provider is missing, and CreateLogoImage maps a null path to the default logo.
            logoPath = dataProvider?.ReportDataProvider?.ReportConfiguration.LogoPath;
            logoImage = CreateLogoImage(logoPath);
            propertyFactory = new ViewModelPropertyFactory<LogoViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ImagePropertyName, string.Empty,
                string.Empty, out imageProperty, logoImage);
        }

        public string Header => "";

        /// <summary>
        /// Gets the logo's image.
        /// </summary>
        public ImageSource Image
        {
            get => imageProperty.Value;
            set
            {
                // A reference equal to the current image is ignored, so the property holder is not
                // written for an unchanged image.
                if (imageProperty.Value == value)
                {
                    return;
                }

                imageProperty.Value = value;
            }
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = sender as IConfiguration;
            // Only replacement of the whole report configuration triggers a reload, and only when
            // the sender exposes it as IConfiguration.
            if (e.PropertyName != "ReportConfiguration" || config == null)
            {
                return;
            }

            //In the event the use clicks OK without updating the path, no need to update
            var tmpPath = config.ReportConfiguration.LogoPath;
            // A null Image still forces a reload even when the path is unchanged.
            if (logoPath == tmpPath && Image != null)
            {
                return;
            }

            logoPath = tmpPath;

            // Updates both the shared static image and the bound property in one step.
            Image = logoImage = CreateLogoImage(logoPath);
        }

        /// <summary>
        /// Stream the image from disk to cache the content in order to release the lock on the file.
        /// Otherwise, out the box functionality of the BitmapImage will lock the file on disk.
        /// </summary>
        private static BitmapImage CreateLogoImage(string imageFilePath)
        {
            // The defaultLogo null check lets the static constructor load the default path itself
            // instead of returning a default that does not exist yet.
            if (defaultLogo != null
                && (imageFilePath == DefaultLogoPath
                    || string.IsNullOrEmpty(imageFilePath)
                    || !File.Exists(imageFilePath)))
            {
                // Default logo, no need to deal with exceptions.
                return defaultLogo;
            }

            var image = ImageUtil.CreateBitmapImage(imageFilePath);
            if (image != null)
            {
                return image;
            }

            // A null result from ImageUtil is logged as a warning and replaced by the default
            // logo.
            Logger.Warn(UseDefaultMsg);
            return defaultLogo;
        }

        public override void Dispose()
        {
            if (dataProvider?.ReportDataProvider != null)
            {
                dataProvider.ReportDataProvider.PropertyChanged -= Config_PropertyChanged;
            }

            imageProperty.Dispose();
            imageProperty.Value = null;
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
