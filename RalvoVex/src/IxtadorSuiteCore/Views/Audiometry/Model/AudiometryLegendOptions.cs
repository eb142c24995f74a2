/*
 * Keeps a selection flag and a display label for each of the 41 audiogram legend symbols, with one
 * Option per symbol, and saves or restores them as a set. Every Option lives in a Property made by
 * a single PropertyFactory, and that factory also carries change tracking, serialization and
 * disposal. The three public constructors all hand a value chooser to the private one. The chooser
 * is an Initializer of defaults, an Initializer of copies, or a deserializing chooser over a saved
 * source. The private constructor creates the properties, fills any gaps (checked for defaults and
 * copies, unchecked when loading) and sets labels from resources. It then snapshots the values
 * into the Options list and subscribes to each Option, so that changes inside an Option are raised
 * again from this object.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Properties;

    /// <summary>
    /// Holds one Option per audiogram legend symbol. Each Option sits in a Property created by the
    /// factory, and change tracking and saving go through that factory.
    /// </summary>
    public class AudiometryLegendOptions : OptionsBase, IAudiometryLegendOptions, ISerializable, IChanged
    {
        /// <summary>
        /// Each name is read from its property expression, so renaming a property changes the
        /// string. The same strings name the factory properties. The default constructor and the
        /// missing-value fill also pass them to new Option objects, so those options carry their
        /// property's name.
        /// </summary>
        public static readonly string AcUnmaskedPropertyName = GetPropertyName(x => x.AcUnmasked);
        /// <summary>
        /// Like every constant in this block, this string is used in three places in the class. It
        /// is the name under which the factory property is created, the name given to the default
        /// Option, and the name given to the Option created when the value is missing. Because all
        /// three uses read one constant, a property and any Option made for it carry the same
        /// string.
        /// </summary>
        public static readonly string AcNoResponsePropertyName = GetPropertyName(x => x.AcNoResponse);
        public static readonly string AcVibrotactilePropertyName = GetPropertyName(x => x.AcVibrotactile);
        public static readonly string AcMaskedPropertyName = GetPropertyName(x => x.AcMasked);
        public static readonly string AcMaskedNoResponsePropertyName = GetPropertyName(x => x.AcMaskedNoResponse);
        public static readonly string AcMaskedVibrotactilePropertyName = GetPropertyName(x => x.AcMaskedVibrotactile);

        /// <summary>
        /// The bone-conduction group repeats the air-conduction pattern: six entries covering
        /// plain, no-response and vibrotactile, each in an unmasked and a masked form. Its
        /// constants are used in the same three places as the air-conduction ones.
        /// </summary>
        public static readonly string BcUnmaskedPropertyName = GetPropertyName(x => x.BcUnmasked);
        public static readonly string BcNoResponsePropertyName = GetPropertyName(x => x.BcNoResponse);
        public static readonly string BcVibrotactilePropertyName = GetPropertyName(x => x.BcVibrotactile);
        public static readonly string BcMaskedPropertyName = GetPropertyName(x => x.BcMasked);
        public static readonly string BcMaskedNoResponsePropertyName = GetPropertyName(x => x.BcMaskedNoResponse);
        public static readonly string BcMaskedVibrotactilePropertyName = GetPropertyName(x => x.BcMaskedVibrotactile);

        /// <summary>
        /// These three constants leave "Unmasked" out of their names, but their values come from
        /// the BcForeheadUnmasked properties. The masked forehead constants below follow their
        /// property names.
        /// </summary>
        public static readonly string BcForeheadPropertyName = GetPropertyName(x => x.BcForeheadUnmasked);
        public static readonly string BcForeheadNoResponsePropertyName = GetPropertyName(x => x.BcForeheadUnmaskedNoResponse);
        public static readonly string BcForeheadVibrotactilePropertyName = GetPropertyName(x => x.BcForeheadUnmaskedVibrotactile);
        public static readonly string BcForeheadMaskedPropertyName = GetPropertyName(x => x.BcForeheadMasked);
        public static readonly string BcForeheadMaskedNoResponsePropertyName = GetPropertyName(x => x.BcForeheadMaskedNoResponse);
        public static readonly string BcForeheadMaskedVibrotactilePropertyName = GetPropertyName(x => x.BcForeheadMaskedVibrotactile);

        /// <summary>
        /// The unspecified bone-conduction group has three entries and no masked forms, so there
        /// are no masked unspecified constants, fields or labels to keep in step.
        /// </summary>
        public static readonly string BcUnspecifiedPropertyName = GetPropertyName(x => x.BcUnspecified);
        public static readonly string BcUnspecifiedNoResponsePropertyName = GetPropertyName(x => x.BcUnspecifiedNoResponse);
        public static readonly string BcUnspecifiedVibrotactilePropertyName = GetPropertyName(x => x.BcUnspecifiedVibrotactile);

        /// <summary>
        /// The constants declare sound-field NoResponse after the masked pair. The constructor, the
        /// label step and CreateOptionList all place NoResponse second, straight after SoundField,
        /// so the declaration order here is not the order used anywhere else.
        /// </summary>
        public static readonly string SoundFieldPropertyName = GetPropertyName(x => x.SoundField);
        public static readonly string SoundFieldMaskedPropertyName = GetPropertyName(x => x.SoundFieldMasked);
        public static readonly string SoundFieldMaskedNoResponsePropertyName = GetPropertyName(x => x.SoundFieldMaskedNoResponse);
        public static readonly string SoundFieldNoResponsePropertyName = GetPropertyName(x => x.SoundFieldNoResponse);
        public static readonly string SoundFieldHearingAidPropertyName = GetPropertyName(x => x.SoundFieldHearingAid);
        public static readonly string SoundFieldHearingAidNoResponsePropertyName = GetPropertyName(x => x.SoundFieldHearingAidNoResponse);
        public static readonly string SoundFieldCochlearPropertyName = GetPropertyName(x => x.SoundFieldCochlear);
        public static readonly string SoundFieldCochlearNoResponsePropertyName = GetPropertyName(x => x.SoundFieldCochlearNoResponse);

        /// <summary>
        /// MCL through Weber are single entries, each paired with a NoResponse form. Generic is the
        /// exception: it has a NoResponse and a Vibrotactile entry and no plain entry.
        /// </summary>
        public static readonly string MCLPropertyName = GetPropertyName(x => x.MCL);
        public static readonly string MCLNoResponsePropertyName = GetPropertyName(x => x.MCLNoResponse);
        public static readonly string UCLPropertyName = GetPropertyName(x => x.UCL);
        public static readonly string UCLNoResponsePropertyName = GetPropertyName(x => x.UCLNoResponse);
        public static readonly string TENPropertyName = GetPropertyName(x => x.TEN);
        public static readonly string TENNoResponsePropertyName = GetPropertyName(x => x.TENNoResponse);
        public static readonly string TinnitusPropertyName = GetPropertyName(x => x.Tinnitus);
        public static readonly string TinnitusNoResponsePropertyName = GetPropertyName(x => x.TinnitusNoResponse);
        public static readonly string GenericNoResponsePropertyName = GetPropertyName(x => x.GenericNoResponse);
        public static readonly string GenericVibrotactilePropertyName = GetPropertyName(x => x.GenericVibrotactile);
        public static readonly string WeberPropertyName = GetPropertyName(x => x.Weber);
        public static readonly string WeberNoResponsePropertyName = GetPropertyName(x => x.WeberNoResponse);

        /// <summary>
        /// Written by Serialize ahead of the property values.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Used as the serializer name in Serialize.
        /// </summary>
        public const string Moniker = "AudiometryLegendOptions";

        /// <summary>
        /// Created first in the private constructor and never replaced. It owns every Property
        /// field below. IsChanged, ResetIsChanged, Serialize and Dispose all delegate to it, so a
        /// Property created outside this factory would be neither tracked nor written by those
        /// methods.
        /// </summary>
        private readonly PropertyFactory<Option> propertyFactory;
        /// <summary>
        /// Each Property field is assigned exactly once, through the out argument of CreateProperty
        /// in the private constructor. The matching public property reads and writes its Value.
        /// SetOptionsLabelValue and SetMissingOptionsValue also go straight through the field
        /// rather than through the public property.
        /// </summary>
        private readonly Property<Option> acUnmaskedProperty;
        private readonly Property<Option> acNoResponseProperty;
        private readonly Property<Option> acVibrotactileProperty;
        private readonly Property<Option> acMaskedProperty;
        private readonly Property<Option> acMaskedNoResponseProperty;
        private readonly Property<Option> acMaskedVibrotactileProperty;

        private readonly Property<Option> bcUnmaskedProperty;
        /// <summary>
        /// bcNoReponseProperty backs the public BcNoResponse and is created under
        /// BcNoResponsePropertyName. The field's spelling differs from the property's, so searching
        /// for the property's spelling will not find it. The masked and unspecified no-response
        /// fields below are named the same way.
        /// </summary>
        private readonly Property<Option> bcNoReponseProperty;
        private readonly Property<Option> bcVibrotactileProperty;
        private readonly Property<Option> bcMaskedProperty;
        private readonly Property<Option> bcMaskedNoReponseProperty;
        private readonly Property<Option> bcMaskedVibrotactileProperty;

        /// <summary>
        /// The three forehead-unmasked fields are created under BcForeheadPropertyName,
        /// BcForeheadNoResponsePropertyName and BcForeheadVibrotactilePropertyName. Those constant
        /// names leave out Unmasked, but their values are read from the Unmasked properties, so
        /// field, constant and property still refer to the same entry.
        /// </summary>
        private readonly Property<Option> bcForeheadUnmaskedProperty;
        private readonly Property<Option> bcForeheadUnmaskedNoResponseProperty;
        private readonly Property<Option> bcForeheadUnmaskedVibrotactileProperty;
        private readonly Property<Option> bcForeheadMaskedProperty;
        private readonly Property<Option> bcForeheadMaskedNoResponseProperty;
        private readonly Property<Option> bcForeheadMaskedVibrotactileProperty;

        private readonly Property<Option> bcUnspecifiedProperty;
        private readonly Property<Option> bcUnspecifiedNoReponseProperty;
        private readonly Property<Option> bcUnspecifiedVibrotactileProperty;

        /// <summary>
        /// The sound-field fields are declared in the order the constructor creates them. That is
        /// also the order of the label step and CreateOptionList, but not the order of the
        /// constants.
        /// </summary>
        private readonly Property<Option> soundFieldProperty;
        private readonly Property<Option> soundFieldNoResponseProperty;
        private readonly Property<Option> soundFieldMaskedProperty;
        private readonly Property<Option> soundFieldMaskedNoResponseProperty;
        private readonly Property<Option> soundFieldHearingAidProperty;
        private readonly Property<Option> soundFieldHearingAidNoResponseProperty;
        private readonly Property<Option> soundFieldCochlearProperty;
        private readonly Property<Option> soundFieldCochlearNoResponseProperty;

        /// <summary>
        /// These fields back the upper-case MCL, UCL and TEN properties. Each pair is a plain entry
        /// followed by its NoResponse entry, as with tinnitus and Weber.
        /// </summary>
        private readonly Property<Option> mclProperty;
        private readonly Property<Option> mclNoResponseProperty;
        private readonly Property<Option> uclProperty;
        private readonly Property<Option> uclNoResponseProperty;
        private readonly Property<Option> tenProperty;
        private readonly Property<Option> tenNoResponseProperty;
        private readonly Property<Option> tinnitusProperty;
        private readonly Property<Option> tinnitusNoResponseProperty;
        /// <summary>
        /// The two generic fields have no plain generic companion. Both are still created, filled,
        /// labelled and listed like every other entry.
        /// </summary>
        private readonly Property<Option> genericNoResponseProperty;
        private readonly Property<Option> genericVibrotactileProperty;
        private readonly Property<Option> weberProperty;
        private readonly Property<Option> weberNoResponseProperty;

        /// <summary>
        /// Null until CreateOptionList runs in the constructor; Dispose empties it.
        /// </summary>
        private List<Option> options;

        /// <summary>
        /// Defaults: every entry is checked and named by its property-name constant. An entry left
        /// out of the Initializer would reach the chooser as null and then be filled as checked by
        /// CheckMissingOptions.
        /// </summary>
        public AudiometryLegendOptions()
            : this(new DelegateValueChooser<IAudiometryLegendOptions>(
                new Initializer
                {
                    AcUnmasked = new Option(true, AcUnmaskedPropertyName),
                    AcNoResponse = new Option(true, AcNoResponsePropertyName),
                    AcVibrotactile = new Option(true, AcVibrotactilePropertyName),

                    AcMasked = new Option(true, AcMaskedPropertyName),
                    AcMaskedNoResponse = new Option(true, AcMaskedNoResponsePropertyName),
                    AcMaskedVibrotactile = new Option(true, AcMaskedVibrotactilePropertyName),

                    BcUnmasked = new Option(true, BcUnmaskedPropertyName),
                    BcNoResponse = new Option(true, BcNoResponsePropertyName),
                    BcVibrotactile = new Option(true, BcVibrotactilePropertyName),

                    BcMasked = new Option(true, BcMaskedPropertyName),
                    BcMaskedNoResponse = new Option(true, BcMaskedNoResponsePropertyName),
                    BcMaskedVibrotactile = new Option(true, BcMaskedVibrotactilePropertyName),

                    BcForeheadMasked = new Option(true, BcForeheadMaskedPropertyName),
                    BcForeheadMaskedNoResponse = new Option(true, BcForeheadMaskedNoResponsePropertyName),
                    BcForeheadMaskedVibrotactile = new Option(true, BcForeheadMaskedVibrotactilePropertyName),

                    BcForeheadUnmasked = new Option(true, BcForeheadPropertyName),
                    BcForeheadUnmaskedNoResponse = new Option(true, BcForeheadNoResponsePropertyName),
                    BcForeheadUnmaskedVibrotactile = new Option(true, BcForeheadVibrotactilePropertyName),

                    BcUnspecified = new Option(true, BcUnspecifiedPropertyName),
                    BcUnspecifiedNoResponse = new Option(true, BcUnspecifiedNoResponsePropertyName),
                    BcUnspecifiedVibrotactile = new Option(true, BcUnspecifiedVibrotactilePropertyName),   
                    
                    SoundField = new Option(true, SoundFieldPropertyName),
                    SoundFieldNoResponse = new Option(true, SoundFieldNoResponsePropertyName),
                    SoundFieldMasked = new Option(true, SoundFieldMaskedPropertyName),
                    SoundFieldMaskedNoResponse = new Option(true, SoundFieldMaskedNoResponsePropertyName),
                    SoundFieldHearingAid = new Option(true, SoundFieldHearingAidPropertyName),
                    SoundFieldHearingAidNoResponse = new Option(true, SoundFieldHearingAidNoResponsePropertyName),
                    SoundFieldCochlear = new Option(true, SoundFieldCochlearPropertyName),
                    SoundFieldCochlearNoResponse = new Option(true, SoundFieldCochlearNoResponsePropertyName),

                    MCL = new Option(true, MCLPropertyName),
                    MCLNoResponse = new Option(true, MCLNoResponsePropertyName),
                    UCL = new Option(true, UCLPropertyName),
                    UCLNoResponse = new Option(true, UCLNoResponsePropertyName),
                    TEN = new Option(true, TENPropertyName),
                    TENNoResponse = new Option(true, TENNoResponsePropertyName),
                    Tinnitus = new Option(true, TinnitusPropertyName),
                    TinnitusNoResponse = new Option(true, TinnitusNoResponsePropertyName),
                    GenericNoResponse = new Option(true, GenericNoResponsePropertyName),
                    GenericVibrotactile = new Option(true, GenericVibrotactilePropertyName),
                    Weber = new Option(true, WeberPropertyName),
                    WeberNoResponse = new Option(true, WeberNoResponsePropertyName),
                }), false)
        {
        }

        /// <summary>
        /// Each entry is built by the Option constructor that takes the other instance's Option.
        /// other must be non-null, because every line reads a property from it. Passing false means
        /// any entry still null afterwards is filled as checked.
        /// </summary>
        public AudiometryLegendOptions(AudiometryLegendOptions other)
            : this(new DelegateValueChooser<IAudiometryLegendOptions>(
                new Initializer
                {
                    AcUnmasked = new Option(other.AcUnmasked),
                    AcNoResponse = new Option(other.AcNoResponse),
                    AcVibrotactile = new Option(other.AcVibrotactile),

                    AcMasked = new Option(other.AcMasked),
                    AcMaskedNoResponse = new Option(other.AcMaskedNoResponse),
                    AcMaskedVibrotactile = new Option(other.AcMaskedVibrotactile),

                    BcUnmasked = new Option(other.BcUnmasked),
                    BcNoResponse = new Option(other.BcNoResponse),
                    BcVibrotactile = new Option(other.BcVibrotactile),

                    BcMasked = new Option(other.BcMasked),
                    BcMaskedNoResponse = new Option(other.BcMaskedNoResponse),
                    BcMaskedVibrotactile = new Option(other.BcMaskedVibrotactile),

                    BcForeheadMasked = new Option(other.BcForeheadMasked),
                    BcForeheadMaskedNoResponse = new Option(other.BcForeheadMaskedNoResponse),
                    BcForeheadMaskedVibrotactile = new Option(other.BcForeheadMaskedVibrotactile),

                    BcForeheadUnmasked = new Option(other.BcForeheadUnmasked),
                    BcForeheadUnmaskedNoResponse = new Option(other.BcForeheadUnmaskedNoResponse),
                    BcForeheadUnmaskedVibrotactile = new Option(other.BcForeheadUnmaskedVibrotactile),

                    BcUnspecified = new Option(other.BcUnspecified),
                    BcUnspecifiedNoResponse = new Option(other.BcUnspecifiedNoResponse),
                    BcUnspecifiedVibrotactile = new Option(other.BcUnspecifiedVibrotactile),

                    SoundField = new Option(other.SoundField),
                    SoundFieldNoResponse = new Option(other.SoundFieldNoResponse),
                    SoundFieldMasked = new Option(other.SoundFieldMasked),
                    SoundFieldMaskedNoResponse = new Option(other.SoundFieldMaskedNoResponse),
                    SoundFieldHearingAid = new Option(other.SoundFieldHearingAid),
                    SoundFieldHearingAidNoResponse = new Option(other.SoundFieldHearingAidNoResponse),
                    SoundFieldCochlear = new Option(other.SoundFieldCochlear),
                    SoundFieldCochlearNoResponse = new Option(other.SoundFieldCochlearNoResponse),

                    MCL = new Option(other.MCL),
                    MCLNoResponse = new Option(other.MCLNoResponse),
                    UCL = new Option(other.UCL),
                    UCLNoResponse = new Option(other.UCLNoResponse),
                    TEN = new Option(other.TEN),
                    TENNoResponse = new Option(other.TENNoResponse),
                    Tinnitus = new Option(other.Tinnitus),
                    TinnitusNoResponse = new Option(other.TinnitusNoResponse),
                    GenericNoResponse = new Option(other.GenericNoResponse),
                    GenericVibrotactile = new Option(other.GenericVibrotactile),
                    Weber = new Option(other.Weber),
                    WeberNoResponse = new Option(other.WeberNoResponse),
                }), false)
        {
        }

        /// <summary>
        /// Loads from a saved source. Passing true makes entries the source lacks start unchecked.
        /// On this path labels are set directly rather than through CtorHelper.
        /// </summary>
        public AudiometryLegendOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAudiometryLegendOptions>(objectSource), true)
        {
        }
        /// <summary>
        /// Every constructor ends here. The flag decides how options absent from the source are
        /// filled. True is used only when loading, and it adds them unchecked. False is used for
        /// defaults and copies, and it adds them checked. The steps run in a fixed order: create
        /// the properties, fill missing values, set labels, build the list, then subscribe to each
        /// option.
        /// </summary>
        private AudiometryLegendOptions(
            IValueChooser<IAudiometryLegendOptions> initialValueChooser, bool ifNotExistSetIsSelectedToFalse = false)
        {
            // The factory must exist before any CreateProperty call. It reports property changes
            // through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<Option>(this.OnPropertyChangedEvent);
            // Readonly fields can be passed as out arguments only inside a constructor, so these
            // CreateProperty calls cannot move into a helper method. Each call takes its starting
            // value from the chooser, which may yield null for an entry the source does not hold;
            // the fill step below handles that.
            this.propertyFactory.CreateProperty(
                AcUnmaskedPropertyName,
                out this.acUnmaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.AcUnmasked, TypeUtil.GetType(() => this.AcUnmasked)),
                this.OptionChanged);
            // Every following call takes the same four arguments: a name constant, the out field,
            // a starting value from the chooser, and the OptionChanged callback. Adding a legend
            // entry means adding a call here, plus matching lines in SetMissingOptionsValue,
            // SetOptionsLabelValue, CreateOptionList, both Initializer blocks and the Initializer
            // class. Leaving out any one of these leaves the new entry unfilled, unlabelled,
            // unlisted or without a starting value.
            this.propertyFactory.CreateProperty(
                AcNoResponsePropertyName,
                out this.acNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.AcNoResponse, TypeUtil.GetType(() => this.AcNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                AcVibrotactilePropertyName,
                out this.acVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.AcVibrotactile, TypeUtil.GetType(() => this.AcVibrotactile)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                AcMaskedPropertyName,
                out this.acMaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.AcMasked, TypeUtil.GetType(() => this.AcMasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                AcMaskedNoResponsePropertyName,
                out this.acMaskedNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.AcMaskedNoResponse, TypeUtil.GetType(() => this.AcMaskedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                AcMaskedVibrotactilePropertyName,
                out this.acMaskedVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.AcMaskedVibrotactile, TypeUtil.GetType(() => this.AcMaskedVibrotactile)),
                this.OptionChanged);

            // The bone-conduction properties start here and mirror the six air-conduction calls
            // above in the same order.
            this.propertyFactory.CreateProperty(
                BcUnmaskedPropertyName,
                out this.bcUnmaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.BcUnmasked, TypeUtil.GetType(() => this.BcUnmasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcNoResponsePropertyName,
                out this.bcNoReponseProperty,
                initialValueChooser.ChooseSerializable(x => x.BcNoResponse, TypeUtil.GetType(() => this.BcNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcVibrotactilePropertyName,
                out this.bcVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.BcVibrotactile, TypeUtil.GetType(() => this.BcVibrotactile)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcMaskedPropertyName,
                out this.bcMaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.BcMasked, TypeUtil.GetType(() => this.BcMasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcMaskedNoResponsePropertyName,
                out this.bcMaskedNoReponseProperty,
                initialValueChooser.ChooseSerializable(x => x.BcMaskedNoResponse, TypeUtil.GetType(() => this.BcMaskedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcMaskedVibrotactilePropertyName,
                out this.bcMaskedVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.BcMaskedVibrotactile, TypeUtil.GetType(() => this.BcMaskedVibrotactile)),
                this.OptionChanged);

            // The unmasked forehead property is created under BcForeheadPropertyName, while its
            // chooser lambda reads BcForeheadUnmasked. The constant's value comes from that same
            // member, so the registered name and the value read from the chooser belong to the
            // same entry even though the constant's name is shorter.
            this.propertyFactory.CreateProperty(
                BcForeheadPropertyName,
                out this.bcForeheadUnmaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadUnmasked, TypeUtil.GetType(() => this.BcForeheadUnmasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcForeheadNoResponsePropertyName,
                out this.bcForeheadUnmaskedNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadUnmaskedNoResponse, TypeUtil.GetType(() => this.BcForeheadUnmaskedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcForeheadVibrotactilePropertyName,
                out this.bcForeheadUnmaskedVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadUnmaskedVibrotactile, TypeUtil.GetType(() => this.BcForeheadUnmaskedVibrotactile)),
                this.OptionChanged);
            // The masked forehead properties are created here, after the unmasked ones, while
            // CreateOptionList puts them first. The list is built from the getters by name, so the
            // two orders do not depend on each other.
            this.propertyFactory.CreateProperty(
                BcForeheadMaskedPropertyName,
                out this.bcForeheadMaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadMasked, TypeUtil.GetType(() => this.BcForeheadMasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcForeheadMaskedNoResponsePropertyName,
                out this.bcForeheadMaskedNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadMaskedNoResponse, TypeUtil.GetType(() => this.BcForeheadMaskedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcForeheadMaskedVibrotactilePropertyName,
                out this.bcForeheadMaskedVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.BcForeheadMaskedVibrotactile, TypeUtil.GetType(() => this.BcForeheadMaskedVibrotactile)),
                this.OptionChanged);

            this.propertyFactory.CreateProperty(
                BcUnspecifiedPropertyName,
                out this.bcUnspecifiedProperty,
                initialValueChooser.ChooseSerializable(x => x.BcUnspecified, TypeUtil.GetType(() => this.BcUnspecified)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcUnspecifiedNoResponsePropertyName,
                out this.bcUnspecifiedNoReponseProperty,
                initialValueChooser.ChooseSerializable(x => x.BcUnspecifiedNoResponse, TypeUtil.GetType(() => this.BcUnspecifiedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                BcUnspecifiedVibrotactilePropertyName,
                out this.bcUnspecifiedVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.BcUnspecifiedVibrotactile, TypeUtil.GetType(() => this.BcUnspecifiedVibrotactile)),
                this.OptionChanged);

            // Sound-field creation begins. The eight entries go plain, no response, masked, masked
            // no response, hearing aid, hearing aid no response, cochlear, cochlear no response,
            // matching the label step and the list.
            this.propertyFactory.CreateProperty(
                SoundFieldPropertyName,
                out this.soundFieldProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundField, TypeUtil.GetType(() => this.SoundField)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldNoResponsePropertyName,
                out this.soundFieldNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldNoResponse, TypeUtil.GetType(() => this.SoundFieldNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldMaskedPropertyName,
                out this.soundFieldMaskedProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldMasked, TypeUtil.GetType(() => this.SoundFieldMasked)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldMaskedNoResponsePropertyName,
                out this.soundFieldMaskedNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldMaskedNoResponse, TypeUtil.GetType(() => this.SoundFieldMaskedNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldHearingAidPropertyName,
                out this.soundFieldHearingAidProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldHearingAid, TypeUtil.GetType(() => this.SoundFieldHearingAid)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldHearingAidNoResponsePropertyName,
                out this.soundFieldHearingAidNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldHearingAidNoResponse, TypeUtil.GetType(() => this.SoundFieldHearingAidNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldCochlearPropertyName,
                out this.soundFieldCochlearProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldCochlear, TypeUtil.GetType(() => this.SoundFieldCochlear)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                SoundFieldCochlearNoResponsePropertyName,
                out this.soundFieldCochlearNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.SoundFieldCochlearNoResponse, TypeUtil.GetType(() => this.SoundFieldCochlearNoResponse)),
                this.OptionChanged);

            // The MCL, UCL, TEN and tinnitus pairs follow, each plain entry created just before
            // its NoResponse entry.
            this.propertyFactory.CreateProperty(
                MCLPropertyName,
                out this.mclProperty,
                initialValueChooser.ChooseSerializable(x => x.MCL, TypeUtil.GetType(() => this.MCL)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                MCLNoResponsePropertyName,
                out this.mclNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.MCLNoResponse, TypeUtil.GetType(() => this.MCLNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                UCLPropertyName,
                out this.uclProperty,
                initialValueChooser.ChooseSerializable(x => x.UCL, TypeUtil.GetType(() => this.UCL)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                UCLNoResponsePropertyName,
                out this.uclNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.UCLNoResponse, TypeUtil.GetType(() => this.UCLNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                TENPropertyName,
                out this.tenProperty,
                initialValueChooser.ChooseSerializable(x => x.TEN, TypeUtil.GetType(() => this.TEN)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                TENNoResponsePropertyName,
                out this.tenNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.TENNoResponse, TypeUtil.GetType(() => this.TENNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                TinnitusPropertyName,
                out this.tinnitusProperty,
                initialValueChooser.ChooseSerializable(x => x.Tinnitus, TypeUtil.GetType(() => this.Tinnitus)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                TinnitusNoResponsePropertyName,
                out this.tinnitusNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.TinnitusNoResponse, TypeUtil.GetType(() => this.TinnitusNoResponse)),
                this.OptionChanged);

            // The two generic entries are created together, no-response first, which is also their
            // order in the fill, the labels and the list.
            this.propertyFactory.CreateProperty(
                GenericNoResponsePropertyName,
                out this.genericNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.GenericNoResponse, TypeUtil.GetType(() => this.GenericNoResponse)),
                this.OptionChanged);
            this.propertyFactory.CreateProperty(
                GenericVibrotactilePropertyName,
                out this.genericVibrotactileProperty,
                initialValueChooser.ChooseSerializable(x => x.GenericVibrotactile, TypeUtil.GetType(() => this.GenericVibrotactile)),
                this.OptionChanged);

            this.propertyFactory.CreateProperty(
                WeberPropertyName,
                out this.weberProperty,
                initialValueChooser.ChooseSerializable(x => x.Weber, TypeUtil.GetType(() => this.Weber)),
                this.OptionChanged);
            // This is the last CreateProperty call. After it every Property field is assigned,
            // though any of their Values may still be null when the chooser had nothing for that
            // entry.
            this.propertyFactory.CreateProperty(
                WeberNoResponsePropertyName,
                out this.weberNoResponseProperty,
                initialValueChooser.ChooseSerializable(x => x.WeberNoResponse, TypeUtil.GetType(() => this.WeberNoResponse)),
                this.OptionChanged);

            // True only for the IObjectSource constructor.
            if (ifNotExistSetIsSelectedToFalse)
            {
                // On the load path, an option missing from older saved settings comes in
                // unchecked, while the ones present keep their saved choice. For example, settings
                // saved without a Weber entry load with Weber off and every other entry as stored.
                // Labels are set after the fill because SetOptionsLabelValue reads Label through
                // every value and would throw on a null one.
                SetMissingOptionsValue(true);
                // Called directly rather than through SetOptionLabels. That override in this class
                // only forwards to this method, so both constructor paths assign the same labels.
                SetOptionsLabelValue();
            }
            else
            {
                // Defaults and copies go through the base-class hooks: CheckMissingOptions fills
                // any gap as checked before SetOptionLabels reads through the values.
                this.CtorHelper();
            }

            // Built only after the labels are set, so the list holds the labelled instances. Each
            // getter's current Value is captured at this moment.
            this.CreateOptionList();
            // RemoveAll returns how many null entries it dropped. If any were dropped, a fresh
            // default instance is passed to ValidateOptions as the reference, and the list is
            // built again so it holds what that call set.
            if (this.options.RemoveAll(x => x == null) > 0)
            {
                // The default instance created here takes the false path with all 41 entries
                // supplied by its Initializer and then filled by CheckMissingOptions. Its own list
                // therefore has no nulls, this branch does not run inside it, and the nested
                // construction stops after one level.
                this.ValidateOptions(new AudiometryLegendOptions(), this);
                // Replaces the list object from the first call. The earlier list, with its nulls
                // already removed, is dropped rather than patched.
                this.CreateOptionList();
            }

            // Subscribing last attaches the handler to the final instances, including a list
            // rebuilt above. Only the instances in this list are subscribed.
            foreach (Option option in this.options)
            {
                option.PropertyChanged += this.OptionChanged;
            }
        }

        /// <summary>
        /// Runs the fill before the labelling. SetOptionLabels reads Label through every property
        /// value, so swapping these two calls would fail on any entry that is still null. Only the
        /// default and copy constructors reach this method; the load path calls the two steps
        /// itself.
        /// </summary>
        protected void CtorHelper()
        {
            this.CheckMissingOptions();
            this.SetOptionLabels();
        }

        /// <summary>
        /// Every public Option property in this block passes straight through to its Property
        /// field's Value. Nothing is cached here, so a getter returns whatever the Property
        /// currently holds, while Options keeps the instance captured at construction.
        /// </summary>
        public Option AcUnmasked
        {
            get { return this.acUnmaskedProperty.Value; }
            // Nothing here rejects null. The null-to-Option fill in SetMissingOptionsValue runs
            // only during construction, so a null assigned later stays in the Property.
            set { this.acUnmaskedProperty.Value = value; }
        }

        public Option AcNoResponse
        {
            get { return this.acNoResponseProperty.Value; }
            set { this.acNoResponseProperty.Value = value; }
        }

        public Option AcVibrotactile
        {
            get { return this.acVibrotactileProperty.Value; }
            set { this.acVibrotactileProperty.Value = value; }
        }

        public Option AcMasked
        {
            get { return this.acMaskedProperty.Value; }
            set { this.acMaskedProperty.Value = value; }
        }

        public Option AcMaskedNoResponse
        {
            get { return this.acMaskedNoResponseProperty.Value; }
            set { this.acMaskedNoResponseProperty.Value = value; }
        }

        public Option AcMaskedVibrotactile
        {
            get { return this.acMaskedVibrotactileProperty.Value; }
            set { this.acMaskedVibrotactileProperty.Value = value; }
        }

        public Option BcUnmasked
        {
            get { return this.bcUnmaskedProperty.Value; }
            set { this.bcUnmaskedProperty.Value = value; }
        }

        /// <summary>
        /// Reads and writes bcNoReponseProperty. The masked and unspecified no-response properties
        /// below are wired to fields with the same spelling difference.
        /// </summary>
        public Option BcNoResponse
        {
            get { return this.bcNoReponseProperty.Value; }
            set { this.bcNoReponseProperty.Value = value; }
        }

        public Option BcVibrotactile
        {
            get { return this.bcVibrotactileProperty.Value; }
            set { this.bcVibrotactileProperty.Value = value; }
        }

        public Option BcMasked
        {
            get { return this.bcMaskedProperty.Value; }
            set { this.bcMaskedProperty.Value = value; }
        }

        public Option BcMaskedNoResponse
        {
            get { return this.bcMaskedNoReponseProperty.Value; }
            set { this.bcMaskedNoReponseProperty.Value = value; }
        }

        public Option BcMaskedVibrotactile
        {
            get { return this.bcMaskedVibrotactileProperty.Value; }
            set { this.bcMaskedVibrotactileProperty.Value = value; }
        }

        /// <summary>
        /// Stored in the factory under BcForeheadPropertyName, whose value is taken from this
        /// property's own name.
        /// </summary>
        public Option BcForeheadUnmasked
        {
            get { return this.bcForeheadUnmaskedProperty.Value; }
            set { this.bcForeheadUnmaskedProperty.Value = value; }
        }

        public Option BcForeheadUnmaskedNoResponse
        {
            get { return this.bcForeheadUnmaskedNoResponseProperty.Value; }
            set { this.bcForeheadUnmaskedNoResponseProperty.Value = value; }
        }

        public Option BcForeheadUnmaskedVibrotactile
        {
            get { return this.bcForeheadUnmaskedVibrotactileProperty.Value; }
            set { this.bcForeheadUnmaskedVibrotactileProperty.Value = value; }
        }

        public Option BcForeheadMasked
        {
            get { return this.bcForeheadMaskedProperty.Value; }
            set { this.bcForeheadMaskedProperty.Value = value; }
        }

        /// <summary>
        /// The masked forehead properties are declared here with vibrotactile before no response.
        /// That differs from the constants, fields, creation calls and list, but it has no effect,
        /// because every access goes by name.
        /// </summary>
        public Option BcForeheadMaskedVibrotactile
        {
            get { return this.bcForeheadMaskedVibrotactileProperty.Value; }
            set { this.bcForeheadMaskedVibrotactileProperty.Value = value; }
        }

        public Option BcForeheadMaskedNoResponse
        {
            get { return this.bcForeheadMaskedNoResponseProperty.Value; }
            set { this.bcForeheadMaskedNoResponseProperty.Value = value; }
        }

        public Option BcUnspecified
        {
            get { return this.bcUnspecifiedProperty.Value; }
            set { this.bcUnspecifiedProperty.Value = value; }
        }

        public Option BcUnspecifiedNoResponse
        {
            get { return this.bcUnspecifiedNoReponseProperty.Value; }
            set { this.bcUnspecifiedNoReponseProperty.Value = value; }
        }

        public Option BcUnspecifiedVibrotactile
        {
            get { return this.bcUnspecifiedVibrotactileProperty.Value; }
            set { this.bcUnspecifiedVibrotactileProperty.Value = value; }
        }

        public Option SoundField
        {
            get { return this.soundFieldProperty.Value; }
            set { this.soundFieldProperty.Value = value; }
        }

        public Option SoundFieldNoResponse
        {
            get { return this.soundFieldNoResponseProperty.Value; }
            set { this.soundFieldNoResponseProperty.Value = value; }
        }

        public Option SoundFieldMasked
        {
            get { return this.soundFieldMaskedProperty.Value; }
            set { this.soundFieldMaskedProperty.Value = value; }
        }

        public Option SoundFieldMaskedNoResponse
        {
            get { return this.soundFieldMaskedNoResponseProperty.Value; }
            set { this.soundFieldMaskedNoResponseProperty.Value = value; }
        }

        /// <summary>
        /// Labelled from SoundFieldAidedPhrase, not from a resource named after this property. Its
        /// NoResponse partner uses SoundFieldAidedNoResponsePhrase.
        /// </summary>
        public Option SoundFieldHearingAid
        {
            get { return this.soundFieldHearingAidProperty.Value; }
            set { this.soundFieldHearingAidProperty.Value = value; }
        }

        public Option SoundFieldHearingAidNoResponse
        {
            get { return this.soundFieldHearingAidNoResponseProperty.Value; }
            set { this.soundFieldHearingAidNoResponseProperty.Value = value; }
        }

        /// <summary>
        /// Labelled from CochlearImplantPhrase, and the no-response form below from
        /// CochlearImplantNoResponsePhrase. Neither resource name starts with SoundField.
        /// </summary>
        public Option SoundFieldCochlear
        {
            get { return this.soundFieldCochlearProperty.Value; }
            set { this.soundFieldCochlearProperty.Value = value; }
        }

        public Option SoundFieldCochlearNoResponse
        {
            get { return this.soundFieldCochlearNoResponseProperty.Value; }
            set { this.soundFieldCochlearNoResponseProperty.Value = value; }
        }

        public Option MCL
        {
            get { return this.mclProperty.Value; }
            set { this.mclProperty.Value = value; }
        }

        public Option MCLNoResponse
        {
            get { return this.mclNoResponseProperty.Value; }
            set { this.mclNoResponseProperty.Value = value; }
        }

        public Option UCL
        {
            get { return this.uclProperty.Value; }
            set { this.uclProperty.Value = value; }
        }

        public Option UCLNoResponse
        {
            get { return this.uclNoResponseProperty.Value; }
            set { this.uclNoResponseProperty.Value = value; }
        }

        public Option TEN
        {
            get { return this.tenProperty.Value; }
            set { this.tenProperty.Value = value; }
        }

        public Option TENNoResponse
        {
            get { return this.tenNoResponseProperty.Value; }
            set { this.tenNoResponseProperty.Value = value; }
        }

        public Option Tinnitus
        {
            get { return this.tinnitusProperty.Value; }
            set { this.tinnitusProperty.Value = value; }
        }

        public Option TinnitusNoResponse
        {
            get { return this.tinnitusNoResponseProperty.Value; }
            set { this.tinnitusNoResponseProperty.Value = value; }
        }

        public Option GenericNoResponse
        {
            get { return this.genericNoResponseProperty.Value; }
            set { this.genericNoResponseProperty.Value = value; }
        }

        public Option GenericVibrotactile
        {
            get { return this.genericVibrotactileProperty.Value; }
            set { this.genericVibrotactileProperty.Value = value; }
        }

        /// <summary>
        /// Weber and WeberNoResponse are the final pair in every sequence: the last created, the
        /// last filled, the last labelled and the last in the list.
        /// </summary>
        public Option Weber
        {
            get { return this.weberProperty.Value; }
            set { this.weberProperty.Value = value; }
        }

        public Option WeberNoResponse
        {
            get { return this.weberNoResponseProperty.Value; }
            set { this.weberNoResponseProperty.Value = value; }
        }

        /// <summary>
        /// Returns the list built in the constructor, not a fresh read of the current property
        /// values.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            // Null only while construction runs before CreateOptionList, and empty after Dispose.
            // The declared type is IEnumerable, but callers receive the List object itself, so
            // what they enumerate reflects a later rebuild or the Clear in Dispose.
            get { return this.options; }
        }

        #region Bulid options
        /// <summary>
        /// The list captures the Option instances held at the time of the call. Assigning a new
        /// Option through a property setter later changes neither this list nor the PropertyChanged
        /// subscriptions made in the constructor. Forehead masked entries come before forehead
        /// unmasked here, unlike the field and property order, and Options yields them in this
        /// order. With every entry present it holds 41 options.
        /// </summary>
        private void CreateOptionList()
        {
            // Each call allocates a new list and replaces the field. The constructor calls this
            // once, or twice when nulls were removed. Example: with all 41 properties set, the
            // list holds 41 items, RemoveAll drops none and no rebuild follows.
            this.options = new List<Option>
            {
                this.AcUnmasked,
                this.AcNoResponse,
                this.AcVibrotactile,
                this.AcMasked,
                this.AcMaskedNoResponse,
                this.AcMaskedVibrotactile,
                this.BcUnmasked,
                this.BcNoResponse,
                this.BcVibrotactile,
                this.BcMasked,
                this.BcMaskedNoResponse,
                this.BcMaskedVibrotactile,
                this.BcForeheadMasked,
                this.BcForeheadMaskedNoResponse,
                this.BcForeheadMaskedVibrotactile,
                this.BcForeheadUnmasked,
                this.BcForeheadUnmaskedNoResponse,
                this.BcForeheadUnmaskedVibrotactile,
                this.BcUnspecified,
                this.BcUnspecifiedNoResponse,
                this.BcUnspecifiedVibrotactile,
                this.SoundField,
                this.SoundFieldNoResponse,
                this.SoundFieldMasked,
                this.SoundFieldMaskedNoResponse,
                this.SoundFieldHearingAid,
                this.SoundFieldHearingAidNoResponse,
                this.SoundFieldCochlear,
                this.SoundFieldCochlearNoResponse,
                this.MCL,
                this.MCLNoResponse,
                this.UCL,
                this.UCLNoResponse,
                this.TEN,
                this.TENNoResponse,
                this.Tinnitus,
                this.TinnitusNoResponse,
                this.GenericNoResponse,
                this.GenericVibrotactile,
                this.Weber,
                this.WeberNoResponse
            };
        }
        #endregion

        /// <summary>
        /// This serves both as the change callback given to each property and as the handler
        /// attached to each Option. It re-raises the name carried by the incoming event. For an
        /// event raised by an Option, that is the name of the Option member that changed, so a
        /// listener cannot tell from the name alone which legend entry it belongs to.
        /// </summary>
        private void OptionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only e.PropertyName is passed on. The sender argument is not used, so listeners on
            // this object cannot tell from this call which Option or Property raised it.
            this.RaisePropertyChangedEvent(e.PropertyName);
        }
        #region Serialize

        /// <summary>
        /// The serializer name is set and the version written before the factory writes the
        /// property values. Moniker and VersionValue both go into the saved output, so changing
        /// either changes what is written.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // Set before anything is written, so the version and every property value are written
            // after the name is in place.
            serializer.Name = Moniker;
            // The version is written ahead of the values. The loading constructor in this class
            // hands the source straight to DeserializerValueChooser and does not read a version
            // itself.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            // Writes the properties the factory holds. Labels are assigned from resources on every
            // construction, so any label read back from a saved source is replaced when it loads.
            this.propertyFactory.Serialize(serializer);
        }

        #endregion
        /// <summary>
        /// Reflects the change tracking kept by the property factory across all properties;
        /// ResetIsChanged below clears it there.
        /// </summary>
        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            // Delegates to the same factory that IsChanged reads, so the reset and the query act
            // on one record.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// The base is disposed first, then the factory, and then the list is emptied, so Options
        /// yields nothing afterwards.
        /// </summary>
        public override void Dispose()
        {
            // The base teardown runs while the factory and its properties are still live; only
            // then is the factory disposed.
            base.Dispose();
            this.propertyFactory.Dispose();
            // The list is cleared rather than set to null, so Options stays non-null after Dispose
            // and enumerating it yields nothing.
            this.options.Clear();
        }

        /// <summary>
        /// The lambda arrives as an expression tree for TypeUtil to read the member name from. No
        /// instance exists when the static fields above call this.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AudiometryLegendOptions, object>> propertyExpression)
        {
            // The parameter type fixes the lambda's input to this class, so only members of
            // AudiometryLegendOptions can be named. A misspelled member fails to compile rather
            // than producing a wrong string.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Reached through CtorHelper during default and copy construction; the load path calls
        /// SetOptionsLabelValue directly instead.
        /// </summary>
        protected override void SetOptionLabels()
        {
            this.SetOptionsLabelValue();
        }
        /// <summary>
        /// No tooltips are set for the legend options; only labels are assigned.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Every property value must be non-null here, since each line sets Label through it; both
        /// constructor paths call this only after filling missing values. Labels always come from
        /// the resource strings and replace any label carried by loaded or copied options. The
        /// hearing-aid and cochlear entries use resources named Aided and CochlearImplant rather
        /// than their property names.
        /// </summary>
        private void SetOptionsLabelValue()
        {
            // Each line reads Value from the field rather than through the public getter; both
            // return the same instance.
            this.acUnmaskedProperty.Value.Label = Resources.AcUnmaskedPhrase;
            // The resource used here is AcNoRespsePhrase, spelled as it stands in Resources.
            // Renaming that resource means changing this line as well.
            this.acNoResponseProperty.Value.Label = Resources.AcNoRespsePhrase;
            this.acVibrotactileProperty.Value.Label = Resources.AcVibrotactilePhrase;

            this.acMaskedProperty.Value.Label = Resources.AcMaskedPhrase;
            this.acMaskedNoResponseProperty.Value.Label = Resources.AcMaskedNoResponsePhrase;
            this.acMaskedVibrotactileProperty.Value.Label = Resources.AcMaskedVibrotactilePhrase;

            this.bcUnmaskedProperty.Value.Label = Resources.BcUnmaskedPhrase;
            this.bcNoReponseProperty.Value.Label = Resources.BcNoResponsePhrase;
            this.bcVibrotactileProperty.Value.Label = Resources.BcVibrotactilePhrase;

            this.bcMaskedProperty.Value.Label = Resources.BcMaskedPhrase;
            this.bcMaskedNoReponseProperty.Value.Label = Resources.BcMaskedNoResponsePhrase;
            this.bcMaskedVibrotactileProperty.Value.Label = Resources.BcMaskedVibrotactilePhrase;

            // The forehead labels run unmasked first and then masked, each group in plain,
            // no-response and vibrotactile order.
            this.bcForeheadUnmaskedProperty.Value.Label = Resources.BcForeheadUnmaskedPhrase;
            this.bcForeheadUnmaskedNoResponseProperty.Value.Label = Resources.BcForeheadUnmaskedNoResponsePhrase;
            this.bcForeheadUnmaskedVibrotactileProperty.Value.Label = Resources.BcForeheadUnmaskedVibrotactilePhrase;
            this.bcForeheadMaskedProperty.Value.Label = Resources.BcForeheadMaskedPhrase;
            this.bcForeheadMaskedNoResponseProperty.Value.Label = Resources.BcForeheadMaskedNoResponsePhrase;
            this.bcForeheadMaskedVibrotactileProperty.Value.Label = Resources.BcForeheadMaskedVibrotactilePhrase;

            this.bcUnspecifiedProperty.Value.Label = Resources.BcUnspecifiedPhrase;
            this.bcUnspecifiedNoReponseProperty.Value.Label = Resources.BcUnspecifiedNoResponsePhrase;
            this.bcUnspecifiedVibrotactileProperty.Value.Label = Resources.BcUnspecifiedVibrotactilePhrase;

            this.soundFieldProperty.Value.Label = Resources.SoundFieldPhrase;
            this.soundFieldNoResponseProperty.Value.Label = Resources.SoundFieldNoResponsePhrase;
            this.soundFieldMaskedProperty.Value.Label = Resources.SoundFieldMaskedPhrase;
            this.soundFieldMaskedNoResponseProperty.Value.Label = Resources.SoundFieldMaskedNoResponsePhrase;
            this.soundFieldHearingAidProperty.Value.Label = Resources.SoundFieldAidedPhrase;
            this.soundFieldHearingAidNoResponseProperty.Value.Label = Resources.SoundFieldAidedNoResponsePhrase;
            this.soundFieldCochlearProperty.Value.Label = Resources.CochlearImplantPhrase;
            this.soundFieldCochlearNoResponseProperty.Value.Label = Resources.CochlearImplantNoResponsePhrase;

            // The resource names in this block are mixed case (Mcl, Ucl, Ten), while the
            // properties they label are upper case.
            this.mclProperty.Value.Label = Resources.MclPhrase;
            this.mclNoResponseProperty.Value.Label = Resources.MclNoResponsePhrase;
            this.uclProperty.Value.Label = Resources.UclPhrase;
            this.uclNoResponseProperty.Value.Label = Resources.UclNoResponsePhrase;
            this.tenProperty.Value.Label = Resources.TenPhrase;
            this.tenNoResponseProperty.Value.Label = Resources.TenNoResponsePhrase;
            this.tinnitusProperty.Value.Label = Resources.TinnitusPhrase;
            this.tinnitusNoResponseProperty.Value.Label = Resources.TinnitusNoResponsePhrase;
            this.genericNoResponseProperty.Value.Label = Resources.GenericNoResponsePhrase;
            this.genericVibrotactileProperty.Value.Label = Resources.GenericVibrotactilePhrase;
            this.weberProperty.Value.Label = Resources.WeberPhrase;
            this.weberNoResponseProperty.Value.Label = Resources.WeberNoResponsePhrase;
        }

        #region Missing options

        /// <summary>
        /// Called by CtorHelper before SetOptionLabels. The load path bypasses this override and
        /// calls SetMissingOptionsValue with true itself.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            // Passing false makes any missing entry checked, matching the all-checked defaults.
            this.SetMissingOptionsValue(false);
        }

        /// <summary>
        /// Missing means the property holds null. The argument is inverted to get the selection for
        /// new entries: true gives unchecked options, false gives checked ones. Values already
        /// present are left as they are, including their selection. Each new Option gets the same
        /// name string its property was created with.
        /// </summary>
        private void SetMissingOptionsValue(bool ifNotExistSetIsSelectedToFalse)
        {

            // Worked example: the load path passes true, so isSelected is false, and a missing
            // AcUnmasked becomes new Option(false, AcUnmaskedPropertyName). CheckMissingOptions
            // passes false, so isSelected is true and the same gap is filled with new Option(true,
            // AcUnmaskedPropertyName).
            bool isSelected = !ifNotExistSetIsSelectedToFalse;
            // Each check is independent, so one missing entry is filled without touching the
            // others. These assignments happen before the constructor attaches its handlers to the
            // Options.
            if (this.acUnmaskedProperty.Value == null)
            {
                this.acUnmaskedProperty.Value = new Option(isSelected, AcUnmaskedPropertyName);
            }

            if (this.acNoResponseProperty.Value == null)
            {
                this.acNoResponseProperty.Value = new Option(isSelected, AcNoResponsePropertyName);
            }

            if (this.acVibrotactileProperty.Value == null)
            {
                this.acVibrotactileProperty.Value = new Option(isSelected, AcVibrotactilePropertyName);
            }

            if (this.acMaskedProperty.Value == null)
            {
                this.acMaskedProperty.Value = new Option(isSelected, AcMaskedPropertyName);
            }

            if (this.acMaskedNoResponseProperty.Value == null)
            {
                this.acMaskedNoResponseProperty.Value = new Option(isSelected, AcMaskedNoResponsePropertyName);
            }

            if (this.acMaskedVibrotactileProperty.Value == null)
            {
                this.acMaskedVibrotactileProperty.Value = new Option(isSelected, AcMaskedVibrotactilePropertyName);
            }

            if (this.bcUnmaskedProperty.Value == null)
            {
                this.bcUnmaskedProperty.Value = new Option(isSelected, BcUnmaskedPropertyName);
            }

            if (this.bcNoReponseProperty.Value == null)
            {
                this.bcNoReponseProperty.Value = new Option(isSelected, BcNoResponsePropertyName);
            }

            if (this.bcVibrotactileProperty.Value == null)
            {
                this.bcVibrotactileProperty.Value = new Option(isSelected, BcVibrotactilePropertyName);
            }

            if (this.bcMaskedProperty.Value == null)
            {
                this.bcMaskedProperty.Value = new Option(isSelected, BcMaskedPropertyName);
            }

            if (this.bcMaskedNoReponseProperty.Value == null)
            {
                this.bcMaskedNoReponseProperty.Value = new Option(isSelected, BcMaskedNoResponsePropertyName);
            }

            if (this.bcMaskedVibrotactileProperty.Value == null)
            {
                this.bcMaskedVibrotactileProperty.Value = new Option(isSelected, BcMaskedVibrotactilePropertyName);
            }

            if (this.bcForeheadUnmaskedProperty.Value == null)
            {
                // The forehead-unmasked fill uses BcForeheadPropertyName, the same constant the
                // property was created under, so the new Option's name matches the name the
                // property is stored under.
                this.bcForeheadUnmaskedProperty.Value = new Option(isSelected, BcForeheadPropertyName);
            }

            if (this.bcForeheadUnmaskedNoResponseProperty.Value == null)
            {
                this.bcForeheadUnmaskedNoResponseProperty.Value = new Option(isSelected, BcForeheadNoResponsePropertyName);
            }

            if (this.bcForeheadUnmaskedVibrotactileProperty.Value == null)
            {
                this.bcForeheadUnmaskedVibrotactileProperty.Value = new Option(isSelected, BcForeheadVibrotactilePropertyName);
            }

            if (this.bcForeheadMaskedProperty.Value == null)
            {
                this.bcForeheadMaskedProperty.Value = new Option(isSelected, BcForeheadMaskedPropertyName);
            }

            if (this.bcForeheadMaskedNoResponseProperty.Value == null)
            {
                this.bcForeheadMaskedNoResponseProperty.Value = new Option(isSelected, BcForeheadMaskedNoResponsePropertyName);
            }

            if (this.bcForeheadMaskedVibrotactileProperty.Value == null)
            {
                this.bcForeheadMaskedVibrotactileProperty.Value = new Option(isSelected, BcForeheadMaskedVibrotactilePropertyName);
            }

            if (this.bcUnspecifiedProperty.Value == null)
            {
                this.bcUnspecifiedProperty.Value = new Option(isSelected, BcUnspecifiedPropertyName);
            }

            if (this.bcUnspecifiedNoReponseProperty.Value == null)
            {
                this.bcUnspecifiedNoReponseProperty.Value = new Option(isSelected, BcUnspecifiedNoResponsePropertyName);
            }

            if (this.bcUnspecifiedVibrotactileProperty.Value == null)
            {
                this.bcUnspecifiedVibrotactileProperty.Value = new Option(isSelected, BcUnspecifiedVibrotactilePropertyName);
            }

            if (this.soundFieldProperty.Value == null)
            {
                this.soundFieldProperty.Value = new Option(isSelected, SoundFieldPropertyName);
            }

            if (this.soundFieldNoResponseProperty.Value == null)
            {
                this.soundFieldNoResponseProperty.Value = new Option(isSelected, SoundFieldNoResponsePropertyName);
            }

            if (this.soundFieldMaskedProperty.Value == null)
            {
                this.soundFieldMaskedProperty.Value = new Option(isSelected, SoundFieldMaskedPropertyName);
            }

            if (this.soundFieldMaskedNoResponseProperty.Value == null)
            {
                this.soundFieldMaskedNoResponseProperty.Value = new Option(isSelected, SoundFieldMaskedNoResponsePropertyName);
            }

            if (this.soundFieldHearingAidProperty.Value == null)
            {
                this.soundFieldHearingAidProperty.Value = new Option(isSelected, SoundFieldHearingAidPropertyName);
            }

            if (this.soundFieldHearingAidNoResponseProperty.Value == null)
            {
                this.soundFieldHearingAidNoResponseProperty.Value = new Option(isSelected, SoundFieldHearingAidNoResponsePropertyName);
            }

            if (this.soundFieldCochlearProperty.Value == null)
            {
                this.soundFieldCochlearProperty.Value = new Option(isSelected, SoundFieldCochlearPropertyName);
            }

            if (this.soundFieldCochlearNoResponseProperty.Value == null)
            {
                this.soundFieldCochlearNoResponseProperty.Value = new Option(isSelected, SoundFieldCochlearNoResponsePropertyName);
            }

            if (this.mclProperty.Value == null)
            {
                this.mclProperty.Value = new Option(isSelected, MCLPropertyName);
            }

            if (this.mclNoResponseProperty.Value == null)
            {
                this.mclNoResponseProperty.Value = new Option(isSelected, MCLNoResponsePropertyName);
            }

            if (this.uclProperty.Value == null)
            {
                this.uclProperty.Value = new Option(isSelected, UCLPropertyName);
            }

            if (this.uclNoResponseProperty.Value == null)
            {
                this.uclNoResponseProperty.Value = new Option(isSelected, UCLNoResponsePropertyName);
            }

            if (this.tenProperty.Value == null)
            {
                this.tenProperty.Value = new Option(isSelected, TENPropertyName);
            }

            if (this.tenNoResponseProperty.Value == null)
            {
                this.tenNoResponseProperty.Value = new Option(isSelected, TENNoResponsePropertyName);
            }

            if (this.tinnitusProperty.Value == null)
            {
                this.tinnitusProperty.Value = new Option(isSelected, TinnitusPropertyName);
            }

            if (this.tinnitusNoResponseProperty.Value == null)
            {
                this.tinnitusNoResponseProperty.Value = new Option(isSelected, TinnitusNoResponsePropertyName);
            }

            if (this.genericNoResponseProperty.Value == null)
            {
                this.genericNoResponseProperty.Value = new Option(isSelected, GenericNoResponsePropertyName);
            }

            if (this.genericVibrotactileProperty.Value == null)
            {
                this.genericVibrotactileProperty.Value = new Option(isSelected, GenericVibrotactilePropertyName);
            }

            if (this.weberProperty.Value == null)
            {
                this.weberProperty.Value = new Option(isSelected, WeberPropertyName);
            }

            if (this.weberNoResponseProperty.Value == null)
            {
                // This is the last fill. After it each of the 41 properties holds an Option, which
                // SetOptionsLabelValue and CreateOptionList depend on.
                this.weberNoResponseProperty.Value = new Option(isSelected, WeberNoResponsePropertyName);
            }
        }
        #endregion

        /// <summary>
        /// Plain holder implementing the interface so a DelegateValueChooser can supply starting
        /// values. Any property not set stays null.
        /// </summary>
        private class Initializer : IAudiometryLegendOptions
        {
            /// <summary>
            /// Auto-properties with no logic. The chooser reads each one through the member named
            /// in the matching ChooseSerializable lambda, so a property left unset here gives the
            /// chooser nothing for that entry.
            /// </summary>
            public Option AcUnmasked { get; set; }

            public Option AcNoResponse { get; set; }

            public Option AcVibrotactile { get; set; }

            public Option AcMasked { get; set; }

            public Option AcMaskedNoResponse { get; set; }

            public Option AcMaskedVibrotactile { get; set; }

            public Option BcUnmasked { get; set; }

            public Option BcNoResponse { get; set; }

            public Option BcVibrotactile { get; set; }

            public Option BcMasked { get; set; }

            public Option BcMaskedNoResponse { get; set; }

            public Option BcMaskedVibrotactile { get; set; }

            public Option BcForeheadUnmasked { get; set; }

            public Option BcForeheadUnmaskedNoResponse { get; set; }

            public Option BcForeheadUnmaskedVibrotactile { get; set; }

            public Option BcForeheadMasked { get; set; }

            public Option BcForeheadMaskedNoResponse { get; set; }

            public Option BcForeheadMaskedVibrotactile { get; set; }

            public Option BcUnspecified { get; set; }

            public Option BcUnspecifiedNoResponse { get; set; }

            public Option BcUnspecifiedVibrotactile { get; set; }

            public Option SoundField { get; set; }

            public Option SoundFieldNoResponse { get; set; }

            public Option SoundFieldMasked { get; set; }

            public Option SoundFieldMaskedNoResponse { get; set; }

            public Option SoundFieldHearingAid { get; set; }

            public Option SoundFieldHearingAidNoResponse { get; set; }

            public Option SoundFieldCochlear { get; set; }

            public Option SoundFieldCochlearNoResponse { get; set; }

            public Option MCL { get; set; }

            public Option MCLNoResponse { get; set; }

            public Option UCL { get; set; }

            public Option UCLNoResponse { get; set; }

            public Option TEN { get; set; }

            public Option TENNoResponse { get; set; }

            public Option Tinnitus { get; set; }

            public Option TinnitusNoResponse { get; set; }

            public Option GenericNoResponse { get; set; }

            public Option GenericVibrotactile { get; set; }

            public Option Weber { get; set; }

            /// <summary>
            /// Initializer has to implement every IAudiometryLegendOptions member, so a member
            /// added to the interface needs a property here as well as in the outer class.
            /// </summary>
            public Option WeberNoResponse { get; set; }
        }
    }
}
