using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration
{
    /// <summary>
    /// The five show/hide choices for the OAE display. Each is an Option whose IsSelected controls
    /// that part, and Options exposes all five as one list in a fixed order.
    /// </summary>
    public class OaeGraphOptions : OptionsBase, IOaeGraphOptions
    {

        #region Globals

        #region Property Names
        
        /// <summary>
        /// Name used for ValueGraph PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string ValueChartPropertyName = "ValueGraph";

        /// <summary>
        /// Name used for NormData PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string NormDataPropertyName = "NormData";
        
        /// <summary>
        /// Name used for BarChart PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string BarChartPropertyName = "BarChart";
        
        /// <summary>
        /// Name used for DataTable PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string DataTablePropertyName = "DataTable";
        
        /// <summary>
        /// Name used for ChartLegend PropertyChanged events.  Leave in place even if you don't intend on using the event.
        /// </summary>
        public static readonly string ChartLegendPropertyName = "ChartLegend";
        
        #endregion

        #region Data Members
        private const string VersionValue = "1.0";
        public const string Moniker = "OaeGraphOptions";
        public const string NormDataMoniker = "NormData";
        public const string ValueGraphMoniker = "ValueGraph";
        public const string BarChartMoniker = "BarChart";
        public const string DataTableMoniker = "DataTable";
        public const string ChartLegendMoniker = "ChartLegend";
        #endregion

        #region Support Data Members

        private Property<Option> valueChartProperty;
        private Property<Option> normDataProperty;
        private Property<Option> barChartProperty;
        private Property<Option> dataTableProperty;
        private Property<Option> chartLegendProperty;

        // The property factory is required to manage Property changes in OptionsBase.
        private PropertyFactory<Option> propertyFactory;
        private List<Option> options;
        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OaeGraphOptions class to default values.
        /// </summary>
        public OaeGraphOptions()
        {
            CtorHelper(new DelegateValueChooser<IOaeGraphOptions>(new Initializer()));
        }

        /// <summary>
        /// Initializes a new instance of the OaeGraphOptions class from an existing object source.
        /// </summary>
        /// <param name="other">
        /// An instance which implements IOaeGraphOptions from which
        /// to copy property values. 
        /// </param>
        public OaeGraphOptions(IOaeGraphOptions other)
        {
            CtorHelper(new DelegateValueChooser<IOaeGraphOptions>(other));
        }

        /// <summary>
        /// Initializes a new instance of the OaeGraphOptions class from an object
        /// source that was deserialized.
        /// </summary>
        /// <param name="objectSource">Serialized object from which to initialize properties.</param>
        public OaeGraphOptions(IObjectSource objectSource)
        {
            CtorHelper(new OaeGraphOptionsDeserializerValueChooser(objectSource));
        }

        /// <summary>
        /// Common constructor code.
        /// </summary>
        /// <param name="initialValueChooser">Supplies initial property values.</param>
        void CtorHelper(IValueChooser<IOaeGraphOptions> initialValueChooser)
        {
            //Creates and initializes both the actual property objects and the
            //UserSettingProperty objects.
            propertyFactory = new PropertyFactory<Option>((sender, args) => base.RaisePropertyChangedEvent(args.PropertyName));

            // The Option type is passed explicitly so the stored value can be read back as an
            // Option.
            propertyFactory.CreateProperty(ValueChartPropertyName,
                                        out valueChartProperty,
                                        initialValueChooser.ChooseSerializable(
                                        x => x.ValueGraph,
                                            TypeUtil.GetType<Option>(() => ValueGraph)));

            propertyFactory.CreateProperty(NormDataPropertyName,
                                        out normDataProperty,
                                        initialValueChooser.ChooseSerializable(
                                            x => x.NormData,
                                            TypeUtil.GetType<Option>(() => NormData)));

            propertyFactory.CreateProperty(BarChartPropertyName,
                                        out barChartProperty,
                                        initialValueChooser.ChooseSerializable(
                                            x => x.BarChart,
                                            TypeUtil.GetType<Option>(() => BarChart)));

            propertyFactory.CreateProperty(DataTablePropertyName,
                                        out dataTableProperty,
                                        initialValueChooser.ChooseSerializable(
                                            x => x.DataTable,
                                            TypeUtil.GetType<Option>(() => DataTable)));

            propertyFactory.CreateProperty(ChartLegendPropertyName,
                                        out chartLegendProperty,
                                        initialValueChooser.ChooseSerializable(
                                            x => x.ChartLegend,
                                            TypeUtil.GetType<Option>(() => ChartLegend)));


            // This runs after all five properties exist and before the list below is built, so the
            // list never holds null. A default-constructed instance starts with every option null,
            // so all its defaults come from here.
            CheckMissingOptions();

            // This order, with ChartLegend ahead of DataTable, is the order that Options returns
            // and Reconcile walks. The list holds the Option objects present now, so assigning a
            // different Option to a property later does not change what Options or Reconcile see.
            options = new List<Option>()
                {
                    ValueGraph,
                    NormData,
                    BarChart,
                    ChartLegend,
                    DataTable
                };
        }

        /// <summary>
        /// A class for translating old Option names into the new ones.  It is handy for
        /// the sole purpose of pushing old settings files into new UserSettings
        /// files.  Older files store the value graph option under a misspelled name.
        /// This class handles that change.
        /// </summary>
        private class OaeGraphOptionsDeserializerValueChooser : DeserializerValueChooser<IOaeGraphOptions>
        {
            /// <summary>
            /// Older files store the value graph option under this misspelled name.
            /// </summary>
            private const string OldValueGraphMoniker = "ValueGrahp";

            public OaeGraphOptionsDeserializerValueChooser(IObjectSource objectSource) : base(objectSource)
            {
            }

            /// <summary>
            /// Each name is looked up through FindName. If the value graph is not found under its
            /// current name, the old name is tried next. If neither is present, the result stays
            /// null and CheckMissingOptions supplies the default.
            /// </summary>
            public override Func<string, TResult> ChooseSerializable<TResult>(
                    Func<IOaeGraphOptions, TResult> f,
                    Type t)
            {
                return name =>
                {
                    TResult result;
                    objectSource.ChooseSerializable(
                                     FindName(name),
                                     t,
                                     out result);

                    if (name == OaeGraphOptions.ValueGraphMoniker && result == null)
                    {
                        objectSource.ChooseSerializable(
                                      FindName(OldValueGraphMoniker),
                                      t,
                                      out result);
                    }
                    return result;
                };
            }
        }

        #endregion
        #region Property Support
        /// <summary>
        /// Gets or sets the Valuegraph property.  Changes to that property's value raise the PropertyChanged event.
        /// <value>Option specifying whether to show or hide the value graph on the OAE Display</value>
        /// </summary>
        public Option ValueGraph
        {
            get { return valueChartProperty.Value; }
            set { valueChartProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the NormData property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Option specifying whether to show or hide the normative data on the OAE Display</value>
        /// </summary>
        public Option NormData
        {
            get { return normDataProperty.Value; }
            set { normDataProperty.Value = value; }
        }
        
        /// <summary>
        /// Gets or sets the BarChart property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Option specifying whether to show or hide the bar chart on the OAE Display</value>
        /// </summary>
        public Option BarChart
        {
            get { return barChartProperty.Value; }
            set { barChartProperty.Value = value; }
        }
        
        /// <summary>
        /// Gets or sets the DataTable property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Option specifying whether to show or hide the data table on the OAE Display</value>
        /// </summary>
        public Option DataTable
        {
            get { return dataTableProperty.Value; }
            set { dataTableProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the ChartLegend property. Changes to that property's value raise the PropertyChanged event.
        /// <value>Option specifying whether to show or hide the chart legend on the OAE Display</value>
        /// </summary>
        public Option ChartLegend
        {
            get { return chartLegendProperty.Value; }
            set { chartLegendProperty.Value = value; }
        }
        #endregion

        #region OptionsBase Overrides

        /// <summary>
        /// Returns the collection of options.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        /// <summary>
        /// Varifies the configuration items match the desired options.
        /// <param name="desiredOptions">The collection of options.</param>
        /// </summary>
        public override void Reconcile(IEnumerable<Option> desiredOptions)
        {
            // Options are matched by Label, not Name, so both sets must use the same label text.
            // Every option whose label is absent from desiredOptions is deselected, and duplicates
            // make no difference. For example, if desiredOptions holds only the bar chart's label,
            // BarChart becomes selected and the other four are deselected. The list is built once,
            // so desiredOptions is enumerated a single time.
            var selected = desiredOptions.ToList();

            options.ForEach(op => op.IsSelected = selected.Any(s => s.Label == op.Label));
        }

        /// <summary>
        /// Cleans up the configuration items .
        /// </summary>
        public override void Dispose()
        {
            // Base cleanup runs before the factory is disposed. The list is cleared last, so
            // Options is empty afterwards.
            base.Dispose();
            propertyFactory.Dispose();
            options.Clear();
        }

        /// <summary>
        /// Sets the labels of all the pertinent configuration items.
        /// </summary>
        protected override void SetOptionLabels()
        {
            // Only options that are still null get new Options with the current resource labels.
            // Existing Options keep the labels they already hold.
            CheckMissingOptions();
            SetOptionTooltips();
        }

        /// <summary>
        /// Sets the tooltip strings for each option
        /// </summary>
        protected override void SetOptionTooltips()
        {
            ValueGraph.ToolTip = ValueGraph.Label;
            NormData.ToolTip = NormData.Label;
            BarChart.ToolTip = BarChart.Label;
            DataTable.ToolTip = DataTable.Label;
        }

        /// <summary>
        /// Checks for missing options.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            // Every part is shown by default except NormData. Each Name takes its moniker
            // constant.
            ValueGraph = ValueGraph ?? new Option
            {
                IsSelected = true,
                Name = ValueGraphMoniker,
                Label = Resources.ValueGraphPhrase,
            };

            NormData = NormData ?? new Option
            {
                IsSelected = false,
                Name = NormDataMoniker,
                Label = Resources.NormDataPhrase,
            };

            BarChart = BarChart ?? new Option
            {
                IsSelected = true,
                Name = BarChartMoniker,
                Label = Resources.BarChartPhrase,
            };

            DataTable = DataTable ?? new Option
            {
                IsSelected = true,
                Name = DataTableMoniker,
                Label = Resources.DataTablePhrase,
            };

            ChartLegend = ChartLegend ?? new Option
            {
                IsSelected = true,
                Name = ChartLegendMoniker,
                Label = Resources.ChartLegendPhrase,
            };
        }
        #endregion

        #region Nested Class: Initializer
        /// <summary>
        /// Every option is left null, so a default-constructed OaeGraphOptions gets all its values
        /// from CheckMissingOptions.
        /// </summary>
        private class Initializer : IOaeGraphOptions
        {
            #region IOaeGraphOptions Members
            public Option ValueGraph { get; set; }

            public Option NormData { get; set; }

            public Option BarChart { get; set; }

            public Option DataTable { get; set; }

            public Option ChartLegend { get; set; }
            #endregion
        }
        #endregion
    }
}
