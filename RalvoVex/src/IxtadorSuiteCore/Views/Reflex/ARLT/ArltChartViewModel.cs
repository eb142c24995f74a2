/*
 * Turns one tympanometry record into everything a reflex-latency chart needs: axis ranges, tick
 * spacing, axis labels, the plotted curve, labelled latency markers, a stimulus-on marker and a
 * peak point. Each bindable value sits in a Property<T> made by a PropertyFactory in the
 * constructor, and a read-only property exposes it. UpdateData rebuilds all of this from a record.
 * For TympStarPro records it converts the curve with ImmittanceCalculator and shifts every time
 * value by the prestimulus time. It ends by raising a change for DummyTrigger, and Dispose
 * releases the factory and empties both point lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT
{
    public class ArltChartViewModel : ViewModel
    {
        #region Constants

        /// <summary>
        /// Each name is read once from a property expression through GetPropertyName, so the key
        /// strings follow the property names. DummyTriggerPropertyName is the only public one and
        /// the only one UpdateData raises directly.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(p => p.DummyTrigger);
        private static readonly string XAxisRangePropertyName = GetPropertyName(p => p.XAxisRange);
        private static readonly string XAxisLabelPropertyName = GetPropertyName(p => p.XAxisLabel);
        private static readonly string XAxisMajorTickIntervalPropertyName = GetPropertyName(p => p.XAxisMajorTickInterval);
        private static readonly string XAxisMinorTickIntervalPropertyName = GetPropertyName(p => p.XAxisMinorTickInterval);
        private static readonly string ShowXAxisMinorTickPropertyName = GetPropertyName(p => p.ShowXAxisMinorTick);
        private static readonly string YAxisRangePropertyName = GetPropertyName(p => p.YAxisRange);
        private static readonly string YAxisLabelPropertyName = GetPropertyName(p => p.YAxisLabel);
        private static readonly string YAxisMajorTickIntervalPropertyName = GetPropertyName(p => p.YAxisMajorTickInterval);
        private static readonly string TitlePropertyName = GetPropertyName(p => p.Title);
        /// <summary>
        /// The name stored here is the one for ReflexPoints, and it is the key under which
        /// reflexPointsProperty is created.
        /// </summary>
        private static readonly string LinesPropertyName = GetPropertyName(p => p.ReflexPoints);
        private static readonly string EarPropertyName = GetPropertyName(p => p.Ear);
        private static readonly string ContralateralEarSidePropertyName = GetPropertyName(p => p.ContralateralEarSide);
        private static readonly string StimulusEarPropertyName = GetPropertyName(p => p.StimulusEar);
        private static readonly string LatencyPointsPropertyName = GetPropertyName(p => p.LatencyPoints);
        private static readonly string StimulusOnPointPropertyName = GetPropertyName(p => p.StimulusOnPoint);

        #endregion

        #region Members

        private readonly Property<bool> dummyTriggerProperty;
        private readonly Property<DoubleRange> xAxisRangeProperty;
        private readonly Property<string> xAxisLabelProperty;
        private readonly Property<int> xAxisMajorTickIntervalProperty;
        private readonly Property<int> xAxisMinorTickIntervalProperty;
        private readonly Property<bool> showXAxisMinorTickProperty;
        private readonly Property<DoubleRange> yAxisRangeProperty;
        private readonly Property<string> yAxisLabelProperty;
        private readonly Property<double> yAxisMajorTickIntervalProperty;
        private readonly Property<string> titleProperty;
        /// <summary>
        /// UpdateData replaces this list with a new instance on every call and again on the
        /// TympStarPro path, so a holder of an earlier instance does not see later data.
        /// </summary>
        private readonly Property<List<XyPair>> reflexPointsProperty;
        private readonly Property<Ear> earProperty;
        private readonly Property<ContralateralEarSide> contralateralEarSideProperty;
        /// <summary>
        /// Unlike the reflex list, this one keeps the instance created in the constructor and is
        /// cleared and refilled in place by UpdateData.
        /// </summary>
        private readonly Property<List<TextPoint>> latencyPointsProperty;
        private readonly Property<StimulusEarStatus> stimulusEarProperty;
        private readonly Property<XyPair> stimulusOnPointProperty;
        private readonly PropertyFactory<ArltChartViewModel> propertyFactory;
        /// <summary>
        /// Read only by the constructor, for the starting x range and ear.
        /// </summary>
        private readonly IArltConfiguration configuration;

        #endregion

        #region Constructors

        /// <summary>
        /// configuration.TimeBase and Layout seed the x range and Ear before any record arrives.
        /// Properties created without a value argument keep whatever the factory gives until
        /// UpdateData sets them.
        /// </summary>
        public ArltChartViewModel(IArltConfiguration configuration)
        {
            this.configuration = configuration;
            // The factory is handed OnPropertyChangedEvent, so the properties it creates report
            // through this view model.
            this.propertyFactory = new PropertyFactory<ArltChartViewModel>(OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty, new DoubleRange(0, configuration.TimeBase.Value));
            this.propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty, Resources.MilliSecondsPhrase);
            this.propertyFactory.CreateProperty(ShowXAxisMinorTickPropertyName, out showXAxisMinorTickProperty);
            this.propertyFactory.CreateProperty(XAxisMajorTickIntervalPropertyName, out xAxisMajorTickIntervalProperty);
            this.propertyFactory.CreateProperty(XAxisMinorTickIntervalPropertyName, out xAxisMinorTickIntervalProperty);
            this.propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty);
            this.propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty, Resources.MmhoPhrase);
            this.propertyFactory.CreateProperty(YAxisMajorTickIntervalPropertyName, out yAxisMajorTickIntervalProperty);
            this.propertyFactory.CreateProperty(TitlePropertyName, out titleProperty);
            this.propertyFactory.CreateProperty(LinesPropertyName, out reflexPointsProperty, new List<XyPair>());
            this.propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);
            this.propertyFactory.CreateProperty(EarPropertyName, out earProperty, configuration.Layout);
            this.propertyFactory.CreateProperty(ContralateralEarSidePropertyName, out contralateralEarSideProperty);
            this.propertyFactory.CreateProperty(StimulusEarPropertyName, out stimulusEarProperty);
            this.propertyFactory.CreateProperty(LatencyPointsPropertyName, out latencyPointsProperty, new List<TextPoint>());
            this.propertyFactory.CreateProperty(StimulusOnPointPropertyName, out stimulusOnPointProperty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the instance itself, so a binding to this property reaches every series and axis
        /// value on the view model.
        /// </summary>
        public ArltChartViewModel DataSeriesProvider { get { return this; } }

        public DoubleRange XAxisRange { get { return xAxisRangeProperty.Value; } }

        public DoubleRange YAxisRange { get { return yAxisRangeProperty.Value; } }

        public double XAxisMajorTickInterval { get { return xAxisMajorTickIntervalProperty.Value; } }

        public double XAxisMinorTickInterval { get { return xAxisMinorTickIntervalProperty.Value; } }

        public bool ShowXAxisMinorTick { get { return showXAxisMinorTickProperty.Value; } }

        public double YAxisMajorTickInterval { get { return yAxisMajorTickIntervalProperty.Value; } }

        public List<XyPair> ReflexPoints { get { return reflexPointsProperty.Value; } }

        public Ear Ear { get { return earProperty.Value; } }

        public bool DummyTrigger { get { return dummyTriggerProperty.Value; } }

        public string Title { get { return titleProperty.Value; } }

        public string XAxisLabel { get { return xAxisLabelProperty.Value; } }

        public string YAxisLabel { get { return yAxisLabelProperty.Value; } }

        public ContralateralEarSide ContralateralEarSide { get { return contralateralEarSideProperty.Value; } }

        public StimulusEarStatus StimulusEar { get { return stimulusEarProperty.Value; } }

        public List<TextPoint> LatencyPoints { get { return latencyPointsProperty.Value; } }

        public XyPair StimulusOnPoint { get { return stimulusOnPointProperty.Value; } }

        /// <summary>
        /// PeakPoint, StimulusOnTime, PrestimulusTime and IsTympStarPro are plain auto-properties,
        /// not Property&lt;T&gt;, and are written only in UpdateData. Setting them runs no
        /// callback; the DummyTrigger raise at the end is what follows their change.
        /// </summary>
        public XyPair PeakPoint { get; private set; }

        public int StimulusOnTime { get; private set; }

        public int PrestimulusTime { get; private set; }

        public bool IsTympStarPro { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// tympanometry must not be null. IsTympStarPro is set first because the label, the curve
        /// conversion, the markers and the time shift all branch on it.
        /// </summary>
        public void UpdateData(ArltTympanometry tympanometry)
        {
            IsTympStarPro = Equals(tympanometry.OriginatingDevice, TympanometerTypes.TympStarPro);

            var minY = tympanometry.YAxisMinimum;
            var maxY = tympanometry.YAxisMaximum;

            // Min and Max order the bounds even if the record gives them reversed; for example, 2
            // and -1 give the range -1 to 2.
            yAxisRangeProperty.Value =
                new DoubleRange(Math.Min(minY, maxY), Math.Max(minY, maxY));

            // Five major intervals span the y range; for -1 to 2 each one is 0.6.
            yAxisMajorTickIntervalProperty.Value = (yAxisRangeProperty.Value.Maximum - yAxisRangeProperty.Value.Minimum) / 5;

            // The ml label is used only for Y admittance on a device other than TympStarPro; every
            // other case gets mmho.
            yAxisLabelProperty.Value = Equals(tympanometry.AdmittanceStatus, AdmittanceStatus.Y) && !IsTympStarPro ? Unit.Ml.Value : Unit.Mmho.Value;

            int timeBase = tympanometry.Timebase.Value;
            xAxisRangeProperty.Value =
                new DoubleRange(0, timeBase);

            // For example, a time base of 2000 gives a major tick of 500 and a minor tick of 100.
            // Any time base of 1000 or less gives 100 and 50.
            xAxisMajorTickIntervalProperty.Value = timeBase > 1000 ? 500 : 100;
            xAxisMinorTickIntervalProperty.Value = timeBase > 1000 ? 100 : 50;
            // Integer division decides this. 2000/500 = 4 shows the minor ticks, 1000/100 = 10
            // hides them, and 950/100 = 9 shows them.
            showXAxisMinorTickProperty.Value = (timeBase / xAxisMajorTickIntervalProperty.Value) < 10;

            // The latency list is emptied in place before being refilled, which keeps the
            // constructor's instance.
            latencyPointsProperty.Value.Clear();
            earProperty.Value = tympanometry.Ear;
            contralateralEarSideProperty.Value = tympanometry.ContralateralEarSide;
            stimulusEarProperty.Value = tympanometry.StimulusEarStatus;
            StimulusOnTime = tympanometry.OnDuration.Value;
            PrestimulusTime = tympanometry.PrestimulusTime.Value;

            var isYAdmittance =
                Equals(tympanometry.AdmittanceStatus, AdmittanceStatus.Y);

            // Non-TympStarPro points are copied with ToList into a new list that holds the
            // record's own XyPair objects.
            var convertedPoints = IsTympStarPro ?
                ImmittanceCalculator.ConvertDataPoints(tympanometry.XyPairs, tympanometry.AdmittanceStatus) :
                tympanometry.XyPairs.ToList();

            reflexPointsProperty.Value = convertedPoints;

            // On an empty curve the method stops here. StimulusOnPoint and PeakPoint then keep
            // their values from the previous call, while the latency list stays empty because it
            // was cleared above.
            if (!ReflexPoints.Any())
            {
                RaisePropertyChangedEvent(DummyTriggerPropertyName);
                return;
            }

            // The first point with a positive X marks stimulus onset. If no such point exists, the
            // marker keeps its previous value.
            var stimulusOnPoint =
                ReflexPoints.FirstOrDefault(p => p.X > 0);

            if (stimulusOnPoint != null)
            {
                // For TympStarPro the marker is placed at the prestimulus time, not at the found
                // point; a prestimulus time of 100 gives (100, 0).
                stimulusOnPointProperty.Value = IsTympStarPro ? new XyPair(PrestimulusTime, 0) :
                    new XyPair(stimulusOnPoint.X, 0);
            }

            var peakPoint = tympanometry.PeakPoint;
            if (peakPoint != null)
            {
                // X is half of XAxisMaximum, not the peak's own X; for example, 1000 gives 500. If
                // the record has no peak, PeakPoint is cleared.
                PeakPoint = new XyPair(tympanometry.XAxisMaximum / 2, IsTympStarPro ? ImmittanceCalculator.GetImmittance(peakPoint.Y, peakPoint.Phase, tympanometry.AdmittanceStatus) : peakPoint.Y);
            }
            else
            {
                PeakPoint = null;
            }

            // Results whose IsValid is false are skipped and get no label.
            foreach (var latencyResult in tympanometry.LatencyResults)
            {
                if (!latencyResult.IsValid)
                {
                    continue;
                }

                // For TympStarPro without Y admittance, Y is read off the curve at the latency's
                // X. The lookup uses ReflexPoints before the prestimulus shift below, so X and
                // curve are still on the same time base. Moving the shift earlier would misplace
                // these points.
                var yCoordinate = IsTympStarPro && !isYAdmittance
                    ? ImmittanceCalculator.GetYValueForTSPro(ReflexPoints, latencyResult.XValue.Value)
                    : latencyResult.YValue;

                //Add prestimulus time on Arlt graph tympstar pro
                var xCoordinate = IsTympStarPro ? latencyResult.XValue.Value + PrestimulusTime :
                    latencyResult.XValue.Value;

                // For TympStarPro the marker X includes the prestimulus time; a latency of 40 with
                // a prestimulus time of 100 is drawn at 140.
                latencyPointsProperty.Value.Add(new TextPoint(xCoordinate, yCoordinate, latencyResult.Label.LinguaFranca));
            }

            //Add prestimulus time on Arlt graph tympstar pro
            if (IsTympStarPro)
            {
                // The shift changes each XyPair's X in place, so anything else holding these point
                // objects sees the shifted values.
                foreach (var reflexPoint in ReflexPoints)
                {
                    reflexPoint.X = reflexPoint.X + PrestimulusTime;
                }

                // Two zero points are placed ahead of the shifted curve, so the line runs flat at
                // zero from 0 to PrestimulusTime before the measured data begins.
                var tempReflexPoints = new List<XyPair>()
                {
                    new XyPair(0,0),
                    new XyPair(PrestimulusTime,0)
                };

                tempReflexPoints.AddRange(ReflexPoints);
                reflexPointsProperty.Value = tempReflexPoints;
            }

            //Having a forced property changed event for dummy trigger which helps the view map to show revealed labels
            //whenever ChartPointList has changed 
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Hides the base GetPropertyName with a version typed to this class, so expressions can
        /// name this class's properties; the work is done by TypeUtil.GetPropertyName.
        /// </summary>
        public new static string GetPropertyName(System.Linq.Expressions.Expression<Func<ArltChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The base is disposed first, then the factory, and both point lists are cleared in place,
        /// so any holder of these list instances finds them empty.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();
            this.LatencyPoints.Clear();
            this.ReflexPoints.Clear();
        }

        #endregion
    }
}
