/*
 * Keeps a user-chosen picture as raw file bytes, which are the only state saved and
 * change-tracked, and builds a frozen WPF bitmap from them on the first read of Image. Setting new
 * bytes drops the cached bitmap and signals a change of Image so bound views refresh. View models
 * it creates are tracked and disposed with it.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Properties;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// A picture the user selects for the report. The template keeps the picture's file bytes;
    /// the image shown is made from them when first asked for.
    /// </summary>
    public class GraphicComponent : Component, IGraphicComponent
    {
        public const string Moniker = "GraphicComponent";
        public const string VersionValue = "1.0";

        public static readonly string GraphicRawImagePropertyName = TypeUtil.GetPropertyName<GraphicComponent>(x => x.GraphicRawImage);
        public static readonly string ImagePropertyName = TypeUtil.GetPropertyName<GraphicComponent>(x => x.Image);

        private readonly List<GraphicViewModel> componentViewModelList = new List<GraphicViewModel>();
        private byte[] graphicRawImage;
        private ImageSource image;
        /// <summary>
        /// Set only by the GraphicRawImage setter and cleared by ResetIsChanged. No constructor
        /// sets it, so a copied or loaded component starts unchanged.
        /// </summary>
        private bool isChanged;

        public GraphicComponent()
            : base(ComponentType<GraphicComponentType>.Instance)
        {
        }

        /// <summary>
        /// other must implement IGraphicComponent, because the as-cast gives null otherwise and the
        /// next constructor reads other.GraphicRawImage.
        /// </summary>
        public GraphicComponent(IReportComponent other)
            : this(other as IGraphicComponent)
        {
        }

        public GraphicComponent(IGraphicComponent other)
            : this()
        {
            // Cloning gives this component its own byte array, and a null source picture stays
            // null.
            graphicRawImage = (byte[])other.GraphicRawImage?.Clone();
        }

        public GraphicComponent(IObjectSource objectSource)
            : this()
        {
            graphicRawImage = objectSource.ToValueChooser<IGraphicComponent>().Choose(x => x.GraphicRawImage)(GraphicRawImagePropertyName);
        }

        public byte[] GraphicRawImage
        {
            get => graphicRawImage;
            set
            {
                graphicRawImage = value;
                // Dropping the cached image makes the next Image read rebuild it from the new
                // bytes.
                image = null;
                isChanged = true;
                RaisePropertyChangedEvent(ImagePropertyName);
            }
        }

        public ImageSource Image
        {
            get => image ?? (image = CreateImage(graphicRawImage));
            set
            {
                // A picture set here changes neither the bytes nor isChanged, so Serialize does
                // not save it. Assigning null makes the next read rebuild the picture from the
                // bytes.
                image = value;
                RaisePropertyChangedEvent(ImagePropertyName);
            }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new GraphicViewModel(componentConfiguration, this, dataProvider);
            // Each view model is kept until Dispose, which disposes and forgets all of them.
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new NullReportComponentConfigurationViewModel(Resources.GraphicPropertiesPhrase);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(GraphicRawImagePropertyName, graphicRawImage);
        }

        public override bool IsChanged()
        {
            return isChanged;
        }

        public override void ResetIsChanged()
        {
            isChanged = false;
        }

        public override void Dispose()
        {
            componentViewModelList.ForEach(vm => vm?.Dispose());
            componentViewModelList.Clear();
        }

        /// <summary>
        /// The whole picture is read at once, so nothing keeps the bytes' stream open.
        /// </summary>
        private static ImageSource CreateImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(data);
            bitmap.EndInit();
            // Freezing makes the bitmap read-only and usable from threads other than the one that
            // built it. Bytes that are not a decodable picture make EndInit throw, and the
            // exception reaches whoever read Image.
            bitmap.Freeze();
            return bitmap;
        }
    }
}
