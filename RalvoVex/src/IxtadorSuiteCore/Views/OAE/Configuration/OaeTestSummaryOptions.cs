/*
 * Holds the eight ordered options of an OAE test summary, each stored in a property made by one
 * PropertyFactory whose callback re-raises PropertyChanged under that property's name. The three
 * constructors differ only in where starting values come from: an all-null Initializer, another
 * instance, or a deserialized object source. CtorHelper creates the properties, fills any null
 * option with a selected default at a fixed position, builds the options list, and seeds
 * SelectedItems with the selected options sorted by Position. Reconcile refills that same
 * SelectedItems collection, and Dispose releases the factory and every option.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

// ReSharper disable once CheckNamespace
namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration {
    public class OaeTestSummaryOptions : OrderedOptionsBase, IOaeTestSummaryOptions {
        private const string VersionValue = "1.0";
        public const string Moniker = "OaeTestSummaryOptions";
        /// <summary>
        /// These monikers are given to the default OrderedOption instances created in
        /// CheckMissingOptions; SelectedItemsMoniker is the name raised after Reconcile.
        /// </summary>
        public const string EarMoniker = "Ear";
        public const string ProtocolMoniker = "Protocol";
        public const string AvgTimeMoniker = "AvgTime";
        public const string ResultMoniker = "Result";
        public const string ProbeSerialMoniker = "ProbeSerial";
        public const string PassFrequenciesMoniker = "PassFrequencies";
        public const string MinAmplitudeMoniker = "MinAmplitude";
        public const string PassSnrMoniker = "PassSnr";
        public const string SelectedItemsMoniker = "SelectedItems";

        /// <summary>
        /// Each public option property reads and writes the Value of its matching field here, so
        /// assignments pass through the factory-created property.
        /// </summary>
        private Property<OrderedOption> earProperty;
        private Property<OrderedOption> protocolProperty;
        private Property<OrderedOption> avgTimeProperty;
        private Property<OrderedOption> resultProperty;
        private Property<OrderedOption> probeSerialProperty;
        private Property<OrderedOption> passFrequenciesProperty;
        private Property<OrderedOption> minAmplitudeProperty;
        private Property<OrderedOption> passSnrProperty;

        private PropertyFactory<OrderedOption> propertyFactory;


        /// <summary>
        /// Resolved once from the lambdas and passed to CreateProperty, so the change events carry
        /// these names.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
        public static readonly string ProtocolPropertyName = GetPropertyName(x => x.Protocol);
        public static readonly string AvgTimePropertyName = GetPropertyName(x => x.AvgTime);
        public static readonly string ResultPropertyName = GetPropertyName(x => x.Result);
        public static readonly string ProbeSerialPropertyName = GetPropertyName(x => x.ProbeSerial);
        public static readonly string PassFrequenciesPropertyName = GetPropertyName(x => x.PassFrequencies);
        public static readonly string MinAmplitudePropertyName = GetPropertyName(x => x.MinAmplitude);
        public static readonly string PassSnrPropertyName = GetPropertyName(x => x.PassSnr);

        /// <summary>
        /// Every Initializer property starts null, so CheckMissingOptions supplies all eight
        /// defaults.
        /// </summary>
        public OaeTestSummaryOptions() {
            CtorHelper(new DelegateValueChooser<IOaeTestSummaryOptions>(new Initializer()));
        }

        /// <summary>
        /// Starting values are taken from the given instance through a DelegateValueChooser.
        /// </summary>
        public OaeTestSummaryOptions(IOaeTestSummaryOptions other) {
            CtorHelper(new DelegateValueChooser<IOaeTestSummaryOptions>(other));
        }

        /// <summary>
        /// Only the options found in the source are set; the rest are filled in by
        /// CheckMissingOptions.
        /// </summary>
        public OaeTestSummaryOptions(IObjectSource objectSource) {
            CtorHelper(new DeserializerValueChooser<IOaeTestSummaryOptions>(objectSource));
        }


        private class Initializer : IOaeTestSummaryOptions {
            public OrderedOption Ear { get; set; }
            public OrderedOption Result { get; set; }
            public OrderedOption Protocol { get; set; }
            public OrderedOption AvgTime { get; set; }
            public OrderedOption ProbeSerial { get; set; }
            public OrderedOption PassFrequencies { get; set; }
            public OrderedOption MinAmplitude { get; set; }
            public OrderedOption PassSnr { get; set; }
        }

        /// <summary>
        /// The order matters: the property fields must exist before CheckMissingOptions, whose
        /// setters write through them, and the defaults must be in place before the options list is
        /// built from the getters.
        /// </summary>
        private void CtorHelper(IValueChooser<IOaeTestSummaryOptions> initialValueChooser) {
            propertyFactory = new PropertyFactory<OrderedOption>(delegate(object sender, PropertyChangedEventArgs args) {
                RaisePropertyChangedEvent(args.PropertyName);
            });

            // deserialize ctor does not create neccesary options, only the ones it deserializes
            // so we need to watch for any missing options and create ourselves
            propertyFactory.CreateProperty(EarPropertyName, out earProperty,
                initialValueChooser.ChooseSerializable(x => x.Ear, TypeUtil.GetType(() => Ear)));
            propertyFactory.CreateProperty(ResultPropertyName, out resultProperty,
                initialValueChooser.ChooseSerializable(x => x.Result, TypeUtil.GetType(() => Result)));
            propertyFactory.CreateProperty(ProtocolPropertyName, out protocolProperty,
                initialValueChooser.ChooseSerializable(x => x.Protocol, TypeUtil.GetType(() => Protocol)));
            propertyFactory.CreateProperty(AvgTimePropertyName, out avgTimeProperty,
                initialValueChooser.ChooseSerializable(x => x.AvgTime, TypeUtil.GetType(() => AvgTime)));
            propertyFactory.CreateProperty(ProbeSerialPropertyName, out probeSerialProperty,
                initialValueChooser.ChooseSerializable(x => x.ProbeSerial, TypeUtil.GetType(() => ProbeSerial)));
            propertyFactory.CreateProperty(PassFrequenciesPropertyName, out passFrequenciesProperty,
                initialValueChooser.ChooseSerializable(x => x.PassFrequencies, TypeUtil.GetType(() => PassFrequencies)));
            propertyFactory.CreateProperty(MinAmplitudePropertyName, out minAmplitudeProperty,
                initialValueChooser.ChooseSerializable(x => x.MinAmplitude, TypeUtil.GetType(() => MinAmplitude)));
            propertyFactory.CreateProperty(PassSnrPropertyName, out passSnrProperty,
                initialValueChooser.ChooseSerializable(x => x.PassSnr, TypeUtil.GetType(() => PassSnr)));

            // After this call no option getter returns null.
            CheckMissingOptions();

            // The fixed order here is what Options, OrderedOptions and Dispose walk.
            options = new List<OrderedOption> {Ear, Result, Protocol, AvgTime, ProbeSerial, PassFrequencies, MinAmplitude, PassSnr};
            // For example, if only Ear (position 1) and Protocol (position 3) are selected,
            // SelectedItems starts as [Ear, Protocol].
            var selectedOptions = options.FindAll(x => x.IsSelected).OrderBy(x => x.Position);
            selectedItems = new ObservableCollection<OrderedOption>(selectedOptions);
        }

        /// <summary>
        /// Created once in CtorHelper; later changes clear and refill it rather than replacing it.
        /// </summary>
        private ObservableCollection<OrderedOption> selectedItems;

        public OrderedOption Ear {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        public OrderedOption Result {
            get { return resultProperty.Value; }
            set { resultProperty.Value = value; }
        }

        public OrderedOption Protocol {
            get { return protocolProperty.Value; }
            set { protocolProperty.Value = value; }
        }

        public OrderedOption AvgTime {
            get { return avgTimeProperty.Value; }
            set { avgTimeProperty.Value = value; }
        }

        public OrderedOption ProbeSerial {
            get { return probeSerialProperty.Value; }
            set { probeSerialProperty.Value = value; }
        }

        public OrderedOption PassFrequencies {
            get { return passFrequenciesProperty.Value; }
            set { passFrequenciesProperty.Value = value; }
        }

        public OrderedOption MinAmplitude {
            get { return minAmplitudeProperty.Value; }
            set { minAmplitudeProperty.Value = value; }
        }

        public OrderedOption PassSnr {
            get { return passSnrProperty.Value; }
            set { passSnrProperty.Value = value; }
        }

        /// <summary>
        /// Options and OrderedOptions both return the same list.
        /// </summary>
        public override IEnumerable<Option> Options {
            get { return options; }
        }

        public override IEnumerable<OrderedOption> OrderedOptions {
            get { return options; }
        }

        /// <summary>
        /// Always the same collection instance, so a bound view keeps seeing Reconcile's changes.
        /// </summary>
        public ObservableCollection<OrderedOption> SelectedItems {
            get { return selectedItems; }
        }


        protected override void CheckMissingOptions() {
            // Existing options are kept unchanged. Each null option becomes a selected option with
            // its moniker, a position from 1 to 8 in this order, and a resource label.
            Ear = Ear ?? (new OrderedOption(true, EarMoniker, 1) {Label = Resources.EarPhrase});
            Result = Result ?? (new OrderedOption(true, ResultMoniker, 2) {Label = Resources.TestResultPhrase});
            Protocol = Protocol ?? (new OrderedOption(true, ProtocolMoniker, 3) { Label = Resources.ProtocolPhrase });
            AvgTime = AvgTime ?? (new OrderedOption(true, AvgTimeMoniker, 4) {Label = Resources.AvgTimePhrase});
            ProbeSerial = ProbeSerial ?? (new OrderedOption(true, ProbeSerialMoniker, 5) { Label = Resources.ProbeSerialPhrase });
            PassFrequencies = PassFrequencies ?? (new OrderedOption(true, PassFrequenciesMoniker, 6) { Label = Resources.FrequenciesForPassPhrase });
            MinAmplitude = MinAmplitude ?? (new OrderedOption(true, MinAmplitudeMoniker, 7) { Label = Resources.MinAmplitudePhrase });
            PassSnr = PassSnr ?? (new OrderedOption(true, PassSnrMoniker, 8) { Label = Resources.PassSnrPhrase });
        }

        public override void Reconcile(IEnumerable<Option> desiredOptions) {
            // Cast throws if any element is not an OrderedOption. ToList enumerates the input
            // once, so the same items go to the base call and to the loop below.
            var selectedOpts = desiredOptions.Cast<OrderedOption>().ToList();

            base.Reconcile(selectedOpts);

            // recreate the selected items list
            SelectedItems.Clear();
            foreach (var opt in selectedOpts)
                SelectedItems.Add(opt);

            // The moniker text equals the SelectedItems property name, so listeners see a change
            // to that property.
            RaisePropertyChangedEvent(SelectedItemsMoniker);
        }

        /// <summary>
        /// Labels are assigned only when CheckMissingOptions creates a default option.
        /// </summary>
        protected override void SetOptionLabels() {
            // empty 
        }

        protected override void SetOptionTooltips() {
            //empty
        }

        /// <summary>
        /// The base class is disposed first, then the factory, then each option in the list, and
        /// the selection is emptied last.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            propertyFactory.Dispose();

            foreach (var opt in options)
                opt.Dispose();

            SelectedItems.Clear();
        }

        /// <summary>
        /// Used only to initialize the static property-name fields from typed lambdas.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<OaeTestSummaryOptions, object>> propertyExpression) {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
