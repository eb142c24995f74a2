/*
 * Holds the user's choices for eight quality-indicator entries, each an OrderedOption kept in its
 * own Property created by a shared PropertyFactory. The three public constructors differ only in
 * where the initial values come from: built-in defaults, a copy of another instance, or an
 * IObjectSource read through a deserializing chooser. Each then runs the private constructor,
 * which creates the eight properties and fills any null value with a fallback. It then sets the
 * display labels and builds the options list that Options and OrderedOptions return. Dispose
 * releases the factory after the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using Options = System.Collections.Generic.IEnumerable<ValbeLia.IxtadorCore.Framework.OrderedOption>;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Collection of options displayed to the user in the Test Quality Indicators view
    /// </summary>
    public class AmtasQualityIndicatorOptions : OrderedOptionsBase, IAmtasQualityIndicatorOptions
    {
        /// <summary>
        /// Defaults: all eight options take true as the first argument, and the third arguments 1
        /// to 8 follow the order of this initializer, not the order of CreateOptionList.
        /// </summary>
        public AmtasQualityIndicatorOptions()
            : this(
                new DelegateValueChooser<IAmtasQualityIndicatorOptions>(new Initializer
                    {
                        PredictedAvgAbsDiff = new OrderedOption(true, PredictedAvgAbsDiffPropertyName, 1),
                        MaskerAlerts = new OrderedOption(true, MaskerAlertsPropertyName, 2),
                        TimesPerTrial = new OrderedOption(true, TimesPerTrialPropertyName, 3),
                        FalseAlarmRates = new OrderedOption(true, FalseAlarmRatesPropertyName, 4),
                        AvgAcTestRetestDiffs = new OrderedOption(true, AvgAcTestRetestDiffsPropertyName, 5),
                        FailRates = new OrderedOption(true, FailRatesPropertyName, 6),
                        AirBoneGaps = new OrderedOption(true, AirBoneGapsPropertyName, 7),
                        BoneAirGaps = new OrderedOption(true, BoneAirGapsPropertyName, 8)
                    }))
        {
        }

        /// <summary>
        /// Builds a new OrderedOption from each of the other instance's options instead of sharing
        /// the same objects, so the two instances are set up from separate option objects. Labels
        /// are assigned again afterwards by SetOptionLabels.
        /// </summary>
        public AmtasQualityIndicatorOptions(AmtasQualityIndicatorOptions other)
            : this(
                new DelegateValueChooser<IAmtasQualityIndicatorOptions>(new Initializer
                    {
                        PredictedAvgAbsDiff = new OrderedOption(other.PredictedAvgAbsDiff),
                        TimesPerTrial = new OrderedOption(other.TimesPerTrial),
                        FalseAlarmRates = new OrderedOption(other.FalseAlarmRates),
                        AvgAcTestRetestDiffs = new OrderedOption(other.AvgAcTestRetestDiffs),
                        FailRates = new OrderedOption(other.FailRates),
                        MaskerAlerts = new OrderedOption(other.MaskerAlerts),
                        AirBoneGaps = new OrderedOption(other.AirBoneGaps),
                        BoneAirGaps = new OrderedOption(other.BoneAirGaps)
                    }))
        {
        }

        /// <summary>
        /// Initial values come from a DeserializerValueChooser over the given source; any option
        /// the chooser yields as null is filled in later by CheckMissingOptions.
        /// </summary>
        public AmtasQualityIndicatorOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAmtasQualityIndicatorOptions>(objectSource))
        {
        }

        /// <summary>
        /// All public constructors end up here. The factory must exist before any CreateProperty
        /// call, and every property field is assigned through an out parameter because readonly
        /// fields can only be set inside a constructor.
        /// </summary>
        private AmtasQualityIndicatorOptions(IValueChooser<IAmtasQualityIndicatorOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<OrderedOption>();

            // Each call passes the property name, the field to fill, and the value the chooser
            // picks for that member, together with the member's type found from a lambda over this
            // instance's property.
            propertyFactory.CreateProperty(PredictedAvgAbsDiffPropertyName, out predictedAvgAbsDiffProperty,
                initialValueChooser.ChooseSerializable(p => p.PredictedAvgAbsDiff,
                    TypeUtil.GetType(() => PredictedAvgAbsDiff)));

            propertyFactory.CreateProperty(TimesPerTrialPropertyName, out timesPerTrialProperty,
                initialValueChooser.ChooseSerializable(p => p.TimesPerTrial, TypeUtil.GetType(() => TimesPerTrial)));

            propertyFactory.CreateProperty(FalseAlarmRatesPropertyName, out falseAlarmRatesProperty,
                initialValueChooser.ChooseSerializable(p => p.FalseAlarmRates,
                    TypeUtil.GetType(() => FalseAlarmRates)));

            propertyFactory.CreateProperty(AvgAcTestRetestDiffsPropertyName, out avgAcTestRetestDiffsProperty,
                initialValueChooser.ChooseSerializable(p => p.AvgAcTestRetestDiffs,
                    TypeUtil.GetType(() => AvgAcTestRetestDiffs)));

            propertyFactory.CreateProperty(FailRatesPropertyName, out failRatesProperty,
                initialValueChooser.ChooseSerializable(p => p.FailRates, TypeUtil.GetType(() => FailRates)));

            propertyFactory.CreateProperty(MaskerAlertsPropertyName, out maskerAlertsProperty,
                initialValueChooser.ChooseSerializable(p => p.MaskerAlerts, TypeUtil.GetType(() => MaskerAlerts)));

            propertyFactory.CreateProperty(AirBoneGapsPropertyName, out airBoneGapsProperty,
                initialValueChooser.ChooseSerializable(p => p.AirBoneGaps, TypeUtil.GetType(() => AirBoneGaps)));

            propertyFactory.CreateProperty(BoneAirGapsPropertyName, out boneAirGapsProperty,
                initialValueChooser.ChooseSerializable(p => p.BoneAirGaps, TypeUtil.GetType(() => BoneAirGaps)));
            // Runs only after all eight properties exist, because CheckMissingOptions and
            // SetOptionLabels read each property's Value.
            CtorHelper();

            CreateOptionList();

            // RemoveAll returns how many null entries were dropped. If any were, ValidateOptions
            // is called with a freshly built default instance alongside this one, and the list is
            // rebuilt from the current property values.
            if (options.RemoveAll(x => x == null) > 0)
            {
                ValidateOptions(new AmtasQualityIndicatorOptions(), this);
                CreateOptionList();
            }
        }

        /// <summary>
        /// CheckMissingOptions has to run first. SetOptionLabels writes Label on each Value without
        /// a null check, so a null option would throw.
        /// </summary>
        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        #region Properties

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption PredictedAvgAbsDiff
        {
            // Reads and writes pass straight through to the Property created in the constructor;
            // the other seven properties follow the same pattern.
            get { return predictedAvgAbsDiffProperty.Value; }
            set { predictedAvgAbsDiffProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption TimesPerTrial
        {
            get { return timesPerTrialProperty.Value; }
            set { timesPerTrialProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption FalseAlarmRates
        {
            get { return falseAlarmRatesProperty.Value; }
            set { falseAlarmRatesProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption AvgAcTestRetestDiffs
        {
            get { return avgAcTestRetestDiffsProperty.Value; }
            set { avgAcTestRetestDiffsProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption FailRates
        {
            get { return failRatesProperty.Value; }
            set { failRatesProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption MaskerAlerts
        {
            get { return maskerAlertsProperty.Value; }
            set { maskerAlertsProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption AirBoneGaps
        {
            get { return airBoneGapsProperty.Value; }
            set { airBoneGapsProperty.Value = value; }
        }

        /// <summary>
        /// Required property
        /// </summary>
        public OrderedOption BoneAirGaps
        {
            get { return boneAirGapsProperty.Value; }
            set { boneAirGapsProperty.Value = value; }
        }

        /// <summary>
        /// Both views return the same list object. A List of OrderedOption can be returned as
        /// IEnumerable of Option through interface covariance, which requires OrderedOption to be a
        /// reference type deriving from Option.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Option> Options => options;

        public override Options OrderedOptions => options;

        #endregion

        #region Private helpers

        /// <summary>
        /// Turns a lambda such as p =&gt; p.FailRates into a name string via TypeUtil; the static
        /// name fields below are built this way.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasQualityIndicatorOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        /// <summary>
        /// Replaces the list with a new one holding the current option objects. Because it reads
        /// the values at call time, it is rebuilt after ValidateOptions may have changed them. Its
        /// order places MaskerAlerts sixth, although that option's order argument is 2.
        /// </summary>
        private void CreateOptionList()
        {
            options = new List<OrderedOption>
                {
                    PredictedAvgAbsDiff,
                    TimesPerTrial,
                    FalseAlarmRates,
                    AvgAcTestRetestDiffs,
                    FailRates,
                    MaskerAlerts,
                    AirBoneGaps,
                    BoneAirGaps
                };
        }

        /// <summary>
        /// Changes Label on the existing option objects rather than replacing them, so the options
        /// list already built keeps showing the new labels. The text comes from the Resources
        /// class.
        /// </summary>
        protected override void SetOptionLabels()
        {
            predictedAvgAbsDiffProperty.Value.Label = Resources.PredictedAvgAbsDiffPhrase;
            timesPerTrialProperty.Value.Label = Resources.TimesPerTrialPhrase;
            falseAlarmRatesProperty.Value.Label = Resources.FalseAlarmRatesPhrase;
            avgAcTestRetestDiffsProperty.Value.Label = Resources.AvgAcTestRetestDiffsPhrase;
            failRatesProperty.Value.Label = Resources.FailRatesPhrase;
            maskerAlertsProperty.Value.Label = Resources.MaskerAlertsPhrase;
            airBoneGapsProperty.Value.Label = Resources.AirBoneGapPhrase;
            boneAirGapsProperty.Value.Label = Resources.BoneAirGapPhrase;
        }

        /// <summary>
        /// Sets no tooltips; no constructor path in this class calls it.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Replaces each null option with a fallback that keeps the same order number as the
        /// default constructor. For example, if the chooser yields null for MaskerAlerts, it
        /// becomes OrderedOption(false, MaskerAlertsPropertyName, 2). Unlike the default
        /// constructor, the fallbacks for MaskerAlerts, AvgAcTestRetestDiffs and FailRates pass
        /// false as the first argument.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (predictedAvgAbsDiffProperty.Value == null)
            {
                predictedAvgAbsDiffProperty.Value = new OrderedOption(true, PredictedAvgAbsDiffPropertyName, 1);
            }

            if (maskerAlertsProperty.Value == null)
            {
                maskerAlertsProperty.Value = new OrderedOption(false, MaskerAlertsPropertyName, 2);
            }

            if (timesPerTrialProperty.Value == null)
            {
                timesPerTrialProperty.Value = new OrderedOption(true, TimesPerTrialPropertyName, 3);
            }

            if (falseAlarmRatesProperty.Value == null)
            {
                falseAlarmRatesProperty.Value = new OrderedOption(true, FalseAlarmRatesPropertyName, 4);
            }

            if (avgAcTestRetestDiffsProperty.Value == null)
            {
                avgAcTestRetestDiffsProperty.Value = new OrderedOption(false, AvgAcTestRetestDiffsPropertyName, 5);
            }

            if (failRatesProperty.Value == null)
            {
                failRatesProperty.Value = new OrderedOption(false, FailRatesPropertyName, 6);
            }

            if (airBoneGapsProperty.Value == null)
            {
                airBoneGapsProperty.Value = new OrderedOption(true, AirBoneGapsPropertyName, 7);
            }

            if (boneAirGapsProperty.Value == null)
            {
                boneAirGapsProperty.Value = new OrderedOption(true, BoneAirGapsPropertyName, 8);
            }
        }

        /// <summary>
        /// Calls the base Dispose first and then disposes the factory that created the eight
        /// properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Public constant whose value matches the class name.
        /// </summary>
        public const string Moniker = "AmtasQualityIndicatorOptions";
        private const string VersionValue = "1.0";

        #endregion

        #region Private Members

        /// <summary>
        /// Created in the private constructor and disposed in Dispose.
        /// </summary>
        private readonly PropertyFactory<OrderedOption> propertyFactory;

        /// <summary>
        /// Each field backs the public property of the same name; all eight are assigned only
        /// through CreateProperty in the private constructor.
        /// </summary>
        private readonly Property<OrderedOption> predictedAvgAbsDiffProperty;
        private readonly Property<OrderedOption> timesPerTrialProperty;
        private readonly Property<OrderedOption> falseAlarmRatesProperty;
        private readonly Property<OrderedOption> avgAcTestRetestDiffsProperty;
        private readonly Property<OrderedOption> failRatesProperty;
        private readonly Property<OrderedOption> maskerAlertsProperty;
        private readonly Property<OrderedOption> airBoneGapsProperty;
        private readonly Property<OrderedOption> boneAirGapsProperty;

        /// <summary>
        /// Static field initializers run before any instance constructor, so these names are
        /// already set when the default constructor and CheckMissingOptions pass them to
        /// OrderedOption.
        /// </summary>
        public static readonly string PredictedAvgAbsDiffPropertyName =
            GetPropertyName(p => p.PredictedAvgAbsDiff);

        public static readonly string TimesPerTrialPropertyName =
            GetPropertyName(p => p.TimesPerTrial);

        public static readonly string FalseAlarmRatesPropertyName =
            GetPropertyName(p => p.FalseAlarmRates);

        public static readonly string AvgAcTestRetestDiffsPropertyName =
            GetPropertyName(p => p.AvgAcTestRetestDiffs);

        public static readonly string FailRatesPropertyName =
            GetPropertyName(p => p.FailRates);

        public static readonly string MaskerAlertsPropertyName =
            GetPropertyName(p => p.MaskerAlerts);

        public static readonly string AirBoneGapsPropertyName =
            GetPropertyName(p => p.AirBoneGaps);

        public static readonly string BoneAirGapsPropertyName =
            GetPropertyName(p => p.BoneAirGaps);
        #endregion

        #region Nested type: Initializer

        /// <summary>
        /// A plain settable implementation of the interface. The default and copy constructors fill
        /// one of these, and a DelegateValueChooser is built from it so that the private
        /// constructor's lambdas such as p =&gt; p.FailRates select each initial value.
        /// </summary>
        private class Initializer : IAmtasQualityIndicatorOptions
        {
            #region IAmtasQualityIndicatorOptions Members

            /// <summary>
            /// Auto-properties start as null, so any member left unset in an initializer reaches
            /// the private constructor as null and gets its fallback from CheckMissingOptions.
            /// </summary>
            public OrderedOption PredictedAvgAbsDiff { get; set; }

            public OrderedOption TimesPerTrial { get; set; }

            public OrderedOption FalseAlarmRates { get; set; }

            public OrderedOption AvgAcTestRetestDiffs { get; set; }

            public OrderedOption FailRates { get; set; }

            public OrderedOption MaskerAlerts { get; set; }

            public OrderedOption AirBoneGaps { get; set; }

            public OrderedOption BoneAirGaps { get; set; }

            #endregion
        }

        #endregion
    }
}
