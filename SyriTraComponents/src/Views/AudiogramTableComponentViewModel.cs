/*
 * Drives an audiogram table in a report: it holds the table view model of pure-tone points plus
 * the header strings and show flags the view binds to. The constructor hooks four configuration
 * properties (Layout, TransducerType, MeasurementType, FrequencyCategory) and four table option
 * toggles, then builds the table and derives the header values. GetFineResolutionDataPoints
 * narrows the session's pure-tone tests to one ear and measurement type, and GetTransducerName
 * reads the built list, so the table must exist before the transducer name is derived. Layout,
 * transducer and measurement changes rebuild the table, while the other handlers only copy values
 * across.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
using EvnoVik;

namespace ValbeLia.SyriTra.Views
{
    public class AudiogramTableComponentViewModel : ReportComponentViewModel
    {
        private readonly PrincipalHolder<AudiogramTableConfiguration> configurationHolder;
        private readonly IDataProvider dataProvider;
        private readonly bool designMode;
        private bool showTransducer;
        private bool showMeasurementType;
        private bool showFrequencyRange;
        private FineResolutionTableViewModel fineResolutionTableViewModel;
        private string transducerName;
        private string measurementType;
        private string frequencyRangeName;


        public AudiogramTableComponentViewModel(
            AudiogramTableConfiguration configuration,
            IDataProvider dataProvider)
        {
            // Both arguments go through VerifyMandatoryArgument before anything else reads them.
            this.dataProvider = dataProvider.VerifyMandatoryArgument("dataProvider");
            this.designMode = this.dataProvider.IsDesignTime;
            this.configurationHolder = new PrincipalHolder<AudiogramTableConfiguration>(configuration.VerifyMandatoryArgument("configuration"));
            // Each Add ties a configuration property, named by the lambda, to the handler that
            // refreshes the parts of this view model that depend on it.
            this.configurationHolder.Add(
                (Expression<Func<AudiogramTableConfiguration, object>>)(p => p.Layout),
                this.LayoutChangedEventHandler);

            this.configurationHolder.Add(
                (Expression<Func<AudiogramTableConfiguration, object>>)(p => p.TransducerType),
                this.TransducerTypeChangedEventHandler);
            this.configurationHolder.Add(
                (Expression<Func<AudiogramTableConfiguration, object>>)(p => p.MeasurementType),
                this.MeasurementTypeChangedEventHandler);

            this.configurationHolder.Add(
                (Expression<Func<AudiogramTableConfiguration, object>>)(p => p.FrequencyCategory),
                this.FrequencyRangeChangedEventHandler);

            // The show options are separate objects with their own PropertyChanged events, so they
            // are subscribed one by one here and detached the same way in Dispose.
            this.configurationHolder.Principal.AudiogramTableOptions.ShowTransducer.PropertyChanged
                += this.ShowTransducerChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowMeasurementType.PropertyChanged
                += this.ShowMeasurementTypeChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowMaskingColumn.PropertyChanged
                += this.ShowMaskingColumnChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowFrequencyRange.PropertyChanged
                += this.ShowFrequencyRangeChanged;
            // Order matters: the table is built first because GetTransducerName reads its
            // FineResolutionList, and with no table yet it would fall back to the configured
            // transducer name.
            this.FineResolutionTableViewModel = this.CreateFineResolutionViewModel();
            this.TransducerName = GetTransducerName();
            // Here the measurement type text comes from ToMeasurementType().ToString(), while the
            // measurement type handler takes LinguaFranca.
            this.MeasurementType = configuration.MeasurementType.ToMeasurementType().ToString();
            this.FrequencyRangeName = configuration.FrequencyCategory.LinguaFranca;
            this.ShowMeasurementType = configuration.AudiogramTableOptions.ShowMeasurementType.IsSelected;
            this.ShowTransducer = configuration.AudiogramTableOptions.ShowTransducer.IsSelected;
            this.ShowFrequencyRange = configuration.AudiogramTableOptions.ShowFrequencyRange.IsSelected;
        }

        /// <summary>
        /// Each rebuild assigns a new table instance here through SetProperty rather than changing
        /// the old one.
        /// </summary>
        public FineResolutionTableViewModel FineResolutionTableViewModel
        {
            get { return this.fineResolutionTableViewModel; }
            private set { this.SetProperty(ref this.fineResolutionTableViewModel, value); }
        }
        
        public string TransducerName
        {
            get { return this.transducerName; }
            private set { this.SetProperty(ref this.transducerName, value); }
        }
        
        public string MeasurementType
        {
            get { return this.measurementType; }
            private set { this.SetProperty(ref this.measurementType, value); }
        }
        
        public string FrequencyRangeName
        {
            get { return this.frequencyRangeName; }
            private set { this.SetProperty(ref this.frequencyRangeName, value); }
        }

        public bool ShowTransducer
        {
            get
            {
                return this.showTransducer;
            }

            set
            {
                this.SetProperty(ref this.showTransducer, value);
            }
        }

        public bool ShowMeasurementType
        {
            get
            {
                return this.showMeasurementType;
            }

            set
            {
                this.SetProperty(ref this.showMeasurementType, value);
            }
        }

        public bool ShowFrequencyRange
        {
            get
            {
                return this.showFrequencyRange;
            }

            set
            {
                this.SetProperty(ref this.showFrequencyRange, value);
            }
        }
        
        /// <summary>
        /// Builds a new table for the current layout, fills it with points from the data provider
        /// and applies the masking column option.
        /// </summary>
        private FineResolutionTableViewModel CreateFineResolutionViewModel()
        {
            var configuration = this.configurationHolder.Principal;
            var fineResolutionViewModel = new FineResolutionTableViewModel(configuration.Layout, 0)
            {
                ShowMaskingThreshold = configuration.AudiogramTableOptions.ShowMaskingColumn.IsSelected
            };

            UpdateData(this.dataProvider, fineResolutionViewModel, this.configurationHolder.Principal);

            // The masking option is applied again once the list is assigned, so the returned table
            // carries the current option value after the list is in place.
            fineResolutionViewModel.ShowMaskingThreshold =
                this.configurationHolder.Principal.AudiogramTableOptions.ShowMaskingColumn.IsSelected;
            return fineResolutionViewModel;
        }
    
        private static void UpdateData(IDataProvider dataProvider, FineResolutionTableViewModel tableViewModel, IAudiogramTableConfiguration configuration)
        {
            List<FineResolutionDataPoint> pointList = GetFineResolutionDataPoints(dataProvider, configuration);

            tableViewModel.FineResolutionList = pointList;
        }

        /// <summary>
        /// Public and static, so the point list can be computed from any provider and configuration
        /// without a component instance. It returns an empty list, not null, when the session or
        /// any link down to the pure-tone tests is missing.
        /// </summary>
        public static List<FineResolutionDataPoint> GetFineResolutionDataPoints(IDataProvider dataProvider, IAudiogramTableConfiguration config)
        {
            var pointList = new List<FineResolutionDataPoint>();

            AudSession session = dataProvider.Session?.SpiritIIAudData?.DeviceAudSession;
            var dataPointList = session?.AudData?.PureToneData?.PureToneTest;
            if (dataPointList == null)
            {
                return pointList;
            }

            // Keeps tests whose mapped measurement type equals the configured one, flattens their
            // tone points, and then keeps only the points for the ear given by the layout.
            var points = dataPointList
                .Where(x => x.TestType.ToMeasurementType().Equals(config.MeasurementType.ToMeasurementType()))
                .SelectMany(x => x.AudTonePoint)
                .Where(x => x.Wrapper.Condition.EarSide == config.Layout.ToShelbyEarSide());
            
            // Only the hearing level table is narrowed to the configured transducer, and other
            // measurement types keep every conduction type. Both branches sort by
            // StimulusFrequency: points at 4000, 500 and 1000 come out as 500, 1000, 4000, and
            // OrderBy keeps source order for equal frequencies.
            if (config.MeasurementType.Equals(AudiogramTableTests.HearingLevel))
            {
               pointList =
                        points
                            .Where(x => x.ConductionType.ToTransducerTypes().Equals(config.TransducerType))
                            .OrderBy(x => x.StimulusFrequency)
                            .Select(x => new FineResolutionDataPoint(x, x.GetTransducerName(session)))
                            .ToList();
            }
            else
            {
                pointList =
                        points
                            .OrderBy(x => x.StimulusFrequency)
                            .Select(x => new FineResolutionDataPoint(x, x.GetTransducerName(session)))
                            .ToList();
            }

            return pointList;
        }

        /// <summary>
        /// Layout selects the ear, so a new table is built from scratch.
        /// </summary>
        private void LayoutChangedEventHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.FineResolutionTableViewModel = this.CreateFineResolutionViewModel();
        }

        /// <summary>
        /// After the rebuild the transducer name is taken straight from the configured value rather
        /// than from the rebuilt list.
        /// </summary>
        private void TransducerTypeChangedEventHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.FineResolutionTableViewModel = this.CreateFineResolutionViewModel();
            this.TransducerName = this.configurationHolder.Principal.TransducerType.LinguaFranca;
        }

        /// <summary>
        /// The rebuild comes first because GetTransducerName reads the new table's list; it returns
        /// an empty string when the new type is not hearing level.
        /// </summary>
        private void MeasurementTypeChangedEventHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.FineResolutionTableViewModel = this.CreateFineResolutionViewModel();
            this.TransducerName = GetTransducerName();
            this.MeasurementType = this.configurationHolder.Principal.MeasurementType.LinguaFranca;
        }

        /// <summary>
        /// Frequency range only changes the header text, so the table is not rebuilt.
        /// </summary>
        private void FrequencyRangeChangedEventHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.FrequencyRangeName = this.configurationHolder.Principal.FrequencyCategory.LinguaFranca;
        }

        private void ShowMeasurementTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ShowMeasurementType = this.configurationHolder.Principal.AudiogramTableOptions.ShowMeasurementType
                .IsSelected;
        }

        private void ShowTransducerChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ShowTransducer = this.configurationHolder.Principal.AudiogramTableOptions.ShowTransducer.IsSelected;
        }

        /// <summary>
        /// Applied to the current table in place, and a later rebuild reads the option again in
        /// CreateFineResolutionViewModel.
        /// </summary>
        private void ShowMaskingColumnChanged(object sender, PropertyChangedEventArgs e)
        {
            this.FineResolutionTableViewModel.ShowMaskingThreshold =
                this.configurationHolder.Principal.AudiogramTableOptions.ShowMaskingColumn.IsSelected;
        }

        private void ShowFrequencyRangeChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ShowFrequencyRange = this.configurationHolder.Principal.AudiogramTableOptions.ShowFrequencyRange
                .IsSelected;
        }

        /// <summary>
        /// Returns an empty string for any measurement type other than hearing level. Otherwise it
        /// takes the last point in the frequency-sorted list that has a non-empty transducer, which
        /// is the highest-frequency one, and maps it to a short label through the checks below;
        /// with no such point it falls back to the configured transducer name.
        /// </summary>
        private string GetTransducerName()
        {
            if (!Equals(this.configurationHolder.Principal.MeasurementType, AudiogramTableTests.HearingLevel))
            {
                return string.Empty;
            }

            FineResolutionDataPoint fineResolutionDataPoint =
                this.FineResolutionTableViewModel?.FineResolutionList?.FindLast(
                    x => !string.IsNullOrEmpty(x.Transducer));

            if (fineResolutionDataPoint == null)
            {
                return this.configurationHolder.Principal.TransducerType.LinguaFranca;
            }

            // The first match wins. For example, a transducer of "TDH50 Phones" lowercases to
            // "tdh50 phones", fails the earlier checks and returns "TDH50"; a name matching none
            // of the checks is returned unchanged.
            if (fineResolutionDataPoint.Transducer.ToLower().Contains("ear3a"))
            {
                return "EAR3A";
            }

            // Unlike the lowercase substring checks around it, this one is case-sensitive and
            // needs the exact whole string.
            if (fineResolutionDataPoint.Transducer.Equals("FreeFieldLine"))
            {
                return "Free Field";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("b71"))
            {
                return "B71";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("b81"))
            {
                return "B81";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("tdh50"))
            {
                return "TDH50";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("ip30"))
            {
                return "IP30";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("hda200"))
            {
                return "HDA200";
            }

            if (fineResolutionDataPoint.Transducer.ToLower().Contains("hda300"))
            {
                return "HDA300";
            }

            return fineResolutionDataPoint.Transducer;
        }

        /// <summary>
        /// Outside design time the configuration itself is disposed last, after the option handlers
        /// are detached.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.configurationHolder.Dispose();
            this.FineResolutionTableViewModel?.Dispose();

            this.configurationHolder.Principal.AudiogramTableOptions.ShowTransducer.PropertyChanged
                -= this.ShowTransducerChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowMeasurementType.PropertyChanged
                -= this.ShowMeasurementTypeChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowMaskingColumn.PropertyChanged
                -= this.ShowMaskingColumnChanged;
            this.configurationHolder.Principal.AudiogramTableOptions.ShowFrequencyRange.PropertyChanged
                -= this.ShowFrequencyRangeChanged;
            if (!this.designMode)
            {
                this.configurationHolder.Principal?.Dispose();
            }
        }
    }
}
