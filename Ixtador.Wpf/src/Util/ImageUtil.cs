/*
 * Loads a bitmap from a path or URI, logging failures instead of throwing.
 */
using System;
using System.Windows.Media.Imaging;
using NLog;
using NResources = Ixtador.Wpf.Properties.Resources;

namespace Ixtador.Wpf.Util {

	public class ImageUtil {

		private const string useDefaultMsg = "Unable to load image file {0}";
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static BitmapImage CreateBitmapImage(string imageFilePath) {

			BitmapImage bmpImage = null;
			try {
				bmpImage = new BitmapImage();
				bmpImage.BeginInit();
				// OnLoad reads the whole image during EndInit, so the file isn't held open
				// afterwards.
				bmpImage.CacheOption = BitmapCacheOption.OnLoad;
				bmpImage.UriSource = new Uri(imageFilePath, UriKind.RelativeOrAbsolute);
				bmpImage.EndInit();
			}
			catch (Exception e) {
				Logger.Info(string.Format(useDefaultMsg, imageFilePath));
				Logger.Error(e);
			}
			return bmpImage;
		}
	}
}
