/*
 * A chart position given as X and Y doubles, with a text that can be changed.
 */
namespace ValbeLia.IxtadorSuiteCore.Source.ValbeLia.IxtadorSuiteCore.Views
{
   public class TextPoint
   {
      public double Xposition { get; set; }
      public double Yposition { get; set; }
      public string Text { get; set; }

      /// <summary>
      /// Chains to the three-argument constructor, so the text is empty rather than null.
      /// </summary>
      public TextPoint(double xPosition, double yPosition) : this(xPosition, yPosition, string.Empty)
      {
      }

      public TextPoint(double xPosition, double yPosition, string text)
      {
         Xposition = xPosition;
         Yposition = yPosition;
         Text = text;
      }
   }
}
