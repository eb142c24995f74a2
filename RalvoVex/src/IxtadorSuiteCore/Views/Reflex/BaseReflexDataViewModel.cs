/*
 * Holds the data for one acoustic reflex entry: ear, probe tone, stimulus, stimulus ear status,
 * immittance, intensity, pressure, label and source device. Each value sits in a Property created
 * through a PropertyFactory that reports changes to OnPropertyChangedEvent. Public members mostly
 * read these values and turn them into display text from resource phrases. A one-letter ear
 * abbreviation is added only when the source device is TympStarPro. Values come from the copy
 * constructor or from derived classes through the protected fields and setters, and Dispose
 * releases the base before the factory.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class BaseReflexDataViewModel : VariableGraphViewModel
    {
        #region Public Constants

        /// <summary>
        /// Each name is taken from a lambda over the public property, so the string follows a
        /// rename of that property. The constructor registers each backing Property under these
        /// names.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(p => p.Ear);
        public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);
        public static readonly string StimulusPropertyName = GetPropertyName(p => p.Stimulus);
        public static readonly string StimulusEarPropertyName = GetPropertyName(p => p.StimulusEar);
        public static readonly string ImmittancePropertyName = GetPropertyName(p => p.Immittance);
        public static readonly string ImmittanceDisplayStringPropertyName = GetPropertyName(p => p.ImmittanceDisplayString);
        public static readonly string IntensityPropertyName = GetPropertyName(p => p.Intensity);
        public static readonly string IsTestFoundPropertyName = GetPropertyName(p => p.IsTestFound);
        /// <summary>
        /// The constant's name says TympanogramPressure, but the lambda reads the Pressure
        /// property, so the registered name is that of Pressure.
        /// </summary>
        public static readonly string TympanogramPressurePropertyName = GetPropertyName(p => p.Pressure);
        public static readonly string StimulusLabelPropertyName = GetPropertyName(p => p.StimulusLabel);
        public static readonly string OriginalDevicePropertyName = GetPropertyName(p => p.OriginalDevice);

        #endregion Public Constants

        #region Protected Fields

        /// <summary>
        /// Being readonly, these fields can only be assigned by the constructor, which fills them
        /// through the factory's out parameters; derived classes may still change their Value.
        /// </summary>
        protected readonly Property<ValbeLia.IxtadorCore.Domain.Model.Ear> earProperty;
        protected readonly Property<ProbeTone> probeToneProperty;
        protected readonly Property<Stimulus> stimulusProperty;
        protected readonly Property<StimulusEarStatus> stimulusEarProperty;
        protected readonly Property<AdmittanceStatus> immittanceProperty;
        protected readonly Property<string> immittanceDisplayStringProperty;
        protected readonly Property<Decibel> intensityProperty;
        protected readonly Property<bool> isTestFoundProperty;
        protected readonly Property<ValbeLia.IxtadorCore.Framework.Pressure> pressureProperty;
        protected readonly Property<string> stimulusLabelProperty;
        protected readonly Property<TympanometerTypes> originalDeviceProperty;
        protected readonly ITympanometryBaseConfiguration configuration;

        #endregion Protected Fields

        #region Private Fields

        /// <summary>
        /// Creates every backing property and is disposed in Dispose, so it lives as long as the
        /// view model.
        /// </summary>
        private readonly PropertyFactory<BaseReflexDataViewModel> propertyFactory;

        #endregion Private Fields

        #region Public Constructors

        public BaseReflexDataViewModel(ITympanometryBaseConfiguration configuration, bool designMode)
        {
            this.configuration = configuration;
            IsDesignMode = designMode;
            // The factory must exist before any CreateProperty call. Every property it creates
            // reports changes through OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<BaseReflexDataViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty);
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty);
            propertyFactory.CreateProperty(StimulusPropertyName, out stimulusProperty);
            propertyFactory.CreateProperty(StimulusEarPropertyName, out stimulusEarProperty);
            propertyFactory.CreateProperty(ImmittancePropertyName, out immittanceProperty);
            propertyFactory.CreateProperty(ImmittanceDisplayStringPropertyName, out immittanceDisplayStringProperty);
            propertyFactory.CreateProperty(IntensityPropertyName, out intensityProperty);
            propertyFactory.CreateProperty(IsTestFoundPropertyName, out isTestFoundProperty);
            propertyFactory.CreateProperty(TympanogramPressurePropertyName, out pressureProperty);
            propertyFactory.CreateProperty(StimulusLabelPropertyName, out stimulusLabelProperty);
            propertyFactory.CreateProperty(OriginalDevicePropertyName, out originalDeviceProperty);

            // In design mode the stimulus ear gets its enumeration default and IsTestFound is
            // false, so Pressure shows the no-data phrase instead of a formatted value.
            if (designMode)
            {
                stimulusEarProperty.Value = Enumeration<StimulusEarStatus>.DefaultValue;
                IsTestFound = false;
            }
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="copy"></param>
        protected BaseReflexDataViewModel(BaseReflexDataViewModel copy)
            : this(copy.Configuration, copy.IsDesignMode)
        {
            // The chained constructor has already created every property, so only values are
            // copied here. IsTestFound is not among them, and the copy keeps whatever value that
            // property starts with.
            earProperty.Value = copy.Ear;
            probeToneProperty.Value = copy.ProbeTone;
            stimulusProperty.Value = copy.Stimulus;
            stimulusEarProperty.Value = copy.StimulusEar;
            immittanceProperty.Value = copy.Immittance;
            intensityProperty.Value = copy.intensityProperty.Value;
            pressureProperty.Value = copy.pressureProperty.Value;
            stimulusLabelProperty.Value = copy.stimulusLabelProperty.Value;
            originalDeviceProperty.Value = copy.originalDeviceProperty.Value;

            // The display string is seeded from immittance's plain ToString only when immittance
            // is set. The ImmittanceDisplayString getter later replaces it with the ear-suffixed
            // form where that applies.
            if (immittanceProperty.Value != null)
            {
                immittanceDisplayStringProperty.Value = immittanceProperty.Value.ToString();
            }
        }

        #endregion Public Constructors

        #region Public Properties

        public Ear Ear => earProperty.Value;

        public ProbeTone ProbeTone => probeToneProperty.Value;

        public Stimulus Stimulus => stimulusProperty.Value;

        public StimulusEarStatus StimulusEar => stimulusEarProperty.Value;

        public AdmittanceStatus Immittance
        {
            get => immittanceProperty.Value;
            protected set => immittanceProperty.Value = value;
        }

        /// <summary>
        /// Derived view models may assign this through the protected setter.
        /// </summary>
        public string ImmittanceDisplayString
        {
            get
            {
                // Each read recomputes the string and writes it back into its property whenever
                // immittance is non-null, so a value assigned through the setter only survives
                // while immittance is null.
                if (immittanceProperty?.Value != null && immittanceDisplayStringProperty != null)
                {
                    immittanceDisplayStringProperty.Value = GetImmittanceDisplayString();
                }

                // If the backing property is missing, an empty string is returned rather than
                // null.
                return immittanceDisplayStringProperty == null ? string.Empty : immittanceDisplayStringProperty.Value;
            }

            protected set => immittanceDisplayStringProperty.Value = value;
        }

        /// <summary>
        /// Starts from the interpolated immittance, which is empty when immittance is null. For a
        /// left or right ear on a TympStarPro it appends " - " and the first character of the ear's
        /// ToString. For example, if immittance prints as X and the ear as Left, the result is "X -
        /// L".
        /// </summary>
        public string GetImmittanceDisplayString()
        {
            string value = $"{Immittance}";

            if (Ear != null)
            {
                if (Ear.Equals(Ear.Left) || Ear.Equals(Ear.Right))
                {
                    if (originalDeviceProperty != null
                        && OriginalDevice.Equals(TympanometerTypes.TympStarPro))
                    {
                        value = $"{Immittance} - {Ear.ToString().Substring(0, 1)}";
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns null, not an empty string, when no intensity is set.
        /// </summary>
        public string Intensity => intensityProperty.Value?.Format();

        public string Pressure
        {
            get
            {
                // A reflex not found shows the no-data phrase whatever pressure is stored.
                // Otherwise the formatted pressure is returned, or null when there is none.
                if (IsTestFound == false)
                {
                    return Resources.NoDataPhrase;
                }

                return pressureProperty.Value?.Format();
            }
        }

        public string StimulusLabel => stimulusLabelProperty.Value;

        public TympanometerTypes OriginalDevice => originalDeviceProperty.Value;

        protected ITympanometryBaseConfiguration Configuration => configuration;

        public bool IsTestFound
        {
            get => isTestFoundProperty.Value;
            set => isTestFoundProperty.Value = value;
        }

        /// <summary>
        /// Returns empty if the stimulus ear or the stimulus is missing. Otherwise the label is
        /// built as header, optional pulsed or steady phrase, stimulus name, optional Hz phrase and
        /// optional ear letter.
        /// </summary>
        public string GetStimlusLabelString(bool paramIsTested)
        {
            if (StimulusEar == null || Stimulus == null)
            {
                return string.Empty;
            }

            // Maps pulsed statuses to the pulsed phrase and steady statuses to the steady phrase;
            // every other status gives an empty string, which later selects the shorter label
            // forms.
            Func<StimulusEarStatus, string> ipsiContraTestLabel =
                property => StimulusEarStatus.PulsedContralateral.Equals(property) || StimulusEarStatus.PulsedIpsilateral.Equals(property) ? Resources.PulsedPhrase :
                StimulusEarStatus.SteadyContralateral.Equals(property) || StimulusEarStatus.SteadyIpsilateral.Equals(property) ? Resources.SteadyPhrase : string.Empty;

            string ipsiContraTestHeaderLabel = string.Empty;

            // Four ipsilateral statuses give the ipsi header and three contralateral ones the
            // contra header. Any other status leaves the header empty, so the label then starts
            // with " - ".
            if (stimulusEarProperty.Value.EqualsOneOf(StimulusEarStatus.Ipsilateral, StimulusEarStatus.IpsilateralNone, StimulusEarStatus.SteadyIpsilateral, StimulusEarStatus.PulsedIpsilateral))
            {
                ipsiContraTestHeaderLabel = Resources.IpsiShortPhrase;
            }
            else if (stimulusEarProperty.Value.EqualsOneOf(StimulusEarStatus.PulsedContralateral, StimulusEarStatus.ContralateralNone, StimulusEarStatus.SteadyContralateral))
            {
                ipsiContraTestHeaderLabel = Resources.ContraShortPhrase;
            }

            string label = string.Empty;

            // Untested entries never get an ear letter. For example, a pulsed ipsilateral 1000
            // stimulus gives IpsiShortPhrase, a space, PulsedPhrase, " - 1000 ", then HzPhrase.
            if (paramIsTested == false)
            {
                label = ipsiContraTestLabel(stimulusEarProperty.Value) == string.Empty ? ipsiContraTestHeaderLabel + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase : ipsiContraTestHeaderLabel + " " + ipsiContraTestLabel(stimulusEarProperty.Value) + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase;
            }
            else
            {
                // Ear must be set on this path, since Equals is called on it. A contra header uses
                // the opposite ear's letter, because the stimulus is in the other ear; any other
                // header uses the tested ear's letter.
                string earAbbreviation = string.Empty;
                if (ipsiContraTestHeaderLabel.Equals(Resources.ContraShortPhrase))
                {
                    if (Ear.Equals(Ear.Left))
                    {
                        earAbbreviation = Ear.Right.ToString().Substring(0, 1);
                    }
                    else if (Ear.Equals(Ear.Right))
                    {
                        earAbbreviation = Ear.Left.ToString().Substring(0, 1);
                    }
                }
                else
                {
                    if (Ear.Equals(Ear.Left))
                    {
                        earAbbreviation = Ear.Left.ToString().Substring(0, 1);
                    }
                    else if (Ear.Equals(Ear.Right))
                    {
                        earAbbreviation = Ear.Right.ToString().Substring(0, 1);
                    }
                }

                // With no pulsed or steady phrase the header is followed directly by " - ".
                if (ipsiContraTestLabel(stimulusEarProperty.Value) == string.Empty)
                {
                    // Only these five tones get the Hz phrase after the stimulus name. In every
                    // branch the ear letter is appended only for TympStarPro.
                    if (Stimulus.EqualsOneOf(Stimulus.Tone250Hz, Stimulus.Tone500Hz, Stimulus.Tone1000Hz, Stimulus.Tone2000Hz, Stimulus.Tone4000Hz))
                    {
                        label = originalDeviceProperty.Value.Equals(TympanometerTypes.TympStarPro) ? ipsiContraTestHeaderLabel + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase + " - " + earAbbreviation : ipsiContraTestHeaderLabel + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase;
                    }
                    else
                    {
                        label = originalDeviceProperty.Value.Equals(TympanometerTypes.TympStarPro) ? ipsiContraTestHeaderLabel + " - " + Stimulus.LinguaFranca + " - " + earAbbreviation : ipsiContraTestHeaderLabel + " - " + Stimulus.LinguaFranca;
                    }
                }
                else if (Stimulus.EqualsOneOf(Stimulus.Tone250Hz, Stimulus.Tone500Hz, Stimulus.Tone1000Hz, Stimulus.Tone2000Hz, Stimulus.Tone4000Hz))
                {
                    label = originalDeviceProperty.Value.Equals(TympanometerTypes.TympStarPro) ? ipsiContraTestHeaderLabel + " " + ipsiContraTestLabel(stimulusEarProperty.Value) + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase + " - " + earAbbreviation : ipsiContraTestHeaderLabel + " " + ipsiContraTestLabel(stimulusEarProperty.Value) + " - " + Stimulus.LinguaFranca + " " + Resources.HzPhrase;
                }
                else
                {
                    label = originalDeviceProperty.Value.Equals(TympanometerTypes.TympStarPro) ? ipsiContraTestHeaderLabel + " " + ipsiContraTestLabel(stimulusEarProperty.Value) + " - " + Stimulus.LinguaFranca + " - " + earAbbreviation : ipsiContraTestHeaderLabel + " " + ipsiContraTestLabel(stimulusEarProperty.Value) + " - " + Stimulus.LinguaFranca;
                }
            }

            return label;
        }

        /// <summary>
        /// Gives the first character of the ear's ToString, or of the opposite ear's when
        /// getOppositeEar is true. A null ear, or one that is neither left nor right, gives an
        /// empty string.
        /// </summary>
        public string GetEarAbbreviation(bool getOppositeEar)
        {
            string earAbbreviation = string.Empty;

            if (Ear == null || Ear.Equals(Ear.Left) == false && Ear.Equals(Ear.Right) == false)
            {
                return earAbbreviation;
            }

            if (getOppositeEar)
            {
                if (Ear.Equals(Ear.Left))
                {
                    earAbbreviation = Ear.Right.ToString().Substring(0, 1);
                }
                else if (Ear.Equals(Ear.Right))
                {
                    earAbbreviation = Ear.Left.ToString().Substring(0, 1);
                }
            }
            else
            {
                if (Ear.Equals(Ear.Left))
                {
                    earAbbreviation = Ear.Left.ToString().Substring(0, 1);
                }
                else if (Ear.Equals(Ear.Right))
                {
                    earAbbreviation = Ear.Right.ToString().Substring(0, 1);
                }
            }

            return earAbbreviation;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The lambda returns object, which lets value-type properties such as IsTestFound be named
        /// as well as reference types.
        /// </summary>
        public static string GetPropertyName(System.Linq.Expressions.Expression<Func<BaseReflexDataViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<BaseReflexDataViewModel>(propertyExpression);
        }

        /// <summary>
        /// The base is disposed first, then the factory that owns the backing properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
        }

        #endregion Public Methods
    }
}
