/*
 * Contract for a wideband graph line: its XY points, its line type and the WPF style, stroke,
 * thickness and dash pattern used to draw it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public interface IWideBandGraphLine
    {
        /// <summary>
        /// XyPairs has no setter, so points are added singly or in bulk and removed singly through
        /// the methods below.
        /// </summary>
        IEnumerable<XyPair> XyPairs { get;}
        WbAbsGraphLineType WbAbsGraphLineType { get; set; }

        bool Add(XyPair xyPair);
        void Add(IEnumerable<XyPair> xyPairsToAdd);
        bool Remove(XyPair xyPair);
        Style LineStyle { get; set; }
        Brush LineStroke { get; set; }
        double LineStrokeThickness { get; set; }
        DoubleCollection LineDashArray { get; set; }

    }
}
