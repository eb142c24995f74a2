/*
 * Holds an x and y position and an image Uri, all set by the constructor and changeable
 * afterwards.
 */
namespace ValbeLia.IxtadorSuiteCore.Graphing
{
	public class ImagePoint
	{
		public double Xposition { get; set; }
		public double Yposition { get; set; }
		public ImagePoint(double xPosition, double yPosition, System.Uri imageUri)
		{
			this.Xposition = xPosition;
			this.Yposition = yPosition;
			this.ImageUri = imageUri;
		}
		public System.Uri ImageUri { get; set; }
	}
}
