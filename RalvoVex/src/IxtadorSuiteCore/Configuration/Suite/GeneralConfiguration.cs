/*
 * Holds the suite's general settings (primary ear, culture, device connection choices, field label
 * lists and the examiner, reliability, location and physician collections) as properties created
 * by one property factory that raises change notifications. Each constructor hands CtorHelper a
 * value chooser over built-in defaults, versioned serialized data or another configuration.
 * CtorHelper creates every property, fills missing values with defaults, syncs the field label
 * lists with shared singletons and applies the culture to the current thread.
 * CreateGeneralConfiguration loads from the configuration file and falls back to defaults, while
 * Save and Serialize write the properties back under version 1.2. Per-collection Add, Update,
 * Delete, Copy and CheckForNew methods identify entries by EntityId or Name and raise the
 * collection's change event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    /// <summary>
    /// Each setting lives in a Property&lt;T&gt; or PrincipalCollectionProperty&lt;T&gt; made by
    /// propertyFactory; the public properties only forward to those fields, so change notification
    /// and serialization both go through the factory.
    /// </summary>
    public class GeneralConfiguration : NotifyPropertyChanged, IGeneralConfiguration
    {
        /// <summary>
        /// Stamped by Serialize and compared first in CreateValueChooser; data stamped "1.1" or
        /// "1.0" still loads through the older chooser classes, and any other version string
        /// throws.
        /// </summary>
        private const string VersionValue = "1.2";
        private const string GenericDescriptionPhrase = "General Configuration";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Moniker and property names

        /// <summary>
        /// Root element name written by Save and the element CreateGeneralConfiguration looks for,
        /// so a file whose root has another name yields default settings.
        /// </summary>
        public const string Moniker = "GeneralConfiguration";

        /// <summary>
        /// Names given to the property factory and passed to RaisePropertyChangedEvent by the
        /// collection methods, so listeners see these exact strings.
        /// </summary>
        public static readonly string AskBeforeRefreshPropertyName = "AskBeforeRefresh";
        public static readonly string PrimaryEarPropertyName = "PrimaryEar";
        public static readonly string SelectedCulturePropertyName = "SelectedCulture";
        public static readonly string AudiometryConnectionPropertyName = "AudiometryConnection";
        public static readonly string FlexConnectionSelectedPropertyName = "FlexConnectionSelected";
        public static readonly string TympanometryConnectionPropertyName = "TympanometryConnection";
        public static readonly string AllegroConnectionSelectedPropertyName = "AllegroConnectionSelected";
        public static readonly string OaeConnectionPropertyName = "OAEConnection";
        public static readonly string VideoOtoscopeConnectionSelectedPropertyName = "VideoOtoscopeConnectionSelected";
        public static readonly string ExaminersPropertyName = "Examiners";
        public static readonly string ReliabilitiesPropertyName = "Reliabilities";
        public static readonly string LocationsPropertyName = "Locations";
        public static readonly string PhysiciansPropertyName = "Physicians";
        public static readonly string FieldLabelListPropertyName = "FieldLabels";
        public static readonly string UserDefinedFieldsPropertyName = "UserDefinedFields";      

        #endregion

        /// <summary>
        /// Created first in CtorHelper with OnPropertyChangedEvent as its callback; every property
        /// field below comes from it, and Serialize and Dispose delegate to it.
        /// </summary>
        private SuiteCorePropertyFactory<IGeneralConfiguration> propertyFactory;
        private const string CopySeparator = " - ";
        /// <summary>
        /// Resource text placed in the names built by the Copy methods, as in name + " - " +
        /// copyMoniker + "(1)".
        /// </summary>
        private readonly String copyMoniker = Properties.Resources.FileDuplicateCopyMoniker;

        #region Fields

        private Property<bool> askBeforeRefreshProperty;
        private Property<Ear> primaryEarProperty;
        private Property<CultureInfo> selectedCultureProperty;
        private Property<AudiometryConnectionChoices> audiometryConnectionProperty;
        private Property<bool> flexConnectionSelectedProperty;
        private Property<TympanometryConnectionChoices> tympanometryConnectionProperty;
        private Property<bool> allegroConnectionSelectedProperty;
        private Property<OAEConnectionChoices> oaeConnectionProperty;
        private Property<List<FieldLabel>> fieldLabelsProperty;
        private Property<List<UserDefinedFieldLabel>> userDefinedFieldsProperty;
        private Property<bool> videoOtoscopeConnectionSelectedProperty;

        /// <summary>
        /// Entries are matched by EntityId in Update and Delete and by Name in Copy and
        /// CheckForNew.
        /// </summary>
        private PrincipalCollectionProperty<Examiner> examinersProperty;
        private PrincipalCollectionProperty<Reliability> reliabilitiesProperty;
        private PrincipalCollectionProperty<Location> locationsProperty;
        private PrincipalCollectionProperty<Physician> physiciansProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Plain settable holder used only by the default constructor to pass built-in defaults to
        /// CtorHelper through a DelegateValueChooser.
        /// </summary>
        private class Initializer : IGeneralConfigurationProperties
        {
            public bool AskBeforeRefresh { get; set; }
            public Ear PrimaryEar { get; set; }
            public CultureInfo SelectedCulture { get; set; }
            public AudiometryConnectionChoices AudiometryConnection { get; set; }
            public bool FlexConnectionSelected { get; set; }
            public TympanometryConnectionChoices TympanometryConnection { get; set; }
            public bool AllegroConnectionSelected { get; set; }
            public bool VideoOtoscopeConnectionSelected { get; set; }
            public OAEConnectionChoices OAEConnection { get; set; }
            public ObservableCollection<Examiner> Examiners { get; set; }
            public ObservableCollection<Reliability> Reliabilities { get; set; }
            public ObservableCollection<Location> Locations { get; set; }
            public ObservableCollection<Physician> Physicians { get; set; }
            public Facility Facility { get; set; }
            public IEnumerable<FieldLabel> FieldLabels { get; set; }
            public IEnumerable<UserDefinedFieldLabel> UserDefinedFields { get; set; }
        }
        
        /// <summary>
        /// Defaults: right ear, culture "en", the three default connection choices, empty examiner,
        /// location and physician collections, three reliabilities named from resources, and copies
        /// of the shared field label lists. Facility stays unset; CtorHelper never reads it.
        /// </summary>
        public GeneralConfiguration()
        {
            var initializer = new Initializer
                                  {
                                      AskBeforeRefresh = true,
                                      PrimaryEar = Ear.Right,
                                      SelectedCulture = new CultureInfo("en"),
                                      AudiometryConnection = AudiometryConnectionChoices.AudioStarPro,
                                      TympanometryConnection = TympanometryConnectionChoices.TympStarPro,
                                      OAEConnection = OAEConnectionChoices.Corti,
                                      Examiners = new ObservableCollection<Examiner>(),
                                      Reliabilities = new ObservableCollection<Reliability>
                                                          {
                                                              new Reliability { Name = Properties.Resources.GoodReliabilityPhrase },
                                                              new Reliability { Name = Properties.Resources.FairReliabilityPhrase },
                                                              new Reliability { Name = Properties.Resources.PoorReliabilityPhrase }
                                                          },
                                      Locations = new ObservableCollection<Location>(),
                                      Physicians = new ObservableCollection<Physician>(),
                                      FieldLabels = new List<FieldLabel>(ConfigurableFieldLabels.Instance.FieldList),
                                      UserDefinedFields = new List<UserDefinedFieldLabel>(ConfigurableUserDefinedFields.Instance.UserDefinedFieldList),
                                      AllegroConnectionSelected = false,
                                      FlexConnectionSelected = false,
                                      VideoOtoscopeConnectionSelected = false
                                  };

            CtorHelper(new DelegateValueChooser<IGeneralConfigurationProperties>(initializer));
        }

        /// <summary>
        /// Reads serialized data; CreateValueChooser throws FrameworkException for an unrecognized
        /// version, so this constructor fails rather than falling back to defaults.
        /// </summary>
        public GeneralConfiguration(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Seeds each property from another configuration's current values; CtorHelper still runs
        /// its fallbacks and reapplies the culture to the thread.
        /// </summary>
        public GeneralConfiguration(IGeneralConfiguration generalConfigurationToClone)
        {
            CtorHelper(new DelegateValueChooser<IGeneralConfiguration>(
                ArgumentUtil.VerifyMandatoryArgument(generalConfigurationToClone, "generalConfigurationToClone")));
        }
        
        /// <summary>
        /// Shared by all constructors, so every way of building a configuration runs the same
        /// defaults and side effects. The factory has to exist before any CreateProperty call, and
        /// SelectedCulture has to be created before the thread culture is set at the end.
        /// </summary>
        private void CtorHelper(IValueChooser<IGeneralConfigurationProperties> initialValueChooser)
        {
            propertyFactory = new SuiteCorePropertyFactory<IGeneralConfiguration>(OnPropertyChangedEvent);
            
            propertyFactory.CreateProperty(PrimaryEarPropertyName, out primaryEarProperty,
                initialValueChooser.Choose(p => p.PrimaryEar));
            propertyFactory.CreateProperty(AskBeforeRefreshPropertyName, out askBeforeRefreshProperty,
                initialValueChooser.Choose(p => p.AskBeforeRefresh));
            propertyFactory.CreateProperty(SelectedCulturePropertyName, out selectedCultureProperty,
                initialValueChooser.Choose(p => p.SelectedCulture));

            propertyFactory.CreateProperty(AudiometryConnectionPropertyName, out audiometryConnectionProperty,
                initialValueChooser.Choose(p => p.AudiometryConnection));
            // Fallback when the chooser yields no audiometry choice, so data lacking the value
            // still ends with AudioStarPro; the tympanometry and OAE choices below follow the same
            // pattern with their own defaults.
            if (audiometryConnectionProperty.Value == null)
            {
                audiometryConnectionProperty.Value = AudiometryConnectionChoices.AudioStarPro;
            }

            propertyFactory.CreateProperty(FlexConnectionSelectedPropertyName, out flexConnectionSelectedProperty,
                initialValueChooser.Choose(p => p.FlexConnectionSelected));

            propertyFactory.CreateProperty(TympanometryConnectionPropertyName, out tympanometryConnectionProperty,
                initialValueChooser.Choose(p => p.TympanometryConnection));
            if (tympanometryConnectionProperty.Value == null)
            {
                tympanometryConnectionProperty.Value = TympanometryConnectionChoices.TympStarPro;
            }

            propertyFactory.CreateProperty(AllegroConnectionSelectedPropertyName, out allegroConnectionSelectedProperty,
                initialValueChooser.Choose(p => p.AllegroConnectionSelected));

            propertyFactory.CreateProperty(OaeConnectionPropertyName, out oaeConnectionProperty,
                initialValueChooser.Choose(p => p.OAEConnection));
            if (oaeConnectionProperty.Value == null)
            {
                oaeConnectionProperty.Value = OAEConnectionChoices.Corti;
            }

            propertyFactory.CreateProperty(VideoOtoscopeConnectionSelectedPropertyName, out videoOtoscopeConnectionSelectedProperty,
                initialValueChooser.Choose(p => p.VideoOtoscopeConnectionSelected));

            propertyFactory.CreateProperty(FieldLabelListPropertyName, out fieldLabelsProperty,
                initialValueChooser.Choose(p => p.FieldLabels));

            // A missing list becomes a fresh copy of the shared field list. A present list is
            // first pushed into the shared ConfigurableFieldLabels configuration, and the property
            // then takes the list that configuration reports, so both agree once construction
            // ends.
            if (fieldLabelsProperty.Value == null)
            {
                fieldLabelsProperty.Value = new List<FieldLabel>(ConfigurableFieldLabels.Instance.FieldList);                
            }
            else
            {
                ConfigurableFieldLabels.ConfigureFieldList(fieldLabelsProperty.Value);
                fieldLabelsProperty.Value = ConfigurableFieldLabels.Instance.FieldList;
            }

            propertyFactory.CreateProperty(UserDefinedFieldsPropertyName, out userDefinedFieldsProperty,
                initialValueChooser.Choose(p => p.UserDefinedFields));

            // Same pattern as the field labels, applied to the user-defined fields and
            // ConfigurableUserDefinedFields.
            if (userDefinedFieldsProperty.Value == null)
            {
                userDefinedFieldsProperty.Value = new List<UserDefinedFieldLabel>(ConfigurableUserDefinedFields.Instance.UserDefinedFieldList);
            }
            else
            {
                ConfigurableUserDefinedFields.ConfigureFieldList(userDefinedFieldsProperty.Value);
                userDefinedFieldsProperty.Value = ConfigurableUserDefinedFields.Instance.UserDefinedFieldList;
            }

            // Collections go through ChooseCollection rather than Choose and end up as
            // PrincipalCollectionProperty fields.
            propertyFactory.CreateProperty(ExaminersPropertyName, out examinersProperty,
                initialValueChooser.ChooseCollection(p => p.Examiners));
            propertyFactory.CreateProperty(LocationsPropertyName, out locationsProperty,
                initialValueChooser.ChooseCollection(p => p.Locations));
            propertyFactory.CreateProperty(ReliabilitiesPropertyName, out reliabilitiesProperty,
                initialValueChooser.ChooseCollection(p => p.Reliabilities));
            propertyFactory.CreateProperty(PhysiciansPropertyName, out physiciansProperty,
                initialValueChooser.ChooseCollection(p => p.Physicians));

            // Paired with the removal in Dispose.
            MyPropertyChanged += OnMyPropertyChanged;

            // These properties are assigned directly to refresh any hooked up system formats.
            SelectedCulture.DateTimeFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
            // Every construction, including a clone or a fallback default, makes SelectedCulture
            // the calling thread's formatting and UI culture. Because the date format was copied
            // onto the selected culture just before, the thread keeps its previous date formatting
            // under the new culture.
            Thread.CurrentThread.CurrentCulture = SelectedCulture;
            Thread.CurrentThread.CurrentUICulture = SelectedCulture;
        }
        #endregion

        #region IGeneralConfiguration Members - The interesting stuff

        public bool AskBeforeRefresh
        {
            get { return askBeforeRefreshProperty.Value; }
            set { askBeforeRefreshProperty.Value = value; }
        }

        public Ear PrimaryEar
        {
            get { return primaryEarProperty.Value; }
            set { primaryEarProperty.Value = value; }
        }

        public CultureInfo SelectedCulture
        {
            get { return selectedCultureProperty.Value; }
            set { selectedCultureProperty.Value = value; }
        }

        public AudiometryConnectionChoices AudiometryConnection
        {
            get { return audiometryConnectionProperty.Value; }
            set { audiometryConnectionProperty.Value = value; }
        }

        public bool FlexConnectionSelected
        {
            get { return flexConnectionSelectedProperty.Value; }
            set { flexConnectionSelectedProperty.Value = value; }
        }

        public TympanometryConnectionChoices TympanometryConnection
        {
            get { return tympanometryConnectionProperty.Value; }
            set { tympanometryConnectionProperty.Value = value; }
        }

        public bool AllegroConnectionSelected
        {
            get { return allegroConnectionSelectedProperty.Value; }
            set { allegroConnectionSelectedProperty.Value = value; }
        }

        public OAEConnectionChoices OAEConnection
        {
            get { return oaeConnectionProperty.Value; }
            set { oaeConnectionProperty.Value = value; }
        }

        /// <summary>
        /// Collection setters replace the stored instance; the Add, Update and Delete methods then
        /// work on whichever instance is current.
        /// </summary>
        public ObservableCollection<Examiner> Examiners
        {
            get { return examinersProperty.Value; }
            set { examinersProperty.Value = value; }
        }

        public ObservableCollection<Reliability> Reliabilities
        {
            get { return reliabilitiesProperty.Value; }
            set { reliabilitiesProperty.Value = value; }
        }

        public ObservableCollection<Location> Locations
        {
            get { return locationsProperty.Value; }
            set { locationsProperty.Value = value; }
        }

        public ObservableCollection<Physician> Physicians
        {
            get { return physiciansProperty.Value; }
            set { physiciansProperty.Value = value; }
        }

        /// <summary>
        /// The setter copies the incoming sequence into a new List, so later changes to the
        /// caller's collection do not reach the stored value, and a null value makes the List
        /// constructor throw ArgumentNullException. Unlike CtorHelper, it does not reconfigure
        /// ConfigurableFieldLabels.
        /// </summary>
        public IEnumerable<FieldLabel> FieldLabels
        {
            get { return fieldLabelsProperty.Value; }
            set { fieldLabelsProperty.Value = new List<FieldLabel>(value); }
        }

        /// <summary>
        /// Copies on set like FieldLabels and likewise leaves ConfigurableUserDefinedFields
        /// unchanged.
        /// </summary>
        public IEnumerable<UserDefinedFieldLabel> UserDefinedFields
        {
            get { return userDefinedFieldsProperty.Value; }
            set { userDefinedFieldsProperty.Value = new List<UserDefinedFieldLabel>(value); }
        }

        public bool VideoOtoscopeConnectionSelected
        {
            get { return videoOtoscopeConnectionSelectedProperty.Value; }
            set { videoOtoscopeConnectionSelectedProperty.Value = value; }
        }
      
        #endregion

        private void OnMyPropertyChanged(String propertyName)
        {
            return;
        }

        /// <summary>
        /// A missing file gives defaults without touching the disk further. Any failure afterwards,
        /// whether I/O, malformed XML or the FrameworkException that CreateValueChooser throws for
        /// an unknown version, is logged as a warning and replaced by defaults, so callers get a
        /// configuration instead of an exception.
        /// </summary>
        public static GeneralConfiguration CreateGeneralConfiguration()
        {
            // If there is no GeneralConfiguration serialized, return a default, initialized version.
            if (!File.Exists(ConfigurationUtil.GeneralConfigurationFilePath))
            {
                return new GeneralConfiguration();
            }

            // Combines the core and suite object factories so objects described in the file can be
            // created by either one.
            var objectFactory = new ObjectFactory();
                objectFactory.Add(CoreObjectFactory.Instance);
                objectFactory.Add(SuiteObjectFactory.Instance);

            try
            {
                using (var reader = new StreamReader(ConfigurationUtil.GeneralConfigurationFilePath))
                using (var xmlReader = XmlReader.Create(reader))
                {
                    // XDocument.Element returns the root only when its name equals Moniker;
                    // otherwise it is null and the defaults are used.
                    var element = XDocument.Load(xmlReader).Element(Moniker);

                    return element == null
                               ? new GeneralConfiguration()
                               : new GeneralConfiguration(new ObjectSource(new XmlDeserializer(element), objectFactory));
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to load GeneralConfiguration; using a default one in its place. " + e.Message);

                return new GeneralConfiguration();
            }
        }

        /// <summary>
        /// A null or empty path turns saving into a no-op. The file is overwritten rather than
        /// appended, and any exception is logged and swallowed, so callers get no signal that
        /// saving failed.
        /// </summary>
        public void Save()
        {
            if(string.IsNullOrEmpty(ConfigurationUtil.GeneralConfigurationFilePath))
                return;

            try
            {
                using (var writer = new StreamWriter(ConfigurationUtil.GeneralConfigurationFilePath, false))
                {
                    var serializer = new XmlSerializer(Moniker);
                    Serialize(serializer);
                    serializer.Save(writer);
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to save GeneralConfiguration; exception " + e.Message + ".");
            }
        }

        /// <summary>
        /// A null serializer is ignored. Properties are written first, then the element name and
        /// version "1.2", which CreateValueChooser checks on the next load.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Chooses how stored values are read by version: "1.2" uses the base chooser, "1.1" and
        /// "1.0" their named subclasses, and any other string throws with the newer-data phrase.
        /// </summary>
        private static DeserializerValueChooser<IGeneralConfigurationProperties> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);

            if (version == VersionValue)
            {
                return new DeserializerValueChooser<IGeneralConfigurationProperties>(objectSource);
            }

            if (version == Version11ToCurrent.Version11)
            {
                return new Version11ToCurrent(objectSource);
            }

            if (version == Version10ToCurrent.Version10)
            {
                return new Version10ToCurrent(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
        }

        /// <summary>
        /// Adds nothing to its base, so version 1.0 data is read with the same property names and
        /// rules as current data; Version11ToCurrent below does the same for 1.1.
        /// </summary>
        private class Version10ToCurrent : DeserializerValueChooser<IGeneralConfigurationProperties>
        {
            public const string Version10 = "1.0";

            public Version10ToCurrent(IObjectSource objectSource) : base(objectSource)
            {
            }
        }

        private class Version11ToCurrent : DeserializerValueChooser<IGeneralConfigurationProperties>
        {
            public const string Version11 = "1.1";

            public Version11ToCurrent(IObjectSource objectSource) : base(objectSource)
            {
            }
        }

        #region Examiner Methods...

        /// <summary>
        /// The copy gets a fresh EntityId and only the Name, so License is not carried over. The
        /// suffix is rebuilt from the original name on each pass: with "Exam A" and "Exam A - X(1)"
        /// present (X being copyMoniker), the first candidate "Exam A" is taken, "Exam A - X(1)" is
        /// taken, and the copy becomes "Exam A - X(2)". An empty name skips the loop, and
        /// AddExaminer then discards the copy.
        /// </summary>
        public void CopyExaminer(Examiner examiner)
        {
            // Insert serial number into given Examiner name
            string newName = examiner.Name;
            int i = 1;
            while (newName.Length > 0 && Examiners.FirstOrDefault(p => p.Name.Equals(newName)) != null)
            {
                newName = examiner.Name + CopySeparator + copyMoniker + "(" + i + ")";
                i++;
            }

            AddExaminer(new Examiner() {
                EntityId = Guid.NewGuid(),
                Name = newName
            });
        }
        
        /// <summary>
        /// Entries without a name are dropped silently. An empty EntityId is replaced before
        /// insertion, and the caller's object itself is stored, so later edits to it show in the
        /// collection. Neither name nor id is checked for duplicates here.
        /// </summary>
        public void AddExaminer(Examiner examiner)
        {
            if (examiner == null || string.IsNullOrEmpty(examiner.Name))
            {
                return;
            }

            if (examiner.EntityId.Equals(Guid.Empty))
            {
                examiner.EntityId = Guid.NewGuid();
            }

            Examiners.Add(examiner);
            RaisePropertyChangedEvent(ExaminersPropertyName);
        }

        /// <summary>
        /// Works as an upsert: an unknown EntityId adds the given examiner, otherwise Name and
        /// License are copied onto the stored instance, which stays in place so references held
        /// elsewhere remain valid.
        /// </summary>
        public void UpdateExaminer(Examiner examiner)
        {
            if (examiner == null)
            {
                return;
            }

            var target = Examiners.FirstOrDefault(p => p.EntityId.Equals(examiner.EntityId));
            if (target == null)
            {
                AddExaminer(examiner);
                return;
            }

            target.Name = examiner.Name;
            target.License = examiner.License;
            RaisePropertyChangedEvent(ExaminersPropertyName);
        }

        /// <summary>
        /// Matches by EntityId, so a different object carrying the same id removes the stored
        /// entry; nothing is raised when no entry matches.
        /// </summary>
        public void DeleteExaminer(Examiner examiner)
        {
            if (examiner == null)
            {
                return;
            }

            var target = Examiners.FirstOrDefault(p => p.EntityId.Equals(examiner.EntityId));
            if (target != null)
            {
                Examiners.Remove(target);
                RaisePropertyChangedEvent(ExaminersPropertyName);
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with existing names; returns true only when a new
        /// examiner was added. name must be non-null because its Length is read first.
        /// </summary>
        public bool CheckForNewExaminer(string name)
        {
            if (name.Length > 0 && Examiners.FirstOrDefault(p => p.Name.Equals(name)) == null )
            {
                AddExaminer(new Examiner
                {
                    EntityId = Guid.NewGuid(),
                    Name = name
                });

                return true;
            }

            return false;
        }

        #endregion

        #region Reliability Methods...

        /// <summary>
        /// Same naming loop as CopyExaminer: a reliability "R" that already exists yields a copy
        /// named "R - X(1)", with X being copyMoniker, unless that name is taken too.
        /// </summary>
        public void CopyReliability(Reliability reliability)
        {
            // Insert serial number into given Reliability name
            string newName = reliability.Name;
            int i = 1;
            while (newName.Length > 0 && Reliabilities.FirstOrDefault(p => p.Name.Equals(newName)) != null)
            {
                newName = reliability.Name + CopySeparator + copyMoniker + "(" + i + ")";
                i++;
            }

            AddReliability(new Reliability() {
                EntityId = Guid.NewGuid(),
                Name = newName
            });

        }

        /// <summary>
        /// Same rules as AddExaminer: nameless entries are ignored, an empty EntityId is replaced,
        /// and the given object itself is stored.
        /// </summary>
        public void AddReliability(Reliability reliability)
        {
            if (reliability == null || string.IsNullOrEmpty(reliability.Name))
            {
                return;
            }

            if (reliability.EntityId.Equals(Guid.Empty))
            {
                reliability.EntityId = Guid.NewGuid();
            }

            Reliabilities.Add(reliability);
            RaisePropertyChangedEvent(ReliabilitiesPropertyName);
        }

        /// <summary>
        /// Upsert by EntityId; an existing entry only has its Name overwritten.
        /// </summary>
        public void UpdateReliability(Reliability reliability)
        {
            if (reliability == null)
            {
                return;
            }

            var target = Reliabilities.FirstOrDefault(p => p.EntityId.Equals(reliability.EntityId));
            if (target == null)
            {
                AddReliability(reliability);
                return;
            }

            target.Name = reliability.Name;
            RaisePropertyChangedEvent(ReliabilitiesPropertyName);
        }

        /// <summary>
        /// Removes the stored instance matched by EntityId, not necessarily the object passed in.
        /// </summary>
        public void DeleteReliability(Reliability reliability)
        {
            if (reliability == null)
            {
                return;
            }

            var target = Reliabilities.FirstOrDefault(p => p.EntityId.Equals(reliability.EntityId));
            if (target != null)
            {
                Reliabilities.Remove(target);
                RaisePropertyChangedEvent(ReliabilitiesPropertyName);
            }
        }

        /// <summary>
        /// Returns true only after adding a reliability whose exact name was not present.
        /// </summary>
        public bool CheckForNewReliability(string name)
        {
            if (name.Length > 0 && Reliabilities.FirstOrDefault(p => p.Name.Equals(name)) == null)
            {
                AddReliability(new Reliability
                {
                    EntityId = Guid.NewGuid(),
                    Name = name
                });

                return true;
            }

            return false;
        }

        #endregion

        #region Location Methods...

        /// <summary>
        /// The location methods mirror the reliability ones: Copy suffixes the original name until
        /// it is unused, Add stores the given object, Update copies only Name, and Delete matches
        /// by EntityId.
        /// </summary>
        public void CopyLocation(Location location)
        {
            // Insert serial number into given Location name
            string newName = location.Name;
            int i = 1;
            while (newName.Length > 0 && Locations.FirstOrDefault(p => p.Name.Equals(newName)) != null)
            {
                newName = location.Name + CopySeparator + copyMoniker + "(" + i + ")";
                i++;
            }

            AddLocation(new Location() {
                EntityId = Guid.NewGuid(),
                Name = newName
            });
        }

        /// <summary>
        /// Ignores null or nameless locations and gives an empty EntityId a new value before
        /// adding.
        /// </summary>
        public void AddLocation(Location location)
        {
            if (location == null || string.IsNullOrEmpty(location.Name))
            {
                return;
            }

            if (location.EntityId.Equals(Guid.Empty))
            {
                location.EntityId = Guid.NewGuid();
            }

            Locations.Add(location);
            RaisePropertyChangedEvent(LocationsPropertyName);
        }

        /// <summary>
        /// An unknown EntityId falls through to AddLocation, so the nameless-entry check still
        /// applies there.
        /// </summary>
        public void UpdateLocation(Location location)
        {
            if (location == null)
            {
                return;
            }

            var target = Locations.FirstOrDefault(p => p.EntityId.Equals(location.EntityId));
            if (target == null)
            {
                AddLocation(location);
                return;
            }

            target.Name = location.Name;
            RaisePropertyChangedEvent(LocationsPropertyName);
        }

        public void DeleteLocation(Location location)
        {
            if (location == null)
            {
                return;
            }

            var target = Locations.FirstOrDefault(p => p.EntityId.Equals(location.EntityId));
            if (target != null)
            {
                Locations.Remove(target);
                RaisePropertyChangedEvent(LocationsPropertyName);
            }
        }

        /// <summary>
        /// Exact name match; a new Location is created and added only when the name is non-empty
        /// and unused.
        /// </summary>
        public bool CheckForNewLocation(string name)
        {
            if (name.Length > 0 && Locations.FirstOrDefault(p => p.Name.Equals(name)) == null)
            {
                AddLocation(new Location
                {
                    EntityId = Guid.NewGuid(),
                    Name = name
                });

                return true;
            }

            return false;
        }

        #endregion

        #region Physician Methods...

        /// <summary>
        /// Same rules as the other Add methods, raising the physicians change event.
        /// </summary>
        public void AddPhysician(Physician physician)
        {
            if (physician == null || string.IsNullOrEmpty(physician.Name))
            {
                return;
            }

            if (physician.EntityId.Equals(Guid.Empty))
            {
                physician.EntityId = Guid.NewGuid();
            }

            Physicians.Add(physician);
            RaisePropertyChangedEvent(PhysiciansPropertyName);
        }

        /// <summary>
        /// Upsert by EntityId that overwrites only Name on an existing physician.
        /// </summary>
        public void UpdatePhysician(Physician physician)
        {
            if (physician == null)
            {
                return;
            }

            var target = Physicians.FirstOrDefault(p => p.EntityId.Equals(physician.EntityId));
            if (target == null)
            {
                AddPhysician(physician);
                return;
            }

            target.Name = physician.Name;
            RaisePropertyChangedEvent(PhysiciansPropertyName);
        }

        /// <summary>
        /// No event is raised when no stored physician has the given EntityId.
        /// </summary>
        public void DeletePhysician(Physician physician)
        {
            if (physician == null)
            {
                return;
            }

            var target = Physicians.FirstOrDefault(p => p.EntityId.Equals(physician.EntityId));
            if (target != null)
            {
                Physicians.Remove(target);
                RaisePropertyChangedEvent(PhysiciansPropertyName);
            }
        }

        /// <summary>
        /// Unlike the other Copy methods, the loop tests existing names with Contains, so a
        /// candidate counts as taken when it is part of any stored name; with an entry "Dr X"
        /// present, copying "Dr" starts by trying "Dr - X(1)" even though no physician is named
        /// exactly "Dr".
        /// </summary>
        public void CopyPhysician(Physician physician)
        {
            // Insert serial number into given Physician name
            string newName = physician.Name;
            int i = 1;
            while (newName.Length > 0 && Physicians.FirstOrDefault(p => p.Name.Contains(newName)) != null)
            {
                newName = physician.Name + CopySeparator + copyMoniker + "(" + i + ")";
                i++;
            }

            AddPhysician(new Physician()
            {
                EntityId = Guid.NewGuid(),
                Name = newName
            });
        }

        /// <summary>
        /// Exact, case-sensitive comparison, so the Contains test used by CopyPhysician plays no
        /// part here.
        /// </summary>
        public bool CheckForNewPhysician(string name)
        {
            if (name.Length > 0 && Physicians.FirstOrDefault(p => p.Name.Equals(name)) == null)
            {
                AddPhysician(new Physician
                {
                    EntityId = Guid.NewGuid(),
                    Name = name
                });

                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Disposes the property factory, detaches the handler and empties the four collections;
        /// the collections are the instances the properties currently return, so any holder of
        /// those references sees them cleared.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            MyPropertyChanged -= OnMyPropertyChanged;

            Examiners.Clear();
            Locations.Clear();
            Reliabilities.Clear();
            Physicians.Clear();
        }
    }
}
