/*
 * Builds the summary table for one ear's perforated ETF test: up to three rows of open and close
 * time and pressure, plus two flags for a first opening or closing that was not found. The
 * constructor wraps the configuration and looks up the session test whose Ear matches the
 * configured Layout. It then creates the notifying properties and fills everything through
 * UpdateData. UpdateData can be called again with another test: it rebuilds Lines, points Line1 to
 * Line3 at its three rows, and sets the row heights that hide rows two and three when they have no
 * opening. Dispose releases the configuration holder and empties both collections.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF
{
    /// <summary>
    /// One row of the summary table. The time and pressure fields stay null for an event that was
    /// not measured, and Index is empty for an unused second or third row.
    /// </summary>
    public class EtfPerforatedSummaryData
    {
        public string Index { get; set; }
        public Millisecond OpenTime { get; set; }
        public Pressure OpenPressure { get; set; }
        public Millisecond CloseTime { get; set; }
        public Pressure ClosePressure { get; set; }
    }

    public class EtfPerforatedDetailViewModel : ViewModel
    {
        /// <summary>
        /// Row heights written into LineHeights: 0 collapses a row and 25 shows it.
        /// </summary>
        private const int LineHeightHidden = 0;
        private const int LineHeightNormal = 25;

        public static readonly string LinesPropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.Lines);
        public static readonly string Line1PropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.Line1);
        public static readonly string Line2PropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.Line2);
        public static readonly string Line3PropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.Line3);
        public static readonly string LineHeightsPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.LineHeights);
        public static readonly string OpenPointNotDetectedPropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.OpenPointNotDetected);
        public static readonly string ClosePointNotDetectedPropertyName = TypeUtil.GetPropertyName<EtfPerforatedDetailViewModel>(x => x.ClosePointNotDetected);

        private readonly ObservableCollection<EtfPerforatedSummaryData> linesProperty;
        private Property<EtfPerforatedSummaryData> line1Property;
        private Property<EtfPerforatedSummaryData> line2Property;
        private Property<EtfPerforatedSummaryData> line3Property;
        private Property<ObservableCollection<GridLength>> lineHeightsProperty;
        private readonly PrincipalHolder<EtfPerforatedConfiguration> configurationHolder;
        private readonly Property<bool> openPointNotDetectedProperty;
        private readonly Property<bool> closePointNotDetectedProperty;

        public EtfPerforatedDetailViewModel(EtfPerforatedConfiguration configuration, IDataProvider dataProvider)
        {
            configurationHolder = new PrincipalHolder<EtfPerforatedConfiguration>(configuration);

            // Ear only reads Layout, so a Layout change raises Ear's change notification to keep
            // anything bound to Ear current.
            configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                RaisePropertyChangedEvent(nameof(Ear));
            });

            linesProperty = new ObservableCollection<EtfPerforatedSummaryData>();

            // Null when the provider has no session; UpdateData then fills the table with three
            // blank rows.
            var test = dataProvider.Session?.FindTest<EtfPerforatedTympanometry>(x => Equals(x.Ear, configuration.Layout));

            var propertyFactory = new PropertyFactory<EtfPerforatedDetailViewModel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(OpenPointNotDetectedPropertyName, out openPointNotDetectedProperty, false);
            propertyFactory.CreateProperty(ClosePointNotDetectedPropertyName, out closePointNotDetectedProperty, false);
            propertyFactory.CreateProperty(Line1PropertyName, out line1Property);
            propertyFactory.CreateProperty(Line2PropertyName, out line2Property);
            propertyFactory.CreateProperty(Line3PropertyName, out line3Property);
            // LineHeights starts with exactly three hidden entries because UpdateData writes
            // positions 0 to 2 by index instead of adding entries.
            propertyFactory.CreateProperty(LineHeightsPropertyName, out lineHeightsProperty,
                new ObservableCollection<GridLength>
                {
                    new GridLength(LineHeightHidden),
                    new GridLength(LineHeightHidden),
                    new GridLength(LineHeightHidden),
                });

            FontSize = 9;

            UpdateData(test);
        }

        public Ear Ear => configurationHolder.Principal.Layout;
        public bool OpenPointNotDetected => openPointNotDetectedProperty.Value;
        public bool ClosePointNotDetected => closePointNotDetectedProperty.Value;
        public ObservableCollection<EtfPerforatedSummaryData> Lines => linesProperty;
        public EtfPerforatedSummaryData Line1 => line1Property.Value;
        public EtfPerforatedSummaryData Line2 => line2Property.Value;
        public EtfPerforatedSummaryData Line3 => line3Property.Value;
        public ObservableCollection<GridLength> LineHeights => lineHeightsProperty.Value;
        public int FontSize { get; set; }

        /// <summary>
        /// Rebuilds the table from the test. Row 1 is always shown. Rows 2 and 3 get height 25 only
        /// when their open time or open pressure is present: for example, OpenTime2 set with
        /// OpenPressure2 null still shows row 2 with Index "2". Close values alone never make a row
        /// visible.
        /// </summary>
        public void UpdateData(EtfPerforatedTympanometry test)
        {
            if (lineHeightsProperty.Value == null)
            {
                lineHeightsProperty.Value = new ObservableCollection<GridLength>();
            }

            lineHeightsProperty.Value[0] = new GridLength(LineHeightNormal);

            lineHeightsProperty.Value[1] = 
                test?.OpenTime2 != null || test?.OpenPressure2 != null ? 
                    new GridLength(LineHeightNormal) : new GridLength(LineHeightHidden);

            lineHeightsProperty.Value[2] = 
                test?.OpenTime3 != null || test?.OpenPressure3 != null ? 
                    new GridLength(LineHeightNormal) : new GridLength(LineHeightHidden);

            // Lines is rebuilt from empty on every call, so after either branch it holds exactly
            // three rows and Line1 to Line3 can read indexes 0, 1 and 2.
            linesProperty.Clear();

            if (test != null)
            {
                linesProperty.Add(new EtfPerforatedSummaryData
                {
                    Index = "1",
                    OpenTime = test.OpenTime1,
                    OpenPressure = test.OpenPressure1,
                    CloseTime = test.CloseTime1,
                    ClosePressure = test.ClosePressure1,
                });

                // Line1 to Line3 refer to the same objects held in Lines, so both ways of binding
                // show the same rows.
                line1Property.Value = linesProperty[0];

                linesProperty.Add(new EtfPerforatedSummaryData
                {
                    Index = (test.OpenTime2 == null) && (test.OpenPressure2 == null) ? string.Empty : "2",
                    OpenTime = test.OpenTime2,
                    OpenPressure = test.OpenPressure2,
                    CloseTime = test.CloseTime2,
                    ClosePressure = test.ClosePressure2,
                });

                line2Property.Value = linesProperty[1];

                linesProperty.Add(new EtfPerforatedSummaryData
                {
                    Index = (test.OpenTime3 == null) && (test.OpenPressure3 == null) ? string.Empty : "3",
                    OpenTime = test.OpenTime3,
                    OpenPressure = test.OpenPressure3,
                    CloseTime = test.CloseTime3,
                    ClosePressure = test.ClosePressure3,
                });

                line3Property.Value = linesProperty[2];

                // Each flag is true only when both the time and the pressure of the first event
                // are null; a time without a pressure still counts as detected.
                openPointNotDetectedProperty.Value = test.OpenTime1 == null && test.OpenPressure1 == null;
                closePointNotDetectedProperty.Value = test.CloseTime1 == null && test.ClosePressure1 == null;
            }
            else
            {
                // Lines was just cleared, so this loop always adds three blank rows whose values
                // and Index are null.
                for (var i = linesProperty.Count; i < 3; i++)
                {
                    linesProperty.Add(new EtfPerforatedSummaryData());
                }

                line1Property.Value = linesProperty[0];
                line2Property.Value = linesProperty[1];
                line3Property.Value = linesProperty[2];

                // With no test there is nothing to report as missing, so both flags are cleared
                // rather than set.
                openPointNotDetectedProperty.Value = false;
                closePointNotDetectedProperty.Value = false;
            }
        }

        void OnLayoutChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(nameof(Ear));
        }

        /// <summary>
        /// Disposes the configuration holder that carries the Layout callback from the constructor,
        /// then empties Lines and LineHeights for any view still bound to them.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            configurationHolder.Dispose();

            Lines.Clear();
            LineHeights.Clear();
        }
    }
}
