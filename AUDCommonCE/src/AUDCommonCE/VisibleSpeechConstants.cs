/*
 * Turns an HL point into an SPL point by adding a per-frequency correction to its level. X holds
 * the frequency and Y the level, and the table holds 23 corrections from 125 to 8000.
 */
using Ixtador.Spirit.DataStructures;

namespace AUDCommonCE
{
    public static class VisibleSpeechConstants
    {
        /// <summary>
        /// Each X appears only once, so a conversion adds at most one correction.
        /// </summary>
        private static readonly XYPoint[] HLtoSPLCorrectionValues =
        {
            new XYPoint(125, 22.4),
            new XYPoint(160, 19.4),
            new XYPoint(200, 16.6),
            new XYPoint(250, 19.0),
            new XYPoint(315, 12.4),
            new XYPoint(400, 10.9),
            new XYPoint(500, 15.0),
            new XYPoint(630, 9.3),
            new XYPoint(750, 9.2),
            new XYPoint(800, 9.0),
            new XYPoint(1000, 10.0),
            new XYPoint(1250, 9.5),
            new XYPoint(1500, 10.4),
            new XYPoint(1600, 11.4),
            new XYPoint(2000, 14.7),
            new XYPoint(2500, 13.8),
            new XYPoint(3000, 13.1),
            new XYPoint(3150, 12.6),
            new XYPoint(4000, 17.0),
            new XYPoint(5000, 13.5),
            new XYPoint(6000, 14.7),
            new XYPoint(6300, 15.4),
            new XYPoint(8000, 18.8)
        };

        /// <summary>
        /// Builds a new point and adds the correction whose X equals the input X exactly: (1000,
        /// 20) becomes (1000, 30). A frequency not in the table, such as 900, keeps its Y
        /// unchanged.
        /// </summary>
        public static XYPoint ConvertHL2SPL(XYPoint hlPoint)
        {
            var retVal = new XYPoint(hlPoint.X, hlPoint.Y);
            foreach (XYPoint xyPoint in HLtoSPLCorrectionValues)
            {
                if (xyPoint.X == retVal.X)
                {
                    retVal.Y += xyPoint.Y;
                }
            }
            return retVal;
        }
    }
}
