/*
 * Holds three Option settings for intact analysis components as change-tracked properties: ETF
 * graph, ETF table and normative curve. Each public constructor picks a value source and chains to
 * the private constructor. The source gives every option true and its moniker, copies another
 * instance's options, or reads deserialized data. The private constructor creates the properties
 * through a PropertyFactory, replaces any missing option, sets labels, and builds the list
 * returned by Options. The same factory then handles serialization, change tracking and disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Configuration related to intact analysis components.
    /// </summary>
    public class IntactOptions : OptionsBase
    {

        /// <summary>
        /// Every option starts as new Option(true, moniker); CheckMissingOptions uses the same
        /// values.
        /// </summary>
        public IntactOptions()
            : this(new DelegateValueChooser<IEtfOptions>(
                new Initializer {
                    EtfGraph = new Option(true, EtfGraphMoniker),
                    EtfTable = new Option(true, EtfTableMoniker),
                    NormativeCurve = new Option(true, NormativeCurveMoniker)
                }))
        {
        }

        /// <summary>
        /// Each Option is built anew from other's, so the two instances hold distinct Option
        /// objects.
        /// </summary>
        public IntactOptions(IntactOptions other)
            : this(new DelegateValueChooser<IEtfOptions>(
                new Initializer {
                    EtfGraph = new Option(other.EtfGraph),
                    EtfTable = new Option(other.EtfTable),
                    NormativeCurve = new Option(other.NormativeCurve)
            }))
        {
        }
        /// <summary>
        /// Options that come back null from the deserialized data are replaced later by
        /// CheckMissingOptions.
        /// </summary>
        public IntactOptions(IObjectSource objectSource) : this(new DeserializerValueChooser<IEtfOptions>(objectSource))
        {
        }
        private IntactOptions(IValueChooser<IEtfOptions> initialValueChooser)
        {
            // Property changes from the factory are forwarded to OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<Option>(OnPropertyChangedEvent);
            // ChooseSerializable receives the declared type of each property, obtained through
            // TypeUtil.GetType.
            propertyFactory.CreateProperty(EtfGraphPropertyName, out etfGraphProperty,
                initialValueChooser.ChooseSerializable(p => p.EtfGraph, TypeUtil.GetType(() => EtfGraph)));
            propertyFactory.CreateProperty(EtfTablePropertyName, out etfTableProperty,
                initialValueChooser.ChooseSerializable(p => p.EtfTable, TypeUtil.GetType(() => EtfTable)));
            propertyFactory.CreateProperty(NormativeCurvePropertyName, out normativeCurveProperty,
                initialValueChooser.ChooseSerializable(p => p.NormativeCurve, TypeUtil.GetType(() => NormativeCurve)));

            // This call must come after all three properties exist. CheckMissingOptions fills any
            // nulls first, and only then can SetOptionLabels assign Label on each value without
            // dereferencing null.
            CtorHelper();
            // The list is built after CtorHelper, so it holds the filled-in Option instances. It
            // contains EtfGraph and EtfTable only, so Options does not return NormativeCurve.
            options = new List<Option>
            {
                EtfGraph,
                EtfTable
            };
        }

        /// <summary>
        /// Helper functions that are intended to be used within a constructor
        /// </summary>
        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        public Option EtfGraph
        {
            get { return etfGraphProperty.Value; }
            protected set { etfGraphProperty.Value = value; }
        }

        public Option NormativeCurve
        {
            get { return normativeCurveProperty.Value; }
            protected set { normativeCurveProperty.Value = value; }
        }

        public Option EtfTable
        {
            get { return etfTableProperty.Value; }
            protected set { etfTableProperty.Value = value; }
        }

        /// <summary>
        /// Returns the list built in the constructor; assigning a new Option through a setter later
        /// does not change this list.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get
            {
                return options;
            }

        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="serializer"></param>
        public void Serialize(ISerializer serializer)
        {
            // The moniker and version are written first, then the factory writes the three
            // properties.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        private const string VersionValue = "1.0";
        public const string Moniker = "IntactOptions";
        public const string EtfGraphMoniker = "EtfGraph";
        public const string EtfTableMoniker = "EtfTable";
        /// <summary>
        /// This moniker is private, unlike the other two, and this class uses it only to create the
        /// default NormativeCurve option.
        /// </summary>
        private const string NormativeCurveMoniker = "NormativeCurve";

        /// <summary>
        /// Computed once when the type is initialized, before any constructor uses them as property
        /// names.
        /// </summary>
        public static readonly string EtfGraphPropertyName = GetPropertyName(p => p.EtfGraph);
        public static readonly string EtfTablePropertyName = GetPropertyName(p => p.EtfTable);
        public static readonly string NormativeCurvePropertyName = GetPropertyName(p => p.NormativeCurve);

        private readonly PropertyFactory<Option> propertyFactory;
        private readonly Property<Option> etfGraphProperty;
        private readonly Property<Option> etfTableProperty;
        private readonly Property<Option> normativeCurveProperty;
        private readonly List<Option> options;

        /// <summary>
        /// Covers all three properties registered with the factory.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Gets the name of a property of this class.
        /// </summary>
        /// <param name="propertyExpression">A property of this class.</param>
        /// <returns>The name of the property.</returns>
        private static string GetPropertyName(Expression<Func<IntactOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Labels come from resources and are assigned to the current Option objects; the
        /// constructor calls this after CheckMissingOptions, so none of them is null.
        /// </summary>
        protected override void SetOptionLabels()
        {
            etfGraphProperty.Value.Label = Resources.EtfGraphPhrase;
            etfTableProperty.Value.Label = Resources.EtfTablePhrase;
            normativeCurveProperty.Value.Label = Resources.NormativeCurvePhrase;
        }

        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Each null option is replaced with new Option(true, moniker), matching the parameterless
        /// constructor's defaults.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (etfGraphProperty.Value == null)
            {
                etfGraphProperty.Value = new Option(true, EtfGraphMoniker);
            }

            if (etfTableProperty.Value == null) 
            {
                etfTableProperty.Value = new Option(true, EtfTableMoniker);
            }

            if (normativeCurveProperty.Value == null)
            {
                normativeCurveProperty.Value = new Option(true, NormativeCurveMoniker);
            }
        }

        /// <summary>
        /// Base disposal runs first, then the factory is disposed and the options list is emptied.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            this.options.Clear();
        }

        /// <summary>
        /// Private implementation of IEtfOptions, used only as the value source for the two
        /// constructors that do not deserialize.
        /// </summary>
        private class Initializer : IEtfOptions
        {
            public Option EtfGraph { get; set; }
            public Option EtfTable { get; set; }
            public Option NormativeCurve { get; set; }
        }

    }
}
