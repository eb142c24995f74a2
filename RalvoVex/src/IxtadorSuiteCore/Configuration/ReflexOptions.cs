/*
 * Keeps the threshold and decay Options for reflex as change-tracked properties built by a
 * PropertyFactory, and lists them in Options. The public constructors only choose where the
 * starting Options come from: new ones, copies of another instance's, or those read from an object
 * source. Each then chains to the private constructor, which creates the properties, replaces any
 * missing Option, sets localized labels, and only then builds the options list. IsChanged,
 * ResetIsChanged and Serialize go through the factory.
 */
using System;
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class ReflexOptions : OptionsBase, IReflexOptions
    {
        private const string VersionValue = "1.0";

        public const string Moniker = "ReflexOptions";

        public static readonly string ThresholdPropertyName = GetPropertyName(p => p.Threshold);
        public static readonly string DecayPropertyName = GetPropertyName(p => p.Decay);

        private readonly PropertyFactory<Option> propertyFactory;

        /// <summary>
        /// Readonly, yet assigned through out in the private constructor, which the language allows
        /// there; the null initializer is overwritten.
        /// </summary>
        private readonly Property<Option> thresholdProperty = null;
        private readonly Property<Option> decayProperty = null;
        private readonly List<Option> options;

        /// <summary>
        /// Both start as new Options built with true and a name string.
        /// </summary>
        public ReflexOptions()
            : this(new DelegateValueChooser<IReflexOptions>(new Initializer
            {
                Threshold = new Option(true, "Threshold"),
                Decay = new Option(true, "Decay")
            }))
        { }

        /// <summary>
        /// new Option(...) gives this instance its own Option objects rather than references to
        /// those of other.
        /// </summary>
        public ReflexOptions(ReflexOptions other)
            : this(new DelegateValueChooser<IReflexOptions>(new Initializer
            {
                Threshold = new Option(other.Threshold),
                Decay = new Option(other.Decay)
            }))
        { }

        public ReflexOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IReflexOptions>(objectSource))
        { }

        private ReflexOptions(IValueChooser<IReflexOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<Option>(OnPropertyChangedEvent);
            // ChooseSerializable is also given the declared type of the property, read from the
            // accessor expression through TypeUtil.GetType.
            propertyFactory.CreateProperty(ThresholdPropertyName, out thresholdProperty, initialValueChooser.ChooseSerializable(p => p.Threshold, TypeUtil.GetType((() => Threshold))));
            propertyFactory.CreateProperty(DecayPropertyName, out decayProperty, initialValueChooser.ChooseSerializable(p => p.Decay, TypeUtil.GetType((() => Decay))));

            // Runs after both properties exist: a source may leave a value null, and
            // CheckMissingOptions must fill it before SetOptionLabels writes Label.
            CtorHelper();

            // Built last, so it holds the Options that CheckMissingOptions left in place.
            options = new List<Option> { Threshold, Decay };
        }

        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        public Option Threshold { get => thresholdProperty.Value; set => thresholdProperty.Value = value; }
        public Option Decay { get => decayProperty.Value; set => decayProperty.Value = value; }

        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Base clean-up runs first, then the factory, then the list is emptied.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
            
            options.Clear();
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Labels come from resources, so every Option shows the localized text whichever
        /// constructor supplied it.
        /// </summary>
        protected override void SetOptionLabels()
        {
            thresholdProperty.Value.Label = Resources.ThresholdPhrase;
            decayProperty.Value.Label = Resources.DecayPhrase;
        }

        /// <summary>
        /// Left empty: no tooltips are set for these options.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Replaces a null with the same Option the parameterless constructor builds; an Option
        /// that is present is kept as it is.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (thresholdProperty.Value == null)
                thresholdProperty.Value = new Option(true, "Threshold");
            if (decayProperty.Value == null)
                decayProperty.Value = new Option(true, "Decay");
        }

        private class Initializer : IReflexOptions
        {
            public Option Threshold { get; set; }
            public Option Decay { get; set; }
        }
    }
}
