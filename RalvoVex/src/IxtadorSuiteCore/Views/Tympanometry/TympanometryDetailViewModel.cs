/*
 * Builds the rows and layout settings for a tympanometry summary table of up to three rows. It
 * also exposes bindable flags, widths and labels that decide which columns, gradient cells and
 * unit headers the view shows. Each constructor chooses a configuration, runs a CtorHelper
 * overload that creates every bindable property through one PropertyFactory, and then calls an
 * UpdateData overload. Each UpdateData overload clears Lines, builds one TympSummaryData per test
 * line with a device-specific Update call, pads with placeholder rows, and then sets Line1 to
 * Line3, gradient visibility, unit labels and sweep-rate text. A layout change on the watched
 * configuration rewrites Ear. Dispose unhooks those handlers and disposes the rows and the
 * factory.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// Change notifications for every bindable property are raised through OnPropertyChangedEvent,
    /// which CtorHelper hands to the PropertyFactory. A setter on a Property value therefore
    /// notifies the view without any extra code here.
    /// </summary>
    public class TympanometryDetailViewModel : ViewModel
    {
        /// <summary>
        /// Width used for the type and shift columns when they are shown; ColumnHideMinWidth (0) is
        /// used when they are hidden.
        /// </summary>
        private const int ColumnDisplayMinWidth = 50;
        private const int ColumnHideMinWidth = 0;
        /// <summary>
        /// The sweep-rate column is 100 wide when shown and shrinks to 40 rather than 0 when
        /// hidden.
        /// </summary>
        private const int SweepRateColumnDisplayWidth = 100;
        private const int SweepRateColumnHideMinWidth = 40;
        /// <summary>
        /// Span count for the sweep-rate column: 2 while it is shown, 0 once the diagnostic
        /// UpdateData hides it.
        /// </summary>
        private const int SweepRateColumnSpanCountMax = 2;
        private const int SweepRateColumnSpanCountMin = 0;

        /// <summary>
        /// Row span of the sweep column rectangle: 5 while the sweep-rate column is shown, 2 when
        /// it is hidden.
        /// </summary>
        private const int SweepColumnRectangleRowSpanMaxCount = 5;
        private const int SweepColumnRectangleRowSpanMinCount = 2;

        #region Bindable Properties

        /// <summary>
        /// Each name string is taken from a lambda over the matching accessor, so renaming an
        /// accessor keeps the key in step. These strings are the keys the PropertyFactory uses when
        /// it raises notifications.
        /// </summary>
        public static readonly string LinesPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Lines);

        /// <summary>
        /// A plain collection rather than a Property, so Lines itself is never replaced. The same
        /// instance is cleared and refilled by each UpdateData, and the view sees the item changes
        /// through ObservableCollection events.
        /// </summary>
        private ObservableCollection<TympSummaryData> linesProperty;

        public static readonly string ShowGradientPressurePropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowGradientPressure);

        private Property<bool> showGradientPressureProperty;

        public static readonly string ShowGradientVolumePropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowGradientVolume);

        private Property<bool> showGradientVolumeProperty;

        public static readonly string ShowGradientLabelPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowGradientLabel);

        private Property<bool> showGradientLabelProperty;

        public static readonly string Line1PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Line1);

        private Property<TympSummaryData> line1Property;

        public static readonly string Line2PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Line2);

        private Property<TympSummaryData> line2Property;

        public static readonly string Line3PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Line3);

        private Property<TympSummaryData> line3Property;

        public static readonly string HideLine2PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.HideLine2);

        private Property<bool> hideLine2Property;

        public static readonly string HideLine3PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.HideLine3);

        private Property<bool> hideLine3Property;

        public static readonly string ImmittanceLabelPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ImmittanceLabel);

        private Property<string> immittanceLabelProperty;

        public static readonly string VolumeLabelPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.VolumeLabel);

        private Property<string> volumeLabelProperty;

        public static readonly string LineHeightsPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.LineHeights);

        /// <summary>
        /// Always holds exactly three row heights. Both UpdateData overloads index it at 0, 1 and
        /// 2, so it must not be shrunk.
        /// </summary>
        private Property<ObservableCollection<GridLength>> lineHeightsProperty;

        public static readonly string ShowTypeColumnPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowTypeColumn);

        private Property<bool> showTypeColumnProperty;

        public static readonly string TypeColumnWidthPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.TypeColumnWidth);

        private Property<int> typeColumnWidthProperty;

        public static readonly string ShowShiftColumnPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowShiftColumn);

        private Property<bool> showShiftColumnProperty;

        public static readonly string ShiftColumnWidthPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShiftColumnWidth);

        private Property<int> shiftColumnWidthProperty;

        public static readonly string ShowSweepRateColumnPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowSweepRateColumn);

        private Property<bool> showSweepRateColumnProperty;

        public static readonly string SweepRateColumnWidthPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRateColumnWidth);

        private Property<int> sweepRateColumnWidthProperty;

        public static readonly string SweepRateColumnSpanCountPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRateColumnSpanCount);

        private Property<int> sweepRateColumnSpanCountProperty;

        public static readonly string SweepColumnRectangleRowSpanPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepColumnRectangleRowSpan);

        private Property<int> sweepColumnRectangleRowSpanProperty;

        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Ear);

        private Property<Ear> earProperty;

        public static readonly string SweepRatePropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRate);

        private Property<PressureRate> sweepRateProperty;

        public static readonly string ShowImmittanceLegendPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ShowImmittanceLegend);

        private Property<bool> showImmittanceLegendProperty;

        /// <summary>
        /// The three probe-tone names map to ProbeToneString and its line-2 and line-3 copies; the
        /// sweep-rate names below follow the same pattern.
        /// </summary>
        public static readonly string ProbeToneStringsPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ProbeToneString);

        private Property<string> probeToneStringProperty;

        public static readonly string ProbeToneStringsLine2PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ProbeToneStringLine2);

        private Property<string> probeToneString2Property;

        public static readonly string ProbeToneStringsLine3PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.ProbeToneStringLine3);

        private Property<string> probeToneString3Property;

        public static readonly string SweepRateStringsPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRateString);

        private Property<string> sweepRateStringProperty;

        public static readonly string SweepRateStringsLine2PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRateStringLine2);

        private Property<string> sweepRateString2Property;

        public static readonly string SweepRateStringsLine3PropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.SweepRateStringLine3);

        private Property<string> sweepRateString3Property;

        public static readonly string Line2HasDataPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Line2HasData);

        private Property<bool> line2HasDataProperty;

        public static readonly string Line3HasDataPropertyName = TypeUtil.GetPropertyName<TympanometryDetailViewModel>(x => x.Line3HasData);

        private Property<bool> line3HasDataProperty;

        #endregion

        /// <summary>
        /// Row heights: 0 collapses a row, 25 is a normal row, and 38 is the taller row used when
        /// the diagnostic test reports Bg admittance.
        /// </summary>
        private const int LineHeightHidden = 0;
        private const int LineHeightNormal = 25;
        private const int LineHeightBg = 38;

        #region Bindable Property Accessors

        /// <summary>
        /// Starts as the ear passed to the constructor, or the configuration layout when none is
        /// passed. It is overwritten whenever the watched configuration raises a layout change.
        /// </summary>
        public Ear Ear
        {
            get => this.earProperty.Value;
            set => this.earProperty.Value = value;
        }

        /// <summary>
        /// Read-only. Row contents change only through the UpdateData overloads.
        /// </summary>
        public ObservableCollection<TympSummaryData> Lines => this.linesProperty;

        public bool ShowGradientLabel
        {
            get => this.showGradientLabelProperty.Value;
            set => this.showGradientLabelProperty.Value = value;
        }

        public bool ShowGradientPressure
        {
            get => this.showGradientPressureProperty.Value;
            set => this.showGradientPressureProperty.Value = value;
        }

        public bool ShowGradientVolume
        {
            get => this.showGradientVolumeProperty.Value;
            set => this.showGradientVolumeProperty.Value = value;
        }

        /// <summary>
        /// Set once by CtorHelper from the constructor argument and not read anywhere else in this
        /// class.
        /// </summary>
        public bool IsEtf { get; private set; }

        /// <summary>
        /// Line1 to Line3 have no setters. Only UpdateData assigns them, pointing each at an
        /// element of Lines.
        /// </summary>
        public TympSummaryData Line1 => this.line1Property.Value;

        public TympSummaryData Line2 => this.line2Property.Value;

        public TympSummaryData Line3 => this.line3Property.Value;

        /// <summary>
        /// HideLine2 and HideLine3 start true and are recomputed by each UpdateData from how many
        /// rows Lines holds.
        /// </summary>
        public bool HideLine2 => this.hideLine2Property.Value;

        public bool HideLine3 => this.hideLine3Property.Value;

        /// <summary>
        /// Chosen by UpdateData from the originating device, probe tone or test unit; it falls back
        /// to the mmho unit when there is no test.
        /// </summary>
        public string ImmittanceLabel => this.immittanceLabelProperty.Value;

        public string VolumeLabel
        {
            get => this.volumeLabelProperty.Value;
            set => this.volumeLabelProperty.Value = value;
        }

        /// <summary>
        /// Exposes the same collection instance that CtorHelper created, so the element assignments
        /// in UpdateData are what the view observes.
        /// </summary>
        public ObservableCollection<GridLength> LineHeights => this.lineHeightsProperty.Value;

        public bool ShowTypeColumn
        {
            get => this.showTypeColumnProperty.Value;
            set => this.showTypeColumnProperty.Value = value;
        }

        /// <summary>
        /// Holds 50 or 0, following ShowTypeColumn whenever the diagnostic UpdateData runs.
        /// </summary>
        public int TypeColumnWidth
        {
            get => this.typeColumnWidthProperty.Value;
            set => this.typeColumnWidthProperty.Value = value;
        }

        public bool ShowShiftColumn
        {
            get => this.showShiftColumnProperty.Value;
            set => this.showShiftColumnProperty.Value = value;
        }

        public int ShiftColumnWidth
        {
            get => this.shiftColumnWidthProperty.Value;
            set => this.shiftColumnWidthProperty.Value = value;
        }

        public bool ShowSweepRateColumn
        {
            get => this.showSweepRateColumnProperty.Value;
            set => this.showSweepRateColumnProperty.Value = value;
        }

        public int SweepRateColumnWidth
        {
            get => this.sweepRateColumnWidthProperty.Value;
            set => this.sweepRateColumnWidthProperty.Value = value;
        }

        /// <summary>
        /// Holds 2 or 0, following ShowSweepRateColumn whenever the diagnostic UpdateData runs.
        /// </summary>
        public int SweepRateColumnSpanCount
        {
            get => this.sweepRateColumnSpanCountProperty.Value;
            set => this.sweepRateColumnSpanCountProperty.Value = value;
        }

        /// <summary>
        /// Holds 5 or 2, following ShowSweepRateColumn whenever the diagnostic UpdateData runs.
        /// </summary>
        public int SweepColumnRectangleRowSpan
        {
            get => this.sweepColumnRectangleRowSpanProperty.Value;
            set => this.sweepColumnRectangleRowSpanProperty.Value = value;
        }

        /// <summary>
        /// Set from the test's pressure rate. SweepRateString is then derived from it for devices
        /// that are not handled as Allegro or Noah data.
        /// </summary>
        public PressureRate SweepRate
        {
            get => this.sweepRateProperty.Value;
            set => this.sweepRateProperty.Value = value;
        }

        /// <summary>
        /// Only cleared by this class, never filled. Its current value is what gets copied into the
        /// line-2 and line-3 probe-tone strings.
        /// </summary>
        public string ProbeToneString
        {
            get => this.probeToneStringProperty.Value;
            set => this.probeToneStringProperty.Value = value;
        }

        public string ProbeToneStringLine2
        {
            get => this.probeToneString2Property.Value;
            set => this.probeToneString2Property.Value = value;
        }

        public string ProbeToneStringLine3
        {
            get => this.probeToneString3Property.Value;
            set => this.probeToneString3Property.Value = value;
        }

        public string SweepRateString
        {
            get => this.sweepRateStringProperty.Value;
            set => this.sweepRateStringProperty.Value = value;
        }

        public string SweepRateStringLine2
        {
            get => this.sweepRateString2Property.Value;
            set => this.sweepRateString2Property.Value = value;
        }

        public string SweepRateStringLine3
        {
            get => this.sweepRateString3Property.Value;
            set => this.sweepRateString3Property.Value = value;
        }

        public bool Line2HasData
        {
            get => this.line2HasDataProperty.Value;
            set
            {
                // UpdateData writes this backing Property directly, which bypasses the string
                // copying below; only outside callers of the setter get it.
                this.line2HasDataProperty.Value = value;
                this.ProbeToneStringLine2 = value ? this.ProbeToneString : string.Empty;
                this.SweepRateStringLine2 = value ? this.SweepRateString : string.Empty;
            }
        }

        /// <summary>
        /// Mirrors Line2HasData for the third row: true copies the shared strings into the line-3
        /// strings, and false clears them.
        /// </summary>
        public bool Line3HasData
        {
            get => this.line3HasDataProperty.Value;
            set
            {
                this.line3HasDataProperty.Value = value;
                this.ProbeToneStringLine3 = value ? this.ProbeToneString : string.Empty;
                this.SweepRateStringLine3 = value ? this.SweepRateString : string.Empty;
            }
        }

        /// <summary>
        /// Becomes true only when the last diagnostic update had Bg admittance. The screening
        /// UpdateData leaves it unchanged.
        /// </summary>
        public bool ShowImmittanceLegend => this.showImmittanceLegendProperty.Value;

        /// <summary>
        /// A plain auto-property set to 9 by CtorHelper. Later changes raise no notification.
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Copied into each TympSummaryData that UpdateData creates, and it also steers the
        /// screening Update branches. It must therefore be set before UpdateData runs, as the
        /// screening constructor does.
        /// </summary>
        public bool IsSessionFromNoah { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Only one of the two holders is non-null, depending on which CtorHelper overload ran;
        /// Dispose checks both.
        /// </summary>
        private PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;

        private PrincipalHolder<WideBandGraphConfiguration> widebandConfigurationHolder;

        /// <summary>
        /// Created in CtorHelper and disposed last in Dispose. It owns the Property objects behind
        /// every bindable accessor.
        /// </summary>
        private PropertyFactory<TympanometryDetailViewModel> propertyFactory;
        #endregion

        #region Constructor

        /// <summary>
        /// Looks up the diagnostic test whose ear and probe tone match. The lookup uses the ear
        /// argument as given, not the layout fallback that CtorHelper applies to Ear. With no
        /// session the test is null, and UpdateData fills three placeholder rows with the default
        /// column settings.
        /// </summary>
        public TympanometryDetailViewModel(TympanometryGraphConfiguration configuration, IDataProvider dataProvider, bool isEtf = false, Ear ear = null)
        {
            this.CtorHelper(configuration, isEtf, ear);
            var test = dataProvider.Session?.FindTest<DiagnosticTympanometry>(x => object.Equals(x.Ear, ear)
                                                                                  && object.Equals(x.ProbeTone, configuration.ProbeTone));
            this.UpdateData(test);
        }

        /// <summary>
        /// Never looks up a test. The null is cast so that the call selects the diagnostic
        /// UpdateData overload, which produces three empty rows and the default labels.
        /// </summary>
        public TympanometryDetailViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider, bool isEtf, Ear ear = null)
        {
            this.CtorHelper(configuration, isEtf, ear);
            this.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null);
        }

        /// <summary>
        /// Wraps the screening configuration's layout in a new graph configuration so that the
        /// diagnostic CtorHelper can be reused. The holder then watches this new object, so Ear
        /// follows that object's layout.
        /// </summary>
        public TympanometryDetailViewModel(ScreeningConfiguration configuration, IDataProvider dataProvider, bool isEtf = false, Ear ear = null)
        {
            var tc = new TympanometryGraphConfiguration { Layout = configuration.Layout };
            this.CtorHelper(tc, isEtf, ear);

            var test = dataProvider.Session?.FindTest<ScreeningTympanometry>(x => object.Equals(x.Ear, ear)
                                                                                  && object.Equals(x.ProbeTone, configuration.ProbeTone));
            // Copied before UpdateData so that each row created there, and the Noah-specific
            // branches, see the session's origin.
            if (dataProvider?.Session != null)
            {
                this.IsSessionFromNoah = dataProvider.Session.IsSessionFromNoah;
            }

            this.UpdateData(test);
        }

        private void CtorHelper(TympanometryGraphConfiguration configuration, bool isEtf, Ear ear)
        {
            this.IsEtf = isEtf;
            this.configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            // Subscribed for the life of the view model and removed again in Dispose.
            this.configurationHolder.PrincipalsPropertiesChanged += this.ConfigurationHolderOnPrincipalsPropertiesChanged;

            this.propertyFactory = new PropertyFactory<TympanometryDetailViewModel>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, ear ?? this.configurationHolder.Principal.Layout);
            this.propertyFactory.CreateProperty(ShowGradientPressurePropertyName, out this.showGradientPressureProperty, false);
            this.propertyFactory.CreateProperty(ShowGradientVolumePropertyName, out this.showGradientVolumeProperty, false);
            this.propertyFactory.CreateProperty(ShowGradientLabelPropertyName, out this.showGradientLabelProperty, false);
            this.propertyFactory.CreateProperty(ShowTypeColumnPropertyName, out this.showTypeColumnProperty, true);
            this.propertyFactory.CreateProperty(ShowShiftColumnPropertyName, out this.showShiftColumnProperty, false);
            this.propertyFactory.CreateProperty(ShowSweepRateColumnPropertyName, out this.showSweepRateColumnProperty, true);
            this.propertyFactory.CreateProperty(TypeColumnWidthPropertyName, out this.typeColumnWidthProperty, ColumnDisplayMinWidth);
            this.propertyFactory.CreateProperty(ShiftColumnWidthPropertyName, out this.shiftColumnWidthProperty, ColumnDisplayMinWidth);
            this.propertyFactory.CreateProperty(SweepRateColumnWidthPropertyName, out this.sweepRateColumnWidthProperty, SweepRateColumnDisplayWidth);
            this.propertyFactory.CreateProperty(SweepRateColumnSpanCountPropertyName, out this.sweepRateColumnSpanCountProperty, SweepRateColumnSpanCountMax);
            this.propertyFactory.CreateProperty(SweepColumnRectangleRowSpanPropertyName, out this.sweepColumnRectangleRowSpanProperty, SweepColumnRectangleRowSpanMaxCount);
            // Line properties start without a value. Reading Line1 to Line3 before UpdateData
            // yields the Property's default.
            this.propertyFactory.CreateProperty(Line1PropertyName, out this.line1Property);
            this.propertyFactory.CreateProperty(Line2PropertyName, out this.line2Property);
            this.propertyFactory.CreateProperty(Line3PropertyName, out this.line3Property);
            this.propertyFactory.CreateProperty(HideLine2PropertyName, out this.hideLine2Property, true);
            this.propertyFactory.CreateProperty(HideLine3PropertyName, out this.hideLine3Property, true);
            this.propertyFactory.CreateProperty(ImmittanceLabelPropertyName, out this.immittanceLabelProperty);
            this.propertyFactory.CreateProperty(VolumeLabelPropertyName, out this.volumeLabelProperty);
            // Three zero-height rows, so nothing shows until an UpdateData call sets the heights.
            this.propertyFactory.CreateProperty(
                LineHeightsPropertyName,
                out this.lineHeightsProperty,
                new ObservableCollection<GridLength>
                    {
                        new GridLength(LineHeightHidden), new GridLength(LineHeightHidden),
                        new GridLength(LineHeightHidden)
                    });
            this.propertyFactory.CreateProperty(SweepRatePropertyName, out this.sweepRateProperty);
            this.propertyFactory.CreateProperty(ShowImmittanceLegendPropertyName, out this.showImmittanceLegendProperty, false);
            this.propertyFactory.CreateProperty(ProbeToneStringsPropertyName, out this.probeToneStringProperty, string.Empty);
            this.propertyFactory.CreateProperty(ProbeToneStringsLine2PropertyName, out this.probeToneString2Property, string.Empty);
            this.propertyFactory.CreateProperty(ProbeToneStringsLine3PropertyName, out this.probeToneString3Property, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsPropertyName, out this.sweepRateStringProperty, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsLine2PropertyName, out this.sweepRateString2Property, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsLine3PropertyName, out this.sweepRateString3Property, string.Empty);
            this.propertyFactory.CreateProperty(Line2HasDataPropertyName, out this.line2HasDataProperty);
            this.propertyFactory.CreateProperty(Line3HasDataPropertyName, out this.line3HasDataProperty);

            // Lines is created directly rather than through the factory, so it has no Property
            // wrapper.
            this.linesProperty = new ObservableCollection<TympSummaryData>();

            this.FontSize = 9;
        }

        /// <summary>
        /// Mirrors the other CtorHelper line for line and differs only in the holder type and the
        /// layout handler it subscribes. A property added or changed in one overload must be
        /// matched in the other.
        /// </summary>
        private void CtorHelper(WideBandGraphConfiguration configuration, bool isEtf, Ear ear)
        {
            this.IsEtf = isEtf;
            this.widebandConfigurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            this.widebandConfigurationHolder.PrincipalsPropertiesChanged += this.WideBandConfigurationHolderOnPrincipalsPropertiesChanged;

            this.propertyFactory = new PropertyFactory<TympanometryDetailViewModel>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, ear ?? this.widebandConfigurationHolder.Principal.Layout);
            this.propertyFactory.CreateProperty(ShowGradientPressurePropertyName, out this.showGradientPressureProperty, false);
            this.propertyFactory.CreateProperty(ShowGradientVolumePropertyName, out this.showGradientVolumeProperty, false);
            this.propertyFactory.CreateProperty(ShowGradientLabelPropertyName, out this.showGradientLabelProperty, false);
            this.propertyFactory.CreateProperty(ShowTypeColumnPropertyName, out this.showTypeColumnProperty, true);
            this.propertyFactory.CreateProperty(ShowShiftColumnPropertyName, out this.showShiftColumnProperty, false);
            this.propertyFactory.CreateProperty(ShowSweepRateColumnPropertyName, out this.showSweepRateColumnProperty, true);
            this.propertyFactory.CreateProperty(TypeColumnWidthPropertyName, out this.typeColumnWidthProperty, ColumnDisplayMinWidth);
            this.propertyFactory.CreateProperty(ShiftColumnWidthPropertyName, out this.shiftColumnWidthProperty, ColumnDisplayMinWidth);
            this.propertyFactory.CreateProperty(SweepRateColumnWidthPropertyName, out this.sweepRateColumnWidthProperty, SweepRateColumnDisplayWidth);
            this.propertyFactory.CreateProperty(SweepRateColumnSpanCountPropertyName, out this.sweepRateColumnSpanCountProperty, SweepRateColumnSpanCountMax);
            this.propertyFactory.CreateProperty(SweepColumnRectangleRowSpanPropertyName, out this.sweepColumnRectangleRowSpanProperty, SweepColumnRectangleRowSpanMaxCount);
            this.propertyFactory.CreateProperty(Line1PropertyName, out this.line1Property);
            this.propertyFactory.CreateProperty(Line2PropertyName, out this.line2Property);
            this.propertyFactory.CreateProperty(Line3PropertyName, out this.line3Property);
            this.propertyFactory.CreateProperty(HideLine2PropertyName, out this.hideLine2Property, true);
            this.propertyFactory.CreateProperty(HideLine3PropertyName, out this.hideLine3Property, true);
            this.propertyFactory.CreateProperty(ImmittanceLabelPropertyName, out this.immittanceLabelProperty);
            this.propertyFactory.CreateProperty(VolumeLabelPropertyName, out this.volumeLabelProperty);
            this.propertyFactory.CreateProperty(
                LineHeightsPropertyName,
                out this.lineHeightsProperty,
                new ObservableCollection<GridLength>
                    {
                        new GridLength(LineHeightHidden), new GridLength(LineHeightHidden),
                        new GridLength(LineHeightHidden)
                    });
            this.propertyFactory.CreateProperty(SweepRatePropertyName, out this.sweepRateProperty);
            this.propertyFactory.CreateProperty(ShowImmittanceLegendPropertyName, out this.showImmittanceLegendProperty, false);
            this.propertyFactory.CreateProperty(ProbeToneStringsPropertyName, out this.probeToneStringProperty, string.Empty);
            this.propertyFactory.CreateProperty(ProbeToneStringsLine2PropertyName, out this.probeToneString2Property, string.Empty);
            this.propertyFactory.CreateProperty(ProbeToneStringsLine3PropertyName, out this.probeToneString3Property, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsPropertyName, out this.sweepRateStringProperty, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsLine2PropertyName, out this.sweepRateString2Property, string.Empty);
            this.propertyFactory.CreateProperty(SweepRateStringsLine3PropertyName, out this.sweepRateString3Property, string.Empty);
            this.propertyFactory.CreateProperty(Line2HasDataPropertyName, out this.line2HasDataProperty);
            this.propertyFactory.CreateProperty(Line3HasDataPropertyName, out this.line3HasDataProperty);

            this.linesProperty = new ObservableCollection<TympSummaryData>();

            this.FontSize = 9;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Reacts only to the layout property. It rewrites Ear and notifies the view, but it does
        /// not rebuild Lines or the labels.
        /// </summary>
        private void ConfigurationHolderOnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (object.Equals(e.PropertyName, TympanometryGraphConfiguration.TympanometryGraphLayoutPropertyName))
            {
                this.earProperty.Value = this.configurationHolder.Principal.Layout;
            }
        }

        /// <summary>
        /// Wideband counterpart of the layout handler; it copies the wideband layout into Ear when
        /// the layout property changes.
        /// </summary>
        private void WideBandConfigurationHolderOnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (object.Equals(e.PropertyName, WideBandGraphConfiguration.WideBandGraphLayoutPropertyName))
            {
                this.earProperty.Value = this.widebandConfigurationHolder.Principal.Layout;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the table from a screening test. It shows only the first row's height and
        /// leaves rows 1 and 2 collapsed whatever the line count. Column flags, widths, probe-tone
        /// and sweep-rate strings are left unchanged. When manualUpdateBaselineStatus is true, Noah
        /// sessions pass the opposite baseline status to each row.
        /// </summary>
        public void UpdateData(ScreeningTympanometry test, bool manualUpdateBaselineStatus = false)
        {
            this.linesProperty.Clear();
            this.LineHeights[0] = new GridLength(LineHeightNormal);
            this.LineHeights[1] = new GridLength(LineHeightHidden);
            this.LineHeights[2] = new GridLength(LineHeightHidden);

            if (test != null)
            {
                // A test with null Lines yields no rows, so the padding below supplies a single
                // placeholder.
                var testLines = test.Lines?.ToArray() ?? new DiagnosticLine[0];
                
                // Row numbers start at 1 and count up once per test line, so the rows are numbered
                // 1, 2, 3 in the order the test lists them.
                var i = 1;
                foreach (var testLine in testLines)
                {
                    var datum = new TympSummaryData(test.Ear, i++, test.EarCanalVolumeOrC1)
                                    {
                                        OriginatingDevice = test.OriginatingDevice,
                                        IsSessionFromNoah = this.IsSessionFromNoah
                                    };

                    // TympStar Pro devices let the row read everything it needs from the whole
                    // test.
                    if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) || object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2))
                    {
                        datum.Update(testLine, test);
                    }
                    else if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStar) || test.OriginatingDevice == null)
                    {
                        // TympStar data, or data with no device, is branched on the session's Noah
                        // origin. Noah rows receive a null device, while the other rows receive
                        // the test's device.
                        if (IsSessionFromNoah)
                        {
                            // Flips the baseline status passed as the seventh argument. For
                            // example, a test with BaselineStatus On is passed Off, and Off is
                            // passed On. A status that is neither On nor Off skips Update
                            // entirely, so the row keeps only its constructor values.
                            if (manualUpdateBaselineStatus)
                            {
                                if (object.Equals(test.BaselineStatus, OnOff.On))
                                {
                                    datum.Update(
                                        testLine,
                                        null,
                                        AdmittanceStatus.Y,
                                        test.BaselineStatus,
                                        test.ProbeTone,
                                        test.BaselineConfiguration,
                                        OnOff.Off,
                                        test.EarCanalVolumeOrC1);
                                }
                                else if (object.Equals(test.BaselineStatus, OnOff.Off))
                                {
                                    datum.Update(
                                        testLine,
                                        null,
                                        AdmittanceStatus.Y,
                                        test.BaselineStatus,
                                        test.ProbeTone,
                                        test.BaselineConfiguration,
                                        OnOff.On,
                                        test.EarCanalVolumeOrC1);
                                }
                            }
                            else
                            {
                                // Without the manual flag, the test's baseline status is passed in
                                // both baseline positions unchanged.
                                datum.Update(
                                    testLine,
                                    null,
                                    AdmittanceStatus.Y,
                                    test.BaselineStatus,
                                    test.ProbeTone,
                                    test.BaselineConfiguration,
                                    test.BaselineStatus,
                                    test.EarCanalVolumeOrC1);
                            }
                        }
                        else
                        {
                            // Same arguments as the Noah case with no manual flag, except that the
                            // originating device is passed instead of null.
                            datum.Update(testLine, test.OriginatingDevice, AdmittanceStatus.Y, test.BaselineStatus, test.ProbeTone, test.BaselineConfiguration, test.BaselineStatus, test.EarCanalVolumeOrC1);
                        }
                    }
                    else
                    {
                        // DiagnosticLine is a reference type, so this writes the test-level
                        // gradient status onto the test's own line object before the row reads it.
                        // Any other holder of that test sees the change.
                        testLine.GradientStatus = test.GradientStatus;
                        datum.Update(testLine, test.OriginatingDevice, manualUpdateBaselineStatus);
                    }

                    this.linesProperty.Add(datum);
                }
            }

            // show lines
            for (var count = this.linesProperty.Count; count < 1; count++)
            {
                // Pads only up to one row, so Line1 always has a row even when the test is null or
                // has no lines. The placeholder has no number or volume and takes its ear from the
                // test or, failing that, the current Ear.
                this.linesProperty.Add(new TympSummaryData(test?.Ear ?? this.Ear, null, null) { OriginatingDevice = test?.OriginatingDevice });
            }

            // Indexing element 0 cannot fail because of the padding above.
            this.line1Property.Value = this.linesProperty[0];

            // line 2:
            this.hideLine2Property.Value = true;
            // Both rows are hidden first and unhidden only when Lines has enough rows. Line2 and
            // Line3 keep whatever value they held before when they are not reassigned.
            this.hideLine3Property.Value = true;

            if (this.Lines.Count > 1)
            {
                this.line2Property.Value = this.linesProperty[1];
                this.hideLine2Property.Value = false;
            }

            // line 3
            if (this.Lines.Count > 2)
            {
                this.line3Property.Value = this.linesProperty[2];
                this.hideLine3Property.Value = false;
            }

            // changes gradient settings
            this.showGradientPressureProperty.Value = false;
            // All gradient flags are reset so that only the branches below decide what shows.
            // Devices not handled below keep all three flags false.
            this.showGradientVolumeProperty.Value = false;
            this.showGradientLabelProperty.Value = false;

            if (test != null)
            {
                // tymp star
                if (test.OriginatingDevice == null)
                {
                    // Check first, which gradient is enabled in lines
                    var line1Gradient = this.Lines[0].GradientStatus;

                    // RatioMl shows the volume gradient; TympWithDaPa or Off shows the pressure
                    // gradient. Any other status leaves both false, which then makes the label
                    // false.
                    if (object.Equals(line1Gradient, GradientStatus.RatioMl))
                    {
                        this.showGradientVolumeProperty.Value = true;
                        this.showGradientPressureProperty.Value = false;
                    }
                    else if (object.Equals(line1Gradient, GradientStatus.TympWithDaPa) || object.Equals(line1Gradient, GradientStatus.Off))
                    {
                        this.showGradientPressureProperty.Value = true;
                        this.showGradientVolumeProperty.Value = false;
                    }

                    // The label is shown whenever either gradient is shown.
                    this.showGradientLabelProperty.Value = this.ShowGradientPressure || this.ShowGradientVolume;
                }

                // tymp star pro & TympStarPro2
                else if (test.OriginatingDevice.Equals(TympanometerTypes.TympStarPro) || test.OriginatingDevice.Equals(TympanometerTypes.TympStarPro2))
                {
                    // At 226 Hz the first row's gradient status decides, as in the branch above.
                    // Any other probe tone shows the pressure gradient.
                    if (object.Equals(test.ProbeTone, ProbeTone.Hz226) && this.linesProperty.Any())
                    {
                        // Check first, which gradient is enabled in lines
                        var line1Gradient = this.Lines[0].GradientStatus;
                        if (object.Equals(line1Gradient, GradientStatus.RatioMl))
                        {
                            this.showGradientVolumeProperty.Value = true;
                            this.showGradientPressureProperty.Value = false;
                        }
                        else if (object.Equals(line1Gradient, GradientStatus.TympWithDaPa) || object.Equals(line1Gradient, GradientStatus.Off))
                        {
                            this.showGradientPressureProperty.Value = true;
                            this.showGradientVolumeProperty.Value = false;
                        }
                    }
                    else
                    {
                        this.showGradientPressureProperty.Value = true;
                        this.showGradientLabelProperty.Value = true;
                    }

                    // Recomputes the label from the two flags, overriding the assignment in the
                    // else branch; with pressure shown it stays true.
                    this.showGradientLabelProperty.Value = this.ShowGradientPressure || this.ShowGradientVolume;
                }
            }
            else
            {
                // default if no test is found:
                this.showGradientPressureProperty.Value = true;
                // With no test, the pressure gradient and its label are shown.
                this.showGradientLabelProperty.Value = this.ShowGradientPressure || this.ShowGradientVolume;
            }

            if (test != null)
            {
                // IXTADOR 39 labels depend on the probe tone: ml at 226 Hz, mmho otherwise. Devices
                // not listed below use the same rule.
                if (object.Equals(test.OriginatingDevice, TympanometerTypes.Norrinix))
                {
                    // For example, a Norrinix test at 226 Hz gets the ml unit, and at any other
                    // probe tone it gets mmho.
                    this.immittanceLabelProperty.Value = object.Equals(test.ProbeTone, ProbeTone.Hz226) ? Unit.Ml.Value : Unit.Mmho.Value;
                }
                else if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) || object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2))
                {
                    // TympStar Pro devices always use mmho, whatever the probe tone.
                    this.immittanceLabelProperty.Value = Unit.Mmho.Value;
                }
                else if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStar) || object.Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    // TympStar and Allegro always use ml.
                    this.immittanceLabelProperty.Value = Unit.Ml.Value;
                }
                else
                {
                    this.immittanceLabelProperty.Value = object.Equals(test.ProbeTone, ProbeTone.Hz226) ? Unit.Ml.Value : Unit.Mmho.Value;
                }
            }
            else
            {
                // With no test, the header falls back to mmho.
                this.immittanceLabelProperty.Value = Unit.Mmho.Value;
            }

            if (test != null)
            {
                // Screening tests always pass the Y admittance status, because the screening
                // test's own admittance status is never read here.
                this.UpdateVolumeLabel(
                    test.OriginatingDevice,
                    test.ProbeTone,
                    test.BaselineStatus,
                    AdmittanceStatus.Y);
            }
            else
            {
                // With no test, all four inputs are null, and the label text comes from whatever
                // GetEarCanalVolumeOrC1Label returns for that case.
                this.UpdateVolumeLabel(null, null, null, null);
            }

            if (test != null)
            {
                // Taken from the first line's pressure rate, and null when the test has no lines.
                // A null test leaves the previous SweepRate in place.
                this.sweepRateProperty.Value = test.Lines?.FirstOrDefault()?.PressureRate;
            }
        }

        /// <summary>
        /// A test with no originating device is treated as Noah data. The test must be non-null.
        /// </summary>
        private static bool DataIsFromNoah(IDiagnosticTympanometry<DiagnosticLine> test)
        {
            return test.OriginatingDevice == null;
        }

        /// <summary>
        /// All label logic lives in Tympanometry.GetEarCanalVolumeOrC1Label. This method only
        /// stores its result so the view is notified.
        /// </summary>
        private void UpdateVolumeLabel(TympanometerTypes originatingDevice = null, ProbeTone probeTone = null, OnOff baselineStatus = null, AdmittanceStatus admittanceStatus = null)
        {
            this.volumeLabelProperty.Value = Tympanometry.GetEarCanalVolumeOrC1Label(
                originatingDevice,
                probeTone,
                baselineStatus,
                admittanceStatus);
        }

        /// <summary>
        /// Handlers are detached before their holders are disposed. The rows are disposed before
        /// Lines is cleared. The factory is disposed before the base class.
        /// </summary>
        public override void Dispose()
        {
            if (this.configurationHolder != null)
            {
                this.configurationHolder.PrincipalsPropertiesChanged -= this.ConfigurationHolderOnPrincipalsPropertiesChanged;
                this.configurationHolder.Dispose();
            }

            if (this.widebandConfigurationHolder != null)
            {
                this.widebandConfigurationHolder.PrincipalsPropertiesChanged -= this.WideBandConfigurationHolderOnPrincipalsPropertiesChanged;
                this.widebandConfigurationHolder.Dispose();
            }

            if (this.linesProperty != null && this.linesProperty.Count > 0)
            {
                // Iterates over a copy, so the loop is not affected if disposing a row changes the
                // collection.
                foreach (var line in this.linesProperty.ToList())
                {
                    line.Dispose();
                }

                this.linesProperty.Clear();
            }

            this.propertyFactory.Dispose();
            base.Dispose();
        }

        // Display gradient always regardless of the setting
        public void DisplayGradientColumn(bool value)
        {
            // Sets all three gradient flags together, overriding what UpdateData chose. The next
            // UpdateData call resets them again.
            this.showGradientLabelProperty.Value = value;
            this.showGradientPressureProperty.Value = value;
            this.showGradientVolumeProperty.Value = value;
        }

        /// <summary>
        /// Rebuilds the table from a diagnostic test and also applies the caller's column and
        /// row-count choices. It always ends with three rows in Lines and sets the probe-tone and
        /// sweep-rate strings per line. A null test gives three placeholders, mmho labels, the
        /// pressure gradient shown, and no legend.
        /// </summary>
        public void UpdateData(IDiagnosticTympanometry<DiagnosticLine> test, int displayRowCount = 3, bool showTypeColumn = true, bool showShiftColumn = false, bool showSweepRateColumn = true)
        {
            this.ShowTypeColumn = showTypeColumn;
            // The Show flags go through the public setters, while the widths go straight to their
            // Properties; both raise notifications.
            this.typeColumnWidthProperty.Value = showTypeColumn ? ColumnDisplayMinWidth : ColumnHideMinWidth;
            
            this.ShowShiftColumn = showShiftColumn;
            this.shiftColumnWidthProperty.Value = showShiftColumn ? ColumnDisplayMinWidth : ColumnHideMinWidth;

            this.ShowSweepRateColumn = showSweepRateColumn;
            this.sweepRateColumnWidthProperty.Value = showSweepRateColumn ? SweepRateColumnDisplayWidth : SweepRateColumnHideMinWidth;
            // The spans are set to their shown values first and lowered only when the sweep-rate
            // column is hidden. For example, showSweepRateColumn false gives width 40, span count
            // 0 and row span 2.
            this.sweepRateColumnSpanCountProperty.Value = SweepRateColumnSpanCountMax;
            this.sweepColumnRectangleRowSpanProperty.Value = SweepColumnRectangleRowSpanMaxCount;
            if (!showSweepRateColumn)
            {
                this.sweepRateColumnSpanCountProperty.Value = SweepRateColumnSpanCountMin;
                this.sweepColumnRectangleRowSpanProperty.Value = SweepColumnRectangleRowSpanMinCount;
            }

            this.linesProperty.Clear();
            
            // Row 0 is always shown. A displayRowCount of 1, 2 or 3 shows that many rows. Any
            // other value leaves rows 1 and 2 at the heights they had before this call.
            this.LineHeights[0] = new GridLength(LineHeightNormal);

            if (displayRowCount == 1)
            {
                this.LineHeights[1] = new GridLength(LineHeightHidden);
                this.LineHeights[2] = new GridLength(LineHeightHidden);
            }

            if (displayRowCount == 2)
            {
                this.LineHeights[1] = new GridLength(LineHeightNormal);
                this.LineHeights[2] = new GridLength(LineHeightHidden);
            }

            if (displayRowCount == 3)
            {
                this.LineHeights[1] = new GridLength(LineHeightNormal);
                this.LineHeights[2] = new GridLength(LineHeightNormal);
            }

            if (test != null)
            {
                var testLines = test.Lines?.ToArray() ?? new DiagnosticLine[0];
                // Sorting happens only when at least one line carries a real timestamp, and the
                // order comes from DiagnosticLine's own comparison. Array.Sort throws if the
                // elements cannot be compared.
                if (testLines.Any(x => !object.Equals(x.TestDateTime, DateTime.MinValue)))
                {
                    Array.Sort(testLines);
                }
                // i numbers the rows from 1. j and k build the shift label "j-k" for TympStar Pro
                // rows, where k cycles 2, 3, 1.
                var i = 1;
                var j = 1;
                var k = 2;
                foreach (var testLine in testLines)
                {
                    var datum = new TympSummaryData(test.Ear, i++, test.EarCanalVolumeOrC1)
                                    {
                                        OriginatingDevice = test.OriginatingDevice,
                                        IsSessionFromNoah = this.IsSessionFromNoah
                                    };

                    if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) || object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro2))
                    {
                        datum.Update(testLine, test);
                        // Traced from j=1 and k=2, the labels are "1-2", "2-3", "3-1", "4-2". k
                        // wraps to 1 right after it reaches 4. The counters advance only in this
                        // branch.
                        var etfShiftTym = $"{j++}-{k++}";
                        if (k > 3)
                        {
                            k = 1;
                        }

                        // The label is kept only when no shift entry on the line has a null
                        // pressure for the test's admittance status. EtfShifts must be non-null
                        // here.
                        if (!testLine.EtfShifts.Any(x => x.Pressure == null && object.Equals(x.Admittance, test.AdmittanceStatus)))
                        {
                            datum.EtfShiftTymp = etfShiftTym;
                        }
                    }
                    else if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStar) || object.Equals(test.OriginatingDevice, TympanometerTypes.Allegro) || test.OriginatingDevice == null)
                    {
                        // Unlike the screening overload, this passes the test's own admittance
                        // status and its original baseline status.
                        datum.Update(testLine, test.OriginatingDevice, test.AdmittanceStatus, test.BaselineStatus, test.ProbeTone, test.BaselineConfiguration, test.OrigBaselineStatus, test.EarCanalVolumeOrC1);
                    }
                    else
                    {
                        // All other devices get the short Update form with the flag fixed to
                        // false.
                        datum.Update(testLine, test.OriginatingDevice, false);
                    }

                    this.linesProperty.Add(datum);
                }

                // Bg admittance makes each row that holds data taller; row 0 grows even when the
                // test has no lines. For example, two lines set rows 0 and 1 to 38 and leave row 2
                // as displayRowCount set it.
                if (object.Equals(test.AdmittanceStatus, AdmittanceStatus.Bg))
                {
                    this.LineHeights[0] = new GridLength(LineHeightBg);

                    if (this.linesProperty.Count > 1)
                    {
                        this.LineHeights[1] = new GridLength(LineHeightBg);
                    }

                    if (this.linesProperty.Count > 2)
                    {
                        this.LineHeights[2] = new GridLength(LineHeightBg);
                    }
                }
            }

            // changes gradient settings
            this.showGradientPressureProperty.Value = false;
            // Reset before deciding. A non-null device outside the five listed below keeps all
            // three flags false.
            this.showGradientVolumeProperty.Value = false;
            this.showGradientLabelProperty.Value = false;

            if (test != null)
            {
                // Padding has not run yet, so Lines may be empty here. An empty list is treated as
                // Off, which shows the pressure gradient.
                if (DataIsFromNoah(test))
                {
                    // Check first, which gradient is enabled in lines
                    var line1Gradient = this.Lines.Count == 0 ? GradientStatus.Off : this.Lines[0].GradientStatus;

                    if (object.Equals(line1Gradient, GradientStatus.RatioMl))
                    {
                        this.showGradientVolumeProperty.Value = true;
                        this.showGradientPressureProperty.Value = false;
                    }
                    else if (object.Equals(line1Gradient, GradientStatus.TympWithDaPa) || object.Equals(line1Gradient, GradientStatus.Off))
                    {
                        this.showGradientPressureProperty.Value = true;
                        this.showGradientVolumeProperty.Value = false;
                    }

                    this.showGradientLabelProperty.Value = this.ShowGradientPressure || this.ShowGradientVolume;
                }
                else if (test.OriginatingDevice.Equals(TympanometerTypes.TympStarPro) || test.OriginatingDevice.Equals(TympanometerTypes.TympStarPro2) 
                         || test.OriginatingDevice.Equals(TympanometerTypes.TympStar) || test.OriginatingDevice.Equals(TympanometerTypes.Norrinix) || test.OriginatingDevice.Equals(TympanometerTypes.Allegro))
                {
                    // Multi-frequency tests show the gradient label but neither gradient value;
                    // the volume flag is already false from the reset.
                    if (test is MultiHzStandardTympanometry)
                    {
                        this.showGradientPressureProperty.Value = false;
                        this.showGradientLabelProperty.Value = true;
                    }
                    else if (object.Equals(test.ProbeTone, ProbeTone.Hz226) && object.Equals(test.AdmittanceStatus, AdmittanceStatus.Y) && this.linesProperty.Any())
                    {
                        // Check first, which gradient is enabled in lines
                        var line1Gradient = this.Lines[0].GradientStatus;
                        // Only a 226 Hz test with Y admittance uses the first row's gradient
                        // status, with the same mapping as the Noah branch.
                        if (object.Equals(line1Gradient, GradientStatus.RatioMl))
                        {
                            this.showGradientVolumeProperty.Value = true;
                            this.showGradientPressureProperty.Value = false;
                        }
                        else if (object.Equals(line1Gradient, GradientStatus.TympWithDaPa) || object.Equals(line1Gradient, GradientStatus.Off))
                        {
                            this.showGradientPressureProperty.Value = true;
                            this.showGradientVolumeProperty.Value = false;
                        }

                        this.showGradientLabelProperty.Value = this.ShowGradientPressure || this.ShowGradientVolume;
                    }
                    else
                    {
                        // Every other probe tone or admittance for these devices hides the
                        // gradient column entirely.
                        this.showGradientPressureProperty.Value = false;
                        this.showGradientLabelProperty.Value = false;
                    }
                }
            }

            // show lines
            for (var k = this.linesProperty.Count; k < 3; k++)
            {
                // Pads to three rows, so Lines always holds at least three entries after this
                // loop. The placeholders take their ear from the test or the current Ear.
                this.linesProperty.Add(new TympSummaryData(test?.Ear ?? this.Ear, null, null) { OriginatingDevice = test?.OriginatingDevice });
            }

            this.line1Property.Value = this.linesProperty[0];

            // line 2:
            this.hideLine2Property.Value = true;
            this.hideLine3Property.Value = true;

            // Because padding guarantees three non-null rows, both blocks always run and both
            // HasData flags end up true. They are written to the Property directly, so the
            // setter's string copying does not happen.
            if (this.Lines.Count > 1)
            {
                this.line2Property.Value = this.linesProperty[1];
                this.hideLine2Property.Value = false;

                this.line2HasDataProperty.Value = this.line2Property.Value != null;
            }

            // line 3
            if (this.Lines.Count > 2)
            {
                this.line3Property.Value = this.linesProperty[2];
                this.hideLine3Property.Value = false;

                this.line3HasDataProperty.Value = this.line3Property.Value != null;
            }

            // header labels
            if (test != null)
            {
                if (object.Equals(test.OriginatingDevice, TympanometerTypes.TympStar) || object.Equals(test.OriginatingDevice, TympanometerTypes.Norrinix) || object.Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    // TympStar, Norrinix and Allegro show the test's own unit, read through
                    // ObjectUtil.GetValue with ml supplied as the default. Other devices show
                    // mmho.
                    this.immittanceLabelProperty.Value = ObjectUtil.GetValue(test, x => x.Unit, Unit.Ml).Value;
                }
                else
                {
                    this.immittanceLabelProperty.Value = Unit.Mmho.Value;
                }
            }
            else
            {
                this.immittanceLabelProperty.Value = Unit.Mmho.Value;
            }

            if (test != null)
            {
                // Unlike the screening overload, this passes the test's own admittance status.
                this.UpdateVolumeLabel(
                    test.OriginatingDevice,
                    test.ProbeTone,
                    test.BaselineStatus,
                    test.AdmittanceStatus);
            }
            else
            {
                this.UpdateVolumeLabel(null, null, null, null);
            }
            // A null test sets SweepRate to null.
            this.sweepRateProperty.Value = test?.PressureRate;
            // Allegro tests, tests with no device, and a null test (whose device reads as null)
            // take the first line's numeric rate as text. Other devices use the pressure rate's
            // moniker without its unit.
            if (object.Equals(test?.OriginatingDevice, TympanometerTypes.Allegro) || test?.OriginatingDevice == null)
            {
                this.SweepRateString = test?.Lines?.FirstOrDefault()?.PressureRateValue.ToString();
            }
            else
            {
                this.SweepRateString = this.sweepRateProperty.Value?.GetMonikerWithoutUnit(this.sweepRateProperty.Value?.Moniker);
            }

            // Null when either the test or its Lines is null. The branches below compare this
            // count with 0 to 3.
            var testLineCount = test?.Lines?.Count();

            // No lines clears the probe-tone strings and the main sweep string.
            // SweepRateStringLine2 and SweepRateStringLine3 keep their earlier values.
            if (testLineCount == null || testLineCount == 0)
            {
                this.ProbeToneString = string.Empty;
                this.ProbeToneStringLine2 = string.Empty;
                this.ProbeToneStringLine3 = string.Empty;
                this.SweepRateString = string.Empty;
            }

            // One line clears the other rows' probe tones and recomputes SweepRateString with the
            // same device rule as above.
            if (testLineCount == 1)
            {
                this.ProbeToneStringLine2 = string.Empty;
                this.ProbeToneStringLine3 = string.Empty;
                if (test != null)
                {
                    if (object.Equals(test.OriginatingDevice, TympanometerTypes.Allegro) || test.OriginatingDevice == null)
                    {
                        this.SweepRateString = test.Lines?.ToList()?[0]?.PressureRateValue.ToString();
                    }
                    else
                    {
                        this.SweepRateString = this.sweepRateProperty.Value?.GetMonikerWithoutUnit(this.sweepRateProperty.Value?.Moniker);
                    }
                }
            }

            // Two lines copy the shared strings into row 2 and clear row 3. More than three lines
            // changes none of the per-line strings.
            if (testLineCount == 2)
            {
                this.ProbeToneStringLine2 = this.ProbeToneString;
                this.ProbeToneStringLine3 = string.Empty;
                this.SweepRateStringLine2 = this.sweepRateStringProperty.Value;
                this.SweepRateStringLine3 = string.Empty;
            }

            // Three lines copy the shared probe-tone and sweep-rate strings into both rows 2 and
            // 3.
            if (testLineCount == 3)
            {
                this.ProbeToneStringLine2 = this.ProbeToneString;
                this.ProbeToneStringLine3 = this.ProbeToneString;
                this.SweepRateStringLine2 = this.sweepRateStringProperty.Value;
                this.SweepRateStringLine3 = this.sweepRateStringProperty.Value;
            }

            // The legend is shown only for Bg admittance. A null test or a null status gives
            // false.
            this.showImmittanceLegendProperty.Value = test?.AdmittanceStatus?.Equals(AdmittanceStatus.Bg) ?? false;
        }
    }
}
