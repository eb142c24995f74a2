/*
 * Holds four on/off audiogram overlay options as change-tracked properties and presents them as an
 * option list for the OptionsBase machinery: speech banana, letters, common sounds and severity
 * levels. Three public constructors each build an initial-value source and chain to one private
 * constructor. The source holds defaults that are all off, copies of another instance's options,
 * or values read from an object source. The private constructor creates the properties, fills
 * nulls, sets display labels and captures the four Option instances into the list returned by
 * Options. Change tracking combines the factory with each property. Reconcile stores the latest
 * chosen options in SelectedItems and announces the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using JetBrains.Annotations;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    public class AudiogramOverlayOptions : OptionsBase, IAudiogramOverlayOptions
    {
        private const string VersionValue = "1.0";
        public const string Moniker = "AudiogramOverlayOptions";

        /// <summary>
        /// Owns the four properties; serialization, change tracking and disposal act on all of them
        /// through this factory.
        /// </summary>
        private PropertyFactory<Option> propertyFactory;
        private Property<Option> speechBananaProperty;
        private Property<Option> lettersProperty;
        private Property<Option> commonSoundsProperty;
        private Property<Option> severityLevelsProperty;
        /// <summary>
        /// Filled once at construction from the four current values, so replacing an option later
        /// through its setter does not update this list.
        /// </summary>
        private List<Option> options;

        #region constructors

        /// <summary>
        /// Only a source of starting values, so its change-tracking members report no change and do
        /// nothing.
        /// </summary>
        private class Initializer : IAudiogramOverlayOptions
        {
            [UsedImplicitly]
            public Option SpeechBanana { get; set; }

            [UsedImplicitly]
            public Option Letters { get; set; }

            [UsedImplicitly]
            public Option CommonSounds { get; set; }

            [UsedImplicitly]
            public Option SeverityLevels { get; set; }

            [UsedImplicitly]
            public bool IsChanged()
            {
                return false;
            }

            [UsedImplicitly]
            public void ResetIsChanged()
            {
            }
        }

        /// <summary>
        /// Used as the Option names both for the defaults and in CheckMissingOptions, so an option
        /// rebuilt after a null carries the same name as a default one.
        /// </summary>
        public const string SpeechBananaMoniker = "SpeechBanana";
        public const string LettersMoniker = "Letters";
        public const string CommonSoundsMoniker = "CommonSounds";
        public const string SeverityLevelsMoniker = "SeverityLevels";

        public AudiogramOverlayOptions()
            : this(new DelegateValueChooser<IAudiogramOverlayOptions>(new Initializer
            {
                SpeechBanana = new Option(false, SpeechBananaMoniker),
                Letters = new Option(false, LettersMoniker),
                CommonSounds = new Option(false, CommonSoundsMoniker),
                SeverityLevels = new Option(false, SeverityLevelsMoniker)
            }))
        {
        }

        /// <summary>
        /// Each Option is copied through its own copy constructor, so the new instance shares no
        /// Option objects with other.
        /// </summary>
        public AudiogramOverlayOptions(AudiogramOverlayOptions other)
            : this(new DelegateValueChooser<IAudiogramOverlayOptions>(new Initializer
            {
                SpeechBanana = new Option(other.SpeechBanana),
                Letters = new Option(other.Letters),
                CommonSounds = new Option(other.CommonSounds),
                SeverityLevels = new Option(other.SeverityLevels)
            }))
        {

        }

        public AudiogramOverlayOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAudiogramOverlayOptions>(objectSource))
        {
        }

        /// <summary>
        /// The order matters: all four properties must exist before CtorHelper touches their
        /// values, and the options list is built last so it captures the non-null, labelled
        /// instances.
        /// </summary>
        private AudiogramOverlayOptions(IValueChooser<IAudiogramOverlayOptions> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<Option>();

            // Along with the selector, the chooser receives the property's declared type, taken
            // from an expression over this.SpeechBanana.
            this.propertyFactory.CreateProperty(SpeechBananaPropertyName, out this.speechBananaProperty,
                initialValueChooser.ChooseSerializable(x => x.SpeechBanana, TypeUtil.GetType(() => this.SpeechBanana)));
            this.propertyFactory.CreateProperty(LettersPropertyName, out this.lettersProperty,
                initialValueChooser.ChooseSerializable(x => x.Letters, TypeUtil.GetType(() => this.Letters)));
            this.propertyFactory.CreateProperty(CommonSoundsPropertyName, out this.commonSoundsProperty,
                initialValueChooser.ChooseSerializable(x => x.CommonSounds, TypeUtil.GetType(() => this.CommonSounds)));
            this.propertyFactory.CreateProperty(SeverityLevelsPropertyName, out this.severityLevelsProperty,
                initialValueChooser.ChooseSerializable(x => x.SeverityLevels, TypeUtil.GetType(() => this.SeverityLevels)));

            this.CtorHelper();

            this.options = new List<Option> { this.SpeechBanana, this.Letters, this.CommonSounds, this.SeverityLevels };
        }
        #endregion

        /// <summary>
        /// CheckMissingOptions must run first, because SetOptionLabels dereferences each property's
        /// Value and would throw a NullReferenceException on a null.
        /// </summary>
        private void CtorHelper()
        {
            this.CheckMissingOptions();
            this.SetOptionLabels();
        }

        public static readonly string SpeechBananaPropertyName =
            GetPropertyName(x => x.SpeechBanana);

        public Option SpeechBanana
        {
            get { return this.speechBananaProperty.Value; }
            set { this.speechBananaProperty.Value = value; }
        }

        public static readonly string LettersPropertyName =
            GetPropertyName(x => x.Letters);

        public Option Letters
        {
            get { return this.lettersProperty.Value; }
            set { this.lettersProperty.Value = value; }
        }

        public static readonly string CommonSoundsPropertyName =
            GetPropertyName(x => x.CommonSounds);

        public Option CommonSounds
        {
            get { return this.commonSoundsProperty.Value; }
            set { this.commonSoundsProperty.Value = value; }
        }

        public static readonly string SeverityLevelsPropertyName =
            GetPropertyName(x => x.SeverityLevels);

        public Option SeverityLevels
        {
            get { return this.severityLevelsProperty.Value; }
            set { this.severityLevelsProperty.Value = value; }
        }

        public override IEnumerable<Option> Options
        {
            get { return this.options; }
        }

        /// <summary>
        /// Stays null until the first Reconcile, which is why Dispose clears it with the
        /// null-conditional operator.
        /// </summary>
        public List<Option> SelectedItems
        {
            get;
            private set;
        }

        #region public methods
        
        /// <summary>
        /// Writes the moniker as the name and version "1.0" before the factory writes the four
        /// option values.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// True if the factory or any one of the four properties reports a change; evaluation stops
        /// at the first true.
        /// </summary>
        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged() ||
                   this.speechBananaProperty.IsChanged() ||
                   this.lettersProperty.IsChanged() ||
                   this.commonSoundsProperty.IsChanged() ||
                   this.severityLevelsProperty.IsChanged();
        }

        /// <summary>
        /// Clears the factory's flag, then the flag of each current Option object.
        /// </summary>
        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
            this.SpeechBanana.ResetIsChanged();
            this.Letters.ResetIsChanged();
            this.CommonSounds.ResetIsChanged();
            this.SeverityLevels.ResetIsChanged();
        }

        /// <summary>
        /// Runs the base disposal first, then disposes the factory and empties the captured list;
        /// SelectedItems may still be null if Reconcile never ran.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.propertyFactory.Dispose();
            this.options.Clear();

            this.SelectedItems?.Clear();
        }

        #endregion

        /// <summary>
        /// Turns a lambda such as x =&gt; x.Letters into the property's name, so the static name
        /// fields follow any rename of the property.
        /// </summary>
        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<AudiogramOverlayOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region OptionsBase class members
        /// <summary>
        /// Each label is followed by ResetIsChanged, so assigning display text during construction
        /// does not leave an option marked as changed.
        /// </summary>
        protected override void SetOptionLabels()
        {
            this.speechBananaProperty.Value.Label = Properties.Resources.SpeechBananaPhrase;
            this.speechBananaProperty.Value.ResetIsChanged();
            this.lettersProperty.Value.Label = Properties.Resources.PhonemesPhrase;
            this.lettersProperty.Value.ResetIsChanged();
            this.commonSoundsProperty.Value.Label = Properties.Resources.CommonSoundsPhrase;
            this.commonSoundsProperty.Value.ResetIsChanged();
            this.severityLevelsProperty.Value.Label = Properties.Resources.SeverityLevelsPhrase;
            this.severityLevelsProperty.Value.ResetIsChanged();
        }

        /// <summary>
        /// The overlay options get no tooltips, so this override is left empty.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }
            
        /// <summary>
        /// Each missing option is recreated switched off under its own moniker, independently of
        /// the others.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (this.speechBananaProperty.Value == null)
            {
                this.speechBananaProperty.Value = new Option(false, SpeechBananaMoniker);
            }

            if (this.lettersProperty.Value == null)
            {
                this.lettersProperty.Value = new Option(false, LettersMoniker);
            }

            if (this.commonSoundsProperty.Value == null)
            {
                this.commonSoundsProperty.Value = new Option(false, CommonSoundsMoniker);
            }

            if (this.severityLevelsProperty.Value == null)
            {
                this.severityLevelsProperty.Value = new Option(false, SeverityLevelsMoniker);
            }
        }

        #endregion OptionBase class members
        
        /// <summary>
        /// desiredOptions is enumerated twice, once by base.Reconcile and once by ToList, so a
        /// lazily computed sequence runs twice. SelectedItems gets its own copied list, and the
        /// change is raised under its name for bound views.
        /// </summary>
        public override void Reconcile(IEnumerable<Option> desiredOptions)
        {
            base.Reconcile(desiredOptions);
            this.SelectedItems = desiredOptions.ToList();
            this.RaisePropertyChangedEvent(nameof(this.SelectedItems));
        }
    }
}
