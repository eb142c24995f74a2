/*
 * Carries the bitmap of a newly captured frame to a capture event's subscribers.
 */
using System;
using System.Windows.Media.Imaging;

namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
	public class ImageCapturedEventArgs : EventArgs
	{
		public BitmapSource BitmapSource { get; set; }

		public ImageCapturedEventArgs(BitmapSource bitmapSource)
		{
			BitmapSource = bitmapSource;
		}
	}
}
