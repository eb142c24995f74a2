namespace EvnoVik.Queries
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public static partial class QueryComponent
    {
        #region Charting lines

        private static readonly Color RightEarLineColor = Color.FromArgb(0xEE, 0x42, 0x3E);
        private static readonly Color LeftEarLineColor = Color.FromArgb(0x06, 0x9A, 0xCD);
        private static readonly Color BothEarsLineColor = Color.FromArgb(0x66, 0x66, 0x66);

        /// <summary>
        /// The line positions of one ear's curves. Lines drawn twice at the same place are taken
        /// out and handed back as duplicatedLines; with no test both are null.
        /// </summary>
        public static IEnumerable<LinePosition> GetLinePositionsForCharting2(PureToneDataPureToneTest test, EarSide earSide,
                                                                             int startFreq, int endFreq, bool maskUnmaskCohabit,
                                                                             out IEnumerable<LinePosition> duplicatedLines)
        {
            if (test == null)
            {
                duplicatedLines = null;
                return null;
            }

            IEnumerable<LinePosition> lines = GetCurveLinePositionsDictionaryForCharting(test, earSide, startFreq, endFreq, maskUnmaskCohabit, false).SelectMany(i => i.Value);
            duplicatedLines = RemoveDupliatedLines(ref lines);
            return lines;
        }

        /// <summary>
        /// The lines of both ears' curves on one chart, keyed "Ear_CurveName".
        /// </summary>
        public static Dictionary<string, List<LinePosition>> GetCurveLinePositionsDictionaryForOverlaidCharting(PureToneDataPureToneTest test,
                                                                                                               int startFreq, int endFreq, bool maskUnmaskCohabit)
        {
            var curves = GetCurveLinePositionsDictionaryForCharting(test, EarSide.Right, startFreq, endFreq, maskUnmaskCohabit, true);
            foreach (var curve in GetCurveLinePositionsDictionaryForCharting(test, EarSide.Left, startFreq, endFreq, maskUnmaskCohabit, true))
            {
                curves[curve.Key] = curve.Value;
            }

            return curves;
        }

        /// <summary>
        /// One entry per named curve of the ear (standard Hz points, see GetStdHzNameCurveDictionaryForTest).
        /// Neighbouring points are joined as MarkLineIndexInPointsForACurve marks them: a line runs
        /// from a point whose high index equals the low index of the next point.
        /// </summary>
        private static Dictionary<string, List<LinePosition>> GetCurveLinePositionsDictionaryForCharting(PureToneDataPureToneTest test, EarSide earSide,
                                                                                                        int startFreq, int endFreq, bool maskUnmaskCohabit, bool overlaidGraph)
        {
            var curves = new Dictionary<string, List<LinePosition>>();
            foreach (var curve in GetStdHzNameCurveDictionaryForTest(test, earSide, startFreq, endFreq, maskUnmaskCohabit))
            {
                var points = curve.Value.Where(p => p != null).OrderBy(p => p.StimulusFrequency).ToList();
                MarkLineIndexInPointsForACurve(points, test.IsLineFullyConnected);

                var lines = new List<LinePosition>();
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var thisPoint = points[i];
                    var nextPoint = points[i + 1];
                    if (thisPoint.Wrapper.LineIndexH == -1 || thisPoint.Wrapper.LineIndexH != nextPoint.Wrapper.LineIndexL)
                        continue;

                    var curveType = thisPoint.ConductionType.IsACConduction() ? "AC" : thisPoint.ConductionType.ToString();
                    var black = thisPoint.IsBlackLine;
                    lines.Add(new LinePosition(earSide,
                                               GetDataPositionsFromAPoint(thisPoint, overlaidGraph),
                                               GetDataPositionsFromAPoint(nextPoint, overlaidGraph),
                                               curveType, black, GetLineColor(earSide, black), thisPoint.IsDashedLine));
                }

                if (lines.Any())
                {
                    curves[earSide + "_" + curve.Key] = lines;
                }
            }

            return curves;
        }

        /// <summary>
        /// Keeps the first line at each place and moves every later one at the same place into the
        /// returned list.
        /// </summary>
        private static IEnumerable<LinePosition> RemoveDupliatedLines(ref IEnumerable<LinePosition> lines)
        {
            var kept = new List<LinePosition>();
            var duplicated = new List<LinePosition>();
            foreach (var line in lines)
            {
                if (kept.Any(k => k.IsSamePosition(line)))
                    duplicated.Add(line);
                else
                    kept.Add(line);
            }

            lines = kept;
            return duplicated;
        }

        /// <summary>
        /// Red for the right ear, blue for the left, and grey for both ears; black curves
        /// (bilateral sound field) are black.
        /// </summary>
        public static Color GetLineColor(EarSide earSide, bool black)
        {
            if (black)
                return Color.Black;

            switch (earSide)
            {
                case EarSide.Right:
                    return RightEarLineColor;
                case EarSide.Left:
                    return LeftEarLineColor;
                default:
                    return BothEarsLineColor;
            }
        }

        #endregion
    }
}
