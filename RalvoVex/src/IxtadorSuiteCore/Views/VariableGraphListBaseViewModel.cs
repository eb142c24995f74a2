using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    /// <summary>
    /// Lays graphs out in RowCount rows of at most four columns. SizedItems holds the graphs
    /// currently shown, and ViewModels holds every graph.
    /// </summary>
    public abstract class VariableGraphListBaseViewModel<T> : ViewModel where T : VariableGraphViewModel
    {
        public abstract ObservableCollection<T> SizedItems { get; protected set; }
        public abstract List<T> ViewModels { get; protected set; }

        private double viewWidth;
        public double ViewWidth
        {
            get { return viewWidth; }
            set
            {
                if (viewWidth == value) return;
                viewWidth = value;
                RaisePropertyChangedEvent("ViewWidth");
            }
        }

        private double viewHeight;
        public double ViewHeight
        {
            get { return viewHeight; }
            set
            {
                if (viewHeight == value) return;
                viewHeight = value;
                RaisePropertyChangedEvent("ViewHeight");
            }
        }

        /// <summary>
        /// Pixel change in either view dimension below which a resize is ignored. It defaults to
        /// 10.
        /// </summary>
        protected int Adjustment { get; set; }

        private int rowCount = 1;
        public virtual int RowCount
        {
            get { return rowCount; }
            set
            {
                if (rowCount == value) return;
                // Records the previous row count so ResizeItems treats this as a layout change,
                // then resizes at the current view size.
                LastRowCount = rowCount;
                rowCount = value;
                RaisePropertyChangedEvent("RowCount");
                ResizeItems(ViewWidth, viewHeight, true);
            }
        }

        private int columnCount = 1;
        public virtual int ColumnCount
        {
            get { return columnCount; }
            set
            {
                if (columnCount == value) return;
                columnCount = value;
                RaisePropertyChangedEvent("ColumnCount");
            }
        }
        protected int LastRowCount { get; set; }

        private const int BaseAdjustment = 10;

        private const int BaseInternalPadding = 10;

        private const int BaseHeightWidthRatio = 1;


        protected virtual double GraphHeightWidthRatio { get; set; }

        public bool IsDesignMode { get; protected set; }

        protected int InternalPadding { get; set; }

        protected ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider;

        protected VariableGraphListBaseViewModel(ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider) : base()
        {
            GraphHeightWidthRatio = BaseHeightWidthRatio;
            Adjustment = BaseAdjustment;
            InternalPadding = BaseInternalPadding;
            this.dataProvider = dataProvider;
        }

        protected abstract void InitializeGraphSize(Size size);

        protected abstract void CreateGraphs();

        public void OnResizeEnded(Size newSize)
        {
            ResizeItems(newSize.Width, newSize.Height);
        }

        /// <summary>
        /// Example with ratio 1, a view of 820x410 and two rows: dh 400, tw 800, mxh 200, w 200,
        /// four columns, giving 200x200. This reads the backing fields, so the view size must be
        /// stored first.
        /// </summary>
        protected virtual Size GetGraphSize()
        {
            var dh = viewHeight - InternalPadding;
            var tw = Math.Max(1, viewWidth - InternalPadding * 2);

            var mxh = (dh) / rowCount;
            var w = Math.Min(tw, mxh / GraphHeightWidthRatio);

            // When the view is smaller than the padding, fall back to a fixed small size scaled by
            // the ratio.
            if (w < 0 || mxh < 0)
            {
                mxh = BaseHeightWidthRatio * GraphHeightWidthRatio;
                w = 2 * GraphHeightWidthRatio;
            }

            // Writes the field directly, so no ColumnCount change notification is raised here.
            columnCount = Math.Min(4, (int)Math.Round(tw / w));  // sets column count to the minimum of either the rounded view width - 20 divided by w, or 4
            w = Math.Min(w, tw / columnCount); // w = minimum of either w or ((view width - 20) / number of columns)
            mxh = Math.Min(mxh, w * GraphHeightWidthRatio);

            return new Size(w, mxh);
        }

        /// <summary>
        /// Two rows give 15, four rows give 50, and any other count gives 0.
        /// </summary>
        protected virtual int GetHeaderPadding()
        {
            switch (rowCount)
            {
                case 2:
                    return BaseInternalPadding + 5;
                case 4:
                    return BaseInternalPadding + 40;
                default:
                    return 0;
            }
        }

        protected virtual void ResizeItems(double width, double height, bool forceToResize = false)
        {
            // The differences are truncated to int first, so a 9.9 pixel change counts as 9 and is
            // skipped. The new size is still stored.
            if (!ViewModels.Any() || 
                (!forceToResize && RowCount == LastRowCount && Math.Abs((int)(height - ViewHeight)) < Adjustment && Math.Abs((int)(width - ViewWidth)) < Adjustment))
            {
                ViewHeight = height;
                ViewWidth = width;
                return;
            }

            // Must precede GetGraphSize, which reads these values.
            ViewHeight = height;
            ViewWidth = width;

            var size = GetGraphSize();
            int cellCount;
            T graph;
            if (IsDesignMode)
            {
                cellCount = rowCount * columnCount;
                graph = ViewModels.FirstOrDefault();
                if (graph == null) return;
                graph.GraphHeight = size.Height;
                graph.GraphWidth = size.Width;
                if (cellCount == SizedItems.Count) return;
                if (cellCount > SizedItems.Count)
                    // Add graph to the list of items while the number of graphs is less than the height*width viewing area  (i.e. while we still need to fill in items...)
                    while (cellCount - SizedItems.Count > 0)
                        SizedItems.Add(graph);
                else
                    // Remove items from the list of items while there are more graphs than the height*width viewing area
                    while (SizedItems.Count - cellCount > 0)
                        SizedItems.RemoveAt(cellCount);
                return;
            }

            cellCount = rowCount * columnCount;  // Total number of graphs in the view (Row Amount x Column Amount)
            // Hidden graphs are sized too, so they are ready when more cells open up. Only the
            // first RowCount*ColumnCount graphs are shown.
            for (var i = 0; i < ViewModels.Count; i++)
            {
                graph = ViewModels[i];
                graph.GraphHeight = size.Height;
                graph.GraphWidth = size.Width;
                if (i >= cellCount && SizedItems.Contains(graph))  // If the number of total cells we're going to show is less than the total number of graphs in the list AND the list of graphs to display already contains that particular graph
                    SizedItems.Remove(graph);  // Remove the graph from the list of sized items (this is due to container size becoming too small to display lots of graphs)  
                else if (i < cellCount && !SizedItems.Contains(graph))  // If we're NOT exceeding the total amount of graphs available (i.e, rowcount * columncount <= total number of graphs)   AND   list of view models does not already contain the graph
                    SizedItems.Add(graph);  // Add the graph to the list of sized items
            }
        }
    }
}
