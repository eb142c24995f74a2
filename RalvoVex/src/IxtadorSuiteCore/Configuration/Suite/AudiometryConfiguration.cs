/*
 * Holds the audiometry display settings: graph connection, overlay switches, pure-tone-average
 * frequencies, hearing-loss boundaries, speech-banana edges and phoneme points. Most of them live
 * in Property objects made by one PropertyFactory that is given the change callback. All three
 * constructors funnel into CtorHelper with a value chooser: a private Initializer filled with
 * built-in defaults, a deserializer over an object source whose version must match, or another
 * configuration to copy. The list setters drop nulls and duplicates and fall back to empty or
 * default lists, and the hearing-loss setter throws ConstraintException for a set out of order.
 * CreateAudiometryConfiguration reads the XML file and Save writes it through Serialize; both log
 * failures instead of throwing. A change handler keeps the serial-number set in step with the
 * chosen serial number.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;

using NLog;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;

using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Interfaces;

using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;

using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    #region AudiometryConfiguration
    // Defines the configuration for audiometry, such as how graphs are connected, which overlays
    // are shown, and which frequencies make up the pure-tone averages.

    public class AudiometryConfiguration : NotifyPropertyChanged, IAudiometryConfiguration
    {
        
        #region Public Methods and Parameters 

        /// <summary>
        /// Builds a configuration from built-in defaults by wrapping an Initializer in a
        /// DelegateValueChooser, so it reaches the same CtorHelper path as a loaded or copied
        /// configuration.
        /// </summary>
        public AudiometryConfiguration()
        {
            // Only the frequency and list members are filled in; every other Initializer member
            // keeps its type default, so the bools start false.
            var initializer = new Initializer
            {
                AirConductionPureToneAverageFrequencies = DefaultAirConductionPureToneAverageFrequencies,
                BoneConductionPureToneAverageFrequencies = DefaultBoneConductionPureToneAverageFrequencies,
                HearingLossBoundaries = DefaultHearingLossBoundariesList,
                SpeechBananaTopEdgePoints = DefaultTopEdgeSpeechBananaPointsList,
                SpeechBananaBottomEdgePoints = DefaultBottomEdgeSpeechBananaPointsList,
                PhonemePoints = DefaultPhonemePointsList

            };
            CtorHelper(new DelegateValueChooser<IAudiometryConfiguration>(initializer));
        }

        /// <summary>
        /// Rebuilds a configuration from serialized data; CreateValueChooser throws for a
        /// mismatched version before CtorHelper runs, so no partly built object results.
        /// </summary>
        public AudiometryConfiguration(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Copies another configuration by reading each of its properties through the chooser; the
        /// Default* lists are not taken from the source but rebuilt from the statics in CtorHelper.
        /// </summary>
        public AudiometryConfiguration(IAudiometryConfiguration audiometryConfigurationToClone) 
        {
            CtorHelper(new DelegateValueChooser<IAudiometryConfiguration>(
                ArgumentUtil.VerifyMandatoryArgument(audiometryConfigurationToClone, "audiometryConfigurationToClone")));
        }
        
        /// <summary>
        /// Creates each Property with the initial value the chooser gives for that property's
        /// selector, then replaces null lists, view and masked display so getters and the Clear
        /// calls in Dispose do not meet null for them.
        /// </summary>
        private void CtorHelper(IValueChooser<IAudiometryConfiguration> initialValueChooser)
        {
            // The class reaches its properties for serialization, equality, hashing and disposal
            // only through this factory, so a setting kept outside it takes part in none of these.
            propertyFactory = new PropertyFactory<AudiometryConfiguration>(OnPropertyChangedEvent);

            // bool properties
            propertyFactory.CreateProperty(
                AreGraphsFullyConnectedPropertyName,
                out areGraphsFullyConnectedProperty,
                initialValueChooser.Choose(p => p.AreGraphsFullyConnected));

            propertyFactory.CreateProperty(
                UseBoneSymbolConnectionPropertyName,
                out useBoneSymbolConnectionProperty,
                initialValueChooser.Choose(p => p.UseBoneSymbolConnection));

            // bool overlay properties
            propertyFactory.CreateProperty(
                ShowSpeechBananaOverlayPropertyName,
                out showSpeechBananaOverlayProperty,
                initialValueChooser.Choose(p => p.ShowSpeechBananaOverlay));

            propertyFactory.CreateProperty(
                ShowHearingLossOverlayPropertyName,
                out showHearingLossOverlayProperty,
                initialValueChooser.Choose(p => p.ShowHearingLossOverlay));

            propertyFactory.CreateProperty(
                ShowPhonemesOverlayPropertyName,
                out showPhonemesOverlayProperty,
                initialValueChooser.Choose(p => p.ShowPhonemesOverlay));

            propertyFactory.CreateProperty(
                ShowImagesOverlayPropertyName,
                out showImagesOverlayProperty,
                initialValueChooser.Choose(p => p.ShowImagesOverlay));

            propertyFactory.CreateProperty(
                AirConductionPureToneAverageFrequenciesPropertyName,
                out airConductionPureToneAverageFrequenciesProperty,
                initialValueChooser.Choose(p => p.AirConductionPureToneAverageFrequencies));

            propertyFactory.CreateProperty(
                BoneConductionPureToneAverageFrequenciesPropertyName,
                out boneConductionPureToneAverageFrequenciesProperty,
                initialValueChooser.Choose(p => p.BoneConductionPureToneAverageFrequencies));

            propertyFactory.CreateProperty(
                AudiometerSerialNumbersPropertyName,
                out audiometerSerialNumbersProperty,
                initialValueChooser.Choose(p => p.AudiometerSerialNumbers));

            // The handler that adds a serial number to the set is subscribed only at the end of
            // CtorHelper, so a loaded serial number missing from the set is not added during
            // construction.
            propertyFactory.CreateProperty(
                AudiometerSerialNumberPropertyName,
                out audiometerSerialNumberProperty,
                initialValueChooser.Choose(p => p.AudiometerSerialNumber));

            propertyFactory.CreateProperty(
                BoneConductorPropertyName, 
                out boneConductorProperty, 
                initialValueChooser.Choose(p => p.BoneConductor));

            propertyFactory.CreateProperty(
                HearingLossBoundariesPropertyName,
                out hearingLossBoundariesProperty,
                initialValueChooser.Choose(p => p.HearingLossBoundaries));
            // If the chooser yields null, an empty list is stored instead; the same fallback
            // follows for the other three lists.
            if (hearingLossBoundariesProperty.Value == null)
            {
                hearingLossBoundariesProperty.Value = new List<IHearingLossBoundary>();
            }

            propertyFactory.CreateProperty(
                SpeechBananaTopEdgePointsPropertyName, 
                out speechBananaTopEdgePointsProperty,
                initialValueChooser.Choose(p => p.SpeechBananaTopEdgePoints));
            if (speechBananaTopEdgePointsProperty.Value == null)
            {
                speechBananaTopEdgePointsProperty.Value = new List<ISpeechBananaPoint>();
            }

            propertyFactory.CreateProperty(
                SpeechBananaBottomEdgePointsPropertyName, 
                out speechBananaBottomEdgePointsProperty,
                initialValueChooser.Choose(p => p.SpeechBananaBottomEdgePoints));
            if (speechBananaBottomEdgePointsProperty.Value == null)
            {
                speechBananaBottomEdgePointsProperty.Value = new List<ISpeechBananaPoint>();
            }

            propertyFactory.CreateProperty(
                PhonemePointsPropertyName, 
                out phonemePointsProperty,
                initialValueChooser.Choose(p => p.PhonemePoints));
            if (phonemePointsProperty.Value == null)
            {
                phonemePointsProperty.Value = new List<IPhonemePoint>();
            }
                     
            propertyFactory.CreateProperty(
                DefaultViewPropertyName, 
                out defaultViewProperty, 
                initialValueChooser.Choose(p => p.DefaultView));
            // DefaultViews is compared with null, so it is a reference type; the Initializer never
            // sets it, so a default-constructed configuration always takes
            // Enumeration<DefaultViews>.DefaultValue here.
            if (defaultViewProperty.Value == null)
            {
                defaultViewProperty.Value = Enumeration<DefaultViews>.DefaultValue;
            }

            propertyFactory.CreateProperty(
                MaskedDisplayPropertyName, 
                out maskedDisplayProperty,
                initialValueChooser.Choose(p => p.MaskedDisplay));
            if (maskedDisplayProperty.Value == null)
            {
                // Same fallback for masked display, which the Initializer also leaves null.
                maskedDisplayProperty.Value = Enumeration<MaskedDisplayOptions>.DefaultValue;
            }
            
            //  default lists
            DefaultSpeechBananaTopEdgePoints = new List<ISpeechBananaPoint>(DefaultTopEdgeSpeechBananaPointsList);
            // Each instance gets its own List copies of the static defaults, so clearing them in
            // Dispose empties only the copies; they are rebuilt from the statics on every
            // construction, including clones and loads.
            DefaultSpeechBananaBottomEdgePoints = new List<ISpeechBananaPoint>(DefaultBottomEdgeSpeechBananaPointsList);
            DefaultHearingLossBoundaries = new List<IHearingLossBoundary>(DefaultHearingLossBoundariesList);
            // Subscribed last, after both serial-number properties exist, because
            // OnMyPropertyChanged reads both of them.
            DefaultPhonemePoints = new List<IPhonemePoint>(DefaultPhonemePointsList);

            // set monitoring
            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// Bare IAudiometryConfiguration used only as the value source for the default constructor;
        /// it raises no events, and its Save, Serialize and Dispose do nothing.
        /// </summary>
        private class Initializer : IAudiometryConfiguration
        {

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion
            #region IAudiometryConfiguration Members

            public BoneVibrator BoneConductor { get; set; }
            public ShortText AudiometerSerialNumber { get; set; }
            public DefaultViews DefaultView { get; set; }
            public MaskedDisplayOptions MaskedDisplay { get; set; }
            public IEnumerable<ShortText> AudiometerSerialNumbers { get; private set; }
            public bool AreGraphsFullyConnected { get; set; }
            public bool UseBoneSymbolConnection { get; set; }
            public bool ShowSpeechBananaOverlay { get; set; }
            public bool ShowHearingLossOverlay { get; set; }
            public bool ShowPhonemesOverlay { get; set; }
            public bool ShowImagesOverlay { get; set; }
            public IEnumerable<Hertz> AirConductionPureToneAverageFrequencies { get; set; }
            public IEnumerable<Hertz> BoneConductionPureToneAverageFrequencies { get; set; }
            public IEnumerable<IHearingLossBoundary> HearingLossBoundaries { get; set; }
            public IEnumerable<ISpeechBananaPoint> SpeechBananaTopEdgePoints { get; set; }
            public IEnumerable<ISpeechBananaPoint> SpeechBananaBottomEdgePoints { get; set; }
            public IEnumerable<IPhonemePoint> PhonemePoints { get; set; }
            public List<IHearingLossBoundary> DefaultHearingLossBoundaries { get; set; }
            public List<IPhonemePoint> DefaultPhonemePoints { get; set; }
            public List<ISpeechBananaPoint> DefaultSpeechBananaTopEdgePoints { get; set; }
            public List<ISpeechBananaPoint> DefaultSpeechBananaBottomEdgePoints { get; set; }
            #endregion
            #region ISerializable Members
            public void Save() { }
            public void Serialize(ISerializer serializer) { }
            #endregion
            #region IDisposable Members
            public void Dispose() { }
            #endregion
        }

        /// <summary>
        /// Accepts only data whose stored version equals VersionValue exactly; any other string,
        /// older or newer, throws FrameworkException, which CreateAudiometryConfiguration catches
        /// and turns into a default configuration.
        /// </summary>
        private static DeserializerValueChooser<IAudiometryConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<IAudiometryConfiguration>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
        }

        // bone conductor
        public BoneVibrator BoneConductor{get{return boneConductorProperty.Value;}set{boneConductorProperty.Value = value;}}

        // audiometer serial number
        public ShortText AudiometerSerialNumber{get{return audiometerSerialNumberProperty.Value;}set{audiometerSerialNumberProperty.Value = value;}}

        // read-only available serial numbers
        public IEnumerable<ShortText> AudiometerSerialNumbers{get{return audiometerSerialNumbersProperty.Value;}}

        // default view
        public DefaultViews DefaultView{get{return defaultViewProperty.Value;}set{defaultViewProperty.Value = value;}}

        // masked display mode
        public MaskedDisplayOptions MaskedDisplay{get{return maskedDisplayProperty.Value;}set{maskedDisplayProperty.Value = value;}}

        // Are the Audiometry graphs fully connected
        public bool AreGraphsFullyConnected{get{return areGraphsFullyConnectedProperty.Value;}set{areGraphsFullyConnectedProperty.Value = value;}}

        // Controls if bone symbols should be connected along thier type
        public bool UseBoneSymbolConnection{get{return useBoneSymbolConnectionProperty.Value;}set{useBoneSymbolConnectionProperty.Value = value;}}

        // show SpeechBanana overlay
        public bool ShowSpeechBananaOverlay{get{return showSpeechBananaOverlayProperty.Value;}set{showSpeechBananaOverlayProperty.Value = value;}}

        // show hearing loss overlay
        public bool ShowHearingLossOverlay{get{return showHearingLossOverlayProperty.Value;}set{showHearingLossOverlayProperty.Value = value;}}

        // show phonemes overlay
        public bool ShowPhonemesOverlay{get{return showPhonemesOverlayProperty.Value;}set{showPhonemesOverlayProperty.Value = value;}}

        // show images overlay
        public bool ShowImagesOverlay{get{return showImagesOverlayProperty.Value;}set{showImagesOverlayProperty.Value = value;}}

        // Audiometer Frequencies
        public IEnumerable<Hertz> AirConductionPureToneAverageFrequencies
        {
            get { return  airConductionPureToneAverageFrequenciesProperty.Value; }
            set
            {
                // Stores a fresh list, so later changes to the caller's collection do not reach
                // the setting; null gives an empty list, not the 500, 1000 and 2000 Hz set the
                // default constructor uses.
                airConductionPureToneAverageFrequenciesProperty.Value = 
                    value == null ? new List<Hertz>() : new List<Hertz>(value);
            }
        }
        public IEnumerable<Hertz> BoneConductionPureToneAverageFrequencies
        {
            get { return boneConductionPureToneAverageFrequenciesProperty.Value; }
            set
            {
                // Same rule as air conduction: null empties the set, and any other sequence is
                // copied as given, with no removal of duplicates and no sorting.
                boneConductionPureToneAverageFrequenciesProperty.Value = 
                    value == null ? new List<Hertz>() : new List<Hertz>(value);
            }
        }

        public IEnumerable<IHearingLossBoundary> HearingLossBoundaries
        {
            get
            {
                return hearingLossBoundariesProperty.Value;
            }
            set
            {
                // Null means no boundaries at all; unlike the banana-edge and phoneme setters, it
                // does not restore the defaults.
                if (value == null)
                {
                    hearingLossBoundariesProperty.Value = new List<IHearingLossBoundary>();
                }
                else
                {
                    // Drops nulls and any boundaries that HearingLossBoundary.CategoryComparer
                    // treats as equal, and returns a new list; this filtered list is what gets
                    // stored.
                    var theBoundaries = RemoveNullsAndDuplicates(value);

                    // Verification sorts its own copy, so the stored list keeps the caller's order
                    // while the check runs in sorted order.
                    IEnumerable<Violation> violations = VerifyHearingLossBoundaries(theBoundaries);
                    // VerifyHearingLossBoundaries reports success with null, not an empty
                    // sequence.
                    if (violations != null)
                    {
                        // Throwing here skips the assignment below, so the previous boundaries
                        // stay in place.
                        throw new ConstraintException(violations);
                    }

                    hearingLossBoundariesProperty.Value = theBoundaries;
                }                
            }
        }

        // Controls the top edge of the speech banana.
        public IEnumerable<ISpeechBananaPoint> SpeechBananaTopEdgePoints
        {
            get { return speechBananaTopEdgePointsProperty.Value; }
            // Null, or input that filters down to nothing, restores a copy of the built-in top
            // edge.
            set { SetBananaEdge(speechBananaTopEdgePointsProperty, value, DefaultTopEdgeSpeechBananaPointsList); }
        }

        // Controls the bottom edge of the speech banana.
        public IEnumerable<ISpeechBananaPoint> SpeechBananaBottomEdgePoints
        {
            get { return speechBananaBottomEdgePointsProperty.Value; }
            // Same rules as the top edge, with the bottom-edge defaults as the fallback.
            set { SetBananaEdge(speechBananaBottomEdgePointsProperty, value, DefaultBottomEdgeSpeechBananaPointsList); }
        }

        // Controls the phoneme points that the overlay will draw.
        public IEnumerable<IPhonemePoint> PhonemePoints
        {
            get
            {
                return phonemePointsProperty.Value;
            }
            set
            {
                if (value == null)
                {
                    // Null restores a copy of the built-in phoneme points rather than an empty
                    // set.
                    phonemePointsProperty.Value = new List<IPhonemePoint>(DefaultPhonemePointsList);
                }
                else
                {
                    // remove nulls and duplicates, and assign; or default if it becomes empty
                    List<IPhonemePoint> phonemePoints = 
                        value.Where(phonemePoint => phonemePoint != null).Distinct().ToList();
                    // A value holding only nulls filters down to zero items and so falls back to
                    // the defaults; unlike the banana edges, these points keep the caller's order
                    // and are not sorted.
                    if (phonemePoints.Count <= 0)
                    {
                        phonemePoints = new List<IPhonemePoint>(DefaultPhonemePointsList);
                    }
                    phonemePointsProperty.Value = phonemePoints;
                }
            }
        }

        /// <summary>
        /// Per-instance copies of the static defaults, set in CtorHelper; callers can replace them,
        /// but Equals ignores them, and Clone and loading rebuild them from the statics.
        /// </summary>
        public List<IPhonemePoint> DefaultPhonemePoints { get; set; }
        public List<ISpeechBananaPoint> DefaultSpeechBananaTopEdgePoints { get; set; }
        public List<ISpeechBananaPoint> DefaultSpeechBananaBottomEdgePoints { get; set; }
        public List<IHearingLossBoundary> DefaultHearingLossBoundaries { get; set; }

        // attempts to load the configuration from file;
        // returns a default object if there was an error loading
        public static AudiometryConfiguration CreateAudiometryConfiguration()
        {
            // A missing file, or a path File.Exists cannot use, gives a default configuration
            // without logging anything.
            if (!File.Exists(ConfigurationUtil.AudiometryConfigurationFilePath))
            {
                return new AudiometryConfiguration();
            }

            // Combines the core, audiometry and suite object factories into the one factory handed
            // to the ObjectSource below.
            var objectFactory = new ObjectFactory();
            objectFactory.Add(CoreObjectFactory.Instance);
            objectFactory.Add(AudiometryObjectFactory.Instance);
            objectFactory.Add(SuiteObjectFactory.Instance);

            try
            {
                // The using blocks dispose the StreamReader and XmlReader whether the method
                // returns from inside them or throws.
                using (var streamReader = new StreamReader(ConfigurationUtil.AudiometryConfigurationFilePath))
                {
                    using (var xmlReader = XmlReader.Create(streamReader))
                    {
                        XDocument xDocument = XDocument.Load(xmlReader);
                        // The root element must be named Moniker, the name Serialize and Save
                        // write; any other root name yields defaults rather than an error.
                        XElement top = xDocument.Element(Moniker);
                        return top == null ? 
                            new AudiometryConfiguration() : 
                            new AudiometryConfiguration(new ObjectSource(new XmlDeserializer(top), objectFactory));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as malformed XML, an I/O error or the version mismatch
                // from CreateValueChooser, is logged as a warning, and the caller gets a default
                // configuration instead of an exception.
                Logger.Warn("Failed to load AudiometryConfiguration; using a default one in its place. " + ex.Message);
                return new AudiometryConfiguration();
            }
        }

        #endregion
        #region Private Methods and Parameters

        /// <summary>
        /// Turns a property selector into its name for the static name fields below.
        /// </summary>
        private static String GetPropertyName(Expression<Func<AudiometryConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Copies the input once with ToList, then drops nulls and keeps one boundary for each set
        /// that HearingLossBoundary.CategoryComparer matches, returning a new list the caller may
        /// sort or store.
        /// </summary>
        private static List<IHearingLossBoundary> RemoveNullsAndDuplicates(IEnumerable<IHearingLossBoundary> hearingLossBoundaries)
        {
            return 
                hearingLossBoundaries
                .ToList()
                .Where(hearingLossBoundary => hearingLossBoundary != null)
                .Distinct(HearingLossBoundary.CategoryComparer)
                .ToList();
        }

        /// <summary>
        /// Same filtering for speech banana points, but duplicates are found with the points' own
        /// equality rather than a category comparer.
        /// </summary>
        private static List<ISpeechBananaPoint> RemoveNullsAndDuplicates(IEnumerable<ISpeechBananaPoint> hearingLossBoundaries)
        {
            return 
                hearingLossBoundaries
                .Where(hearingLossBoundary => hearingLossBoundary != null)
				.Distinct()
                .ToList();
        }

        /// <summary>
        /// Returns null for a valid set and the first violations otherwise; it is public and
        /// static, so a caller can check a candidate set before assigning HearingLossBoundaries,
        /// whose setter throws on violations.
        /// </summary>
        public static IEnumerable<Violation> VerifyHearingLossBoundaries(IEnumerable<IHearingLossBoundary> hearingLossBoundaries) 
        {
            // Null input counts as valid.
            if (hearingLossBoundaries == null) 
            {
                return null;
            }

            // working with a copy
            var boundaryList = 
                RemoveNullsAndDuplicates(hearingLossBoundaries);

            // don't verify a list with 0 or 1 members
            if (boundaryList.Count <= 1) 
            {
                // For example, two boundaries the category comparer matches collapse to one here
                // and pass without any check.
                return null;
            }

            // Sorts with the boundaries' default comparer, so the check below follows that order
            // rather than the caller's.
            boundaryList.Sort();

            // The idea is to have each member have a maximum hearing loss that is greater than or equal to the maximum
            // hearing level of the previous member. 
            using (var enumerator = boundaryList.GetEnumerator()) 
            {
                // Always succeeds, because the list holds at least two members at this point.
                enumerator.MoveNext();
                IHearingLossBoundary previousMember = enumerator.Current;

                while (enumerator.MoveNext()) 
                {
                    IHearingLossBoundary testBoundary = enumerator.Current;
                    // The constraint built from the current maximum is applied to the previous
                    // maximum, so under the rule stated above a pair such as 40 dB followed by 25
                    // dB yields violations.
                    var maximumConstraint = new MaximumConstraint<Decibel>(testBoundary != null ? testBoundary.Maximum : null);
                    IEnumerable<Violation> violations = 
                        maximumConstraint.Verify(previousMember != null ? previousMember.Maximum : null);
                    if (violations != null)
                    {
                        // Stops at the first failing pair; later pairs are not checked.
                        return violations;
                    }

                    previousMember = testBoundary;
                }
            }

            return null;
        }

        /// <summary>
        /// Shared by both banana-edge setters, which pass in their property and static default
        /// list, so top and bottom follow the same null, filter, sort and empty rules.
        /// </summary>
        private static void SetBananaEdge(IValueHolder<List<ISpeechBananaPoint>> property, 
            IEnumerable<ISpeechBananaPoint> value, List<ISpeechBananaPoint> defaultValues)
        {
            if (value == null)
            {
                property.Value = new List<ISpeechBananaPoint>(defaultValues);
            }
            else
            {
                // remove nulls and duplicates, sort, and assign; or default if it becomes empty
                List<ISpeechBananaPoint> speechBananaPoints = RemoveNullsAndDuplicates(value);
                // Sorted with the points' default comparer, so the edge is stored in sorted order
                // whatever order the caller gave.
                speechBananaPoints.Sort();
                // An input of only nulls or only duplicates of nothing leaves zero points and
                // falls back to a copy of the default edge, so a stored edge is never empty.
                if (speechBananaPoints.Count <= 0)
                {
                    speechBananaPoints = new List<ISpeechBananaPoint>(defaultValues);
                }
                property.Value = speechBananaPoints;
            }
        }

        /// <summary>
        /// Writes the factory's properties, then names the element Moniker and records
        /// VersionValue, which CreateValueChooser requires to match exactly when the data is read
        /// back.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and is not treated as an error.
            if (serializer == null)  
                return; // OK

            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Goes through the copying constructor, so the clone gets its own factory, properties and
        /// change subscription, and its Default* lists come from the statics, not from this
        /// instance.
        /// </summary>
        public virtual AudiometryConfiguration Clone()
        {
            return new AudiometryConfiguration(this);
        }
        
        // Recreates the AudiometerSerialNumbers set so its PropertyChanged event is fired; 
        // this enables the Value Source to monitor it.
        private void OnMyPropertyChanged(String propertyName)
        {
            // Reacts only to changes of AudiometerSerialNumber; every other property name is
            // ignored.
            if (AudiometerSerialNumberPropertyName == propertyName)
            {
                var serialNumbers = audiometerSerialNumbersProperty.Value;

                // if the serial number is already in the set, do NOT overwrite existing's set order
                if (serialNumbers.Contains(audiometerSerialNumberProperty.Value))
                {
                    // Example: with the set [A, B] and the serial number set to A, nothing
                    // changes, so A keeps its place.
                    return;
                }
                
                // add the serial number to the set of serial numbers
                var updatedSerialNumbers = new List<ShortText>(serialNumbers) {audiometerSerialNumberProperty.Value};

                // Continuing the example, selecting C stores the new list [A, B, C].
                audiometerSerialNumbersProperty.Value = updatedSerialNumbers;
            }
        }

        /// <summary>
        /// Two configurations are equal when they are the same object, or when both are
        /// AudiometryConfiguration and their property factories are equal; only the factories are
        /// compared.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as AudiometryConfiguration;
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Hashes the same factory that Equals compares, so equal objects give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return propertyFactory.GetHashCode();
        }

        /// <summary>
        /// Writes to the configured path and replaces any existing file; a null or empty path skips
        /// saving without logging.
        /// </summary>
        public void Save()
        {
            if (String.IsNullOrEmpty(ConfigurationUtil.AudiometryConfigurationFilePath))
            {
                return;
            }

            try
            {
                using (var streamWriter = new StreamWriter(ConfigurationUtil.AudiometryConfigurationFilePath, false))
                {
                    // The serializer is named Moniker from the start, which matches the root
                    // element CreateAudiometryConfiguration looks for.
                    var serializer = new ValbeLia.IxtadorCore.Xml.XmlSerializer(Moniker);
                    Serialize(serializer);
                    serializer.Save(streamWriter);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers are not told that the save did not happen.
                Logger.Warn("Failed to save AudiometryConfiguration; exception " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Disposes the factory and detaches the serial-number handler first, then empties each
        /// held list and this instance's default copies in place with Clear rather than through the
        /// setters.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            MyPropertyChanged -= OnMyPropertyChanged;
            audiometerSerialNumbersProperty.Value.Clear();
            hearingLossBoundariesProperty.Value.Clear();
            speechBananaTopEdgePointsProperty.Value.Clear();
            speechBananaBottomEdgePointsProperty.Value.Clear();
            phonemePointsProperty.Value.Clear();
            DefaultSpeechBananaTopEdgePoints.Clear();
            DefaultSpeechBananaBottomEdgePoints.Clear();
            DefaultHearingLossBoundaries.Clear();
            DefaultPhonemePoints.Clear();
        }
        #endregion
        #region Fields, Properties, Enumerations and Exceptions
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private PropertyFactory<AudiometryConfiguration> propertyFactory;

        /// <summary>
        /// List-valued properties are held as concrete List fields even though the public
        /// properties expose IEnumerable, which lets OnMyPropertyChanged and Dispose work on them
        /// as lists.
        /// </summary>
        private Property<List<ShortText>> audiometerSerialNumbersProperty;
        private Property<ShortText> audiometerSerialNumberProperty;
        private Property<bool> areGraphsFullyConnectedProperty;
        private Property<bool> useBoneSymbolConnectionProperty;
        private Property<bool> showSpeechBananaOverlayProperty;
        private Property<bool> showHearingLossOverlayProperty;
        private Property<bool> showPhonemesOverlayProperty;
        private Property<bool> showImagesOverlayProperty;
        private Property<List<Hertz>> airConductionPureToneAverageFrequenciesProperty;
        private Property<List<Hertz>> boneConductionPureToneAverageFrequenciesProperty;
        private Property<BoneVibrator> boneConductorProperty;
        private Property<List<IHearingLossBoundary>> hearingLossBoundariesProperty;
        private Property<List<ISpeechBananaPoint>> speechBananaTopEdgePointsProperty;
        private Property<List<ISpeechBananaPoint>> speechBananaBottomEdgePointsProperty;
        private Property<List<IPhonemePoint>> phonemePointsProperty;
        private Property<DefaultViews> defaultViewProperty;
        private Property<MaskedDisplayOptions> maskedDisplayProperty;

        /// <summary>
        /// Used only to seed the default constructor's Initializer; the frequency setters turn null
        /// into an empty list, not into these.
        /// </summary>
        private static readonly List<Hertz> DefaultAirConductionPureToneAverageFrequencies =
            new List<Hertz> { FrequencyUtil.F500, FrequencyUtil.F1000, FrequencyUtil.F2000 };
        private static readonly List<Hertz> DefaultBoneConductionPureToneAverageFrequencies =
            new List<Hertz> { FrequencyUtil.F500, FrequencyUtil.F1000, FrequencyUtil.F2000 };

        /// <summary>
        /// Seven categories with rising maximums from 15 dB up to Decibel.MaximumValue, the order
        /// VerifyHearingLossBoundaries expects.
        /// </summary>
        public static readonly List<IHearingLossBoundary> DefaultHearingLossBoundariesList =
        new List<IHearingLossBoundary>
        {
            new HearingLossBoundary(HearingLossDegree.Normal, new Decibel(15)),
            new HearingLossBoundary(HearingLossDegree.Slight, new Decibel(25)),
            new HearingLossBoundary(HearingLossDegree.Mild, new Decibel(40)),
            new HearingLossBoundary(HearingLossDegree.Moderate, new Decibel(55)),
            new HearingLossBoundary(HearingLossDegree.ModeratelySevere, new Decibel(70)),
            new HearingLossBoundary(HearingLossDegree.Severe, new Decibel(90)),
            new HearingLossBoundary(HearingLossDegree.Profound, Decibel.MaximumValue)
        };

        /// <summary>
        /// Top and bottom edges share the frequencies 250, 500, 4000 and 6000 Hz, and the bottom
        /// edge lies 30 dB above the top at each one, for example 20 dB against 50 dB at 500 Hz.
        /// </summary>
        public static readonly List<ISpeechBananaPoint> DefaultTopEdgeSpeechBananaPointsList =
            new List<ISpeechBananaPoint>
        {
            new SpeechBananaPoint(new Hertz(250), new Decibel(10)),
            new SpeechBananaPoint(new Hertz(500), new Decibel(20)),
            new SpeechBananaPoint(new Hertz(4000), new Decibel(20)),
            new SpeechBananaPoint(new Hertz(6000), new Decibel(10))
        };

        public static readonly List<ISpeechBananaPoint> DefaultBottomEdgeSpeechBananaPointsList =
            new List<ISpeechBananaPoint>
        {
            new SpeechBananaPoint(new Hertz(250), new Decibel(40)),
            new SpeechBananaPoint(new Hertz(500), new Decibel(50)),
            new SpeechBananaPoint(new Hertz(4000), new Decibel(50)),
            new SpeechBananaPoint(new Hertz(6000), new Decibel(40))
        };

        /// <summary>
        /// Public and mutable; CtorHelper and both PhonemePoints setter fallbacks copy it rather
        /// than storing it directly.
        /// </summary>
        public static readonly List<IPhonemePoint> DefaultPhonemePointsList =
            new List<IPhonemePoint>
        {
            // 250 Hz 30 dB
            new PhonemePoint(new Hertz(250), new Decibel(30), "v"),

            // 1000 Hz 30 dB
            new PhonemePoint(new Hertz(1000), new Decibel(30), "p"),
            new PhonemePoint(new Hertz(1000), new Decibel(30), "h"),
            new PhonemePoint(new Hertz(1000), new Decibel(30), "k"),

            // 4000 Hz 30 dB
            new PhonemePoint(new Hertz(4000), new Decibel(30), "f"),
            new PhonemePoint(new Hertz(4000), new Decibel(30), "s"),

            // 6000 Hz 30 dB
            new PhonemePoint(new Hertz(6000), new Decibel(30), "th"),

            // 500 Hz 35 dB
            new PhonemePoint(new Hertz(500), new Decibel(35), "u"),
            new PhonemePoint(new Hertz(500), new Decibel(35), "(oo)"),

            // 1000 Hz 35 dB
            new PhonemePoint(new Hertz(1000), new Decibel(35), "sh"),
            new PhonemePoint(new Hertz(1000), new Decibel(35), "ch"),

            // 2000 Hz 35 dB
            new PhonemePoint(new Hertz(2000), new Decibel(35), "g"),

            // 125 Hz 40 dB
            new PhonemePoint(new Hertz(125), new Decibel(40), "i"),
            new PhonemePoint(new Hertz(125), new Decibel(40), "(ee)"),
            new PhonemePoint(new Hertz(125), new Decibel(40), "j"),

            // 250 Hz 30 dB
            new PhonemePoint(new Hertz(250), new Decibel(30), "z"),

            // 250 Hz 40 dB
            new PhonemePoint(new Hertz(250), new Decibel(40), "m"),
            new PhonemePoint(new Hertz(250), new Decibel(40), "n"),

            // 350 Hz 40 dB
            new PhonemePoint(new Hertz(350), new Decibel(40), "b"),
            new PhonemePoint(new Hertz(350), new Decibel(40), "d"),

            // 500 Hz 40 dB
            new PhonemePoint(new Hertz(500), new Decibel(40), "a"),
            new PhonemePoint(new Hertz(500), new Decibel(40), "o"),

            // 250 Hz 45 dB
            new PhonemePoint(new Hertz(250), new Decibel(45), "ng"),

            // 500 Hz 45 dB
            new PhonemePoint(new Hertz(500), new Decibel(45), "r"),

            // 250 Hz 50 dB
            new PhonemePoint(new Hertz(250), new Decibel(50), "ay"),
            new PhonemePoint(new Hertz(250), new Decibel(50), "l")
        };

        // The name of the properties that are in the configuration file.
        public static readonly string AudiometerSerialNumberPropertyName = GetPropertyName(p => p.AudiometerSerialNumber);
        public static readonly string AudiometerSerialNumbersPropertyName = GetPropertyName(p => p.AudiometerSerialNumbers);
        public static readonly string AreGraphsFullyConnectedPropertyName = GetPropertyName(p => p.AreGraphsFullyConnected);
        public static readonly string DefaultViewPropertyName = GetPropertyName(p => p.DefaultView);
        public static readonly string UseBoneSymbolConnectionPropertyName = GetPropertyName(p => p.UseBoneSymbolConnection);
        public static readonly string MaskedDisplayPropertyName = GetPropertyName(p => p.MaskedDisplay);
        public static readonly string ShowSpeechBananaOverlayPropertyName = GetPropertyName(p => p.ShowSpeechBananaOverlay);
        public static readonly string ShowHearingLossOverlayPropertyName = GetPropertyName(p => p.ShowHearingLossOverlay);
        public static readonly string ShowPhonemesOverlayPropertyName = GetPropertyName(p => p.ShowPhonemesOverlay);
        public static readonly string ShowImagesOverlayPropertyName = GetPropertyName(p => p.ShowImagesOverlay);
        public static readonly string AirConductionPureToneAverageFrequenciesPropertyName = GetPropertyName(p => p.AirConductionPureToneAverageFrequencies);
        public static readonly string BoneConductionPureToneAverageFrequenciesPropertyName = GetPropertyName(p => p.BoneConductionPureToneAverageFrequencies);
        public static readonly string BoneConductorPropertyName = GetPropertyName(p => p.BoneConductor);
        public static readonly string HearingLossBoundariesPropertyName = GetPropertyName(p => p.HearingLossBoundaries);
        public static readonly string SpeechBananaTopEdgePointsPropertyName = GetPropertyName(p => p.SpeechBananaTopEdgePoints);
        public static readonly string SpeechBananaBottomEdgePointsPropertyName = GetPropertyName(p => p.SpeechBananaBottomEdgePoints);
        public static readonly string PhonemePointsPropertyName = GetPropertyName(p => p.PhonemePoints);

        /// <summary>
        /// Root element name used by both Save and CreateAudiometryConfiguration.
        /// </summary>
        public const String Moniker = "AudiometryConfiguration";
        /// <summary>
        /// Written by Serialize and compared for exact equality on load.
        /// </summary>
        private const String VersionValue = "1.1";
        /// <summary>
        /// Description passed with the FrameworkException thrown by CreateValueChooser.
        /// </summary>
        private const String GenericDescriptionPhrase = "Audiometry Configuration";

        #endregion
    }

    #endregion
}
