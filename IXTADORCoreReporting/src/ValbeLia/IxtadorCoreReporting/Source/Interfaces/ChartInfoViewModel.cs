/*
 * Holds the axis and series settings a chart view binds to, and uses LiveCharts types for the data
 * series. Every property is a plain auto-property, so setting one runs no code in this class
 * beyond storing the value.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using LiveCharts;

namespace ValbeLia.IxtadorCoreReporting.Source.Interfaces
{
    public class ChartInfoViewModel : ViewModel
    {
        public string YAxisLabel
        {
            get;
            set;
        }

        public virtual ScaleRange YAxisRange
        {
            get;
            set;
        }
        
        public double YAxisStep
        {
            get;
            set;
        }

        /// <summary>
        /// Turns a Y value into its axis label text, and stays null until something assigns it.
        /// </summary>
        public Func<double, string> YLabelFormatter
        {
            get;
            set;
        }

        public string XAxisLabel
        {
            get;
            set;
        }

        public virtual ScaleRange XAxisRange
        {
            get;
            set;
        }

        public double XAxisStep
        {
            get;
            set;
        }

        public virtual SeriesCollection SeriesCollection
        {
            get;
            set;
        }

        public bool UpdateSeriesForReports
        {
            get;
            set;
        }
    }
}
