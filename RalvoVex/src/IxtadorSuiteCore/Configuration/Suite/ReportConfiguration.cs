namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using ValbeLia.IxtadorCore;
    using ValbeLia.IxtadorCore.Configurations;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Printing;
    using ValbeLia.IxtadorCore.Reports.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCore.Xml;
    using NLog;

    /// <summary>
    /// Report configuration for the Suite.
    /// </summary>
    public class ReportConfiguration : NotifyPropertyChanged, IReportConfiguration
    {
        #region Members
        /// <summary>
        /// Used only to log warnings when loading or saving fails; neither failure is rethrown.
        /// </summary>
        private static readonly Logger             Logger = LogManager.GetCurrentClassLogger();
        public       const  string                 Moniker = "ReportConfiguration";
        /// <summary>
        /// Each name comes from a property expression, so renaming a property keeps its registered
        /// name in step. These names identify the properties to the property factory, which
        /// Serialize, Equals and GetHashCode all go through.
        /// </summary>
        public static readonly string              PaperSizePropertyName                       = GetPropertyName(p => p.PaperSize);
        public static readonly string              LogoPathPropertyName                        = GetPropertyName(p => p.LogoPath);
        public static readonly string              ReportFontPropertyName                      = GetPropertyName(p => p.ReportFont);
        public static readonly string              ReportFontSizePropertyName                  = GetPropertyName(p => p.ReportFontSize);
        public static readonly string              ReportBoldPropertyName                      = GetPropertyName(p => p.ReportBold);
        public static readonly string              ReportItalicPropertyName                    = GetPropertyName(p => p.ReportItalic);
        public static readonly string              ReportUnderlinedPropertyName                = GetPropertyName(p => p.ReportUnderlined);
        public static readonly string              ReportHorizontalAlignmentPropertyName       = GetPropertyName(p => p.ReportHorizontalAlignment);
        public static readonly string              ReportHeaderFontPropertyName                = GetPropertyName(p => p.ReportHeaderFont);
        public static readonly string              ReportHeaderFontSizePropertyName            = GetPropertyName(p => p.ReportHeaderFontSize);
        public static readonly string              ReportHeaderBoldPropertyName                = GetPropertyName(p => p.ReportHeaderBold);
        public static readonly string              ReportHeaderItalicPropertyName              = GetPropertyName(p => p.ReportHeaderItalic);
        public static readonly string              ReportHeaderUnderlinedPropertyName          = GetPropertyName(p => p.ReportHeaderUnderlined);
        public static readonly string              ReportHeaderHorizontalAlignmentPropertyName = GetPropertyName(p => p.ReportHeaderHorizontalAlignment);
        public static readonly string              ReportPathPropertyName                      = GetPropertyName(p => p.ReportPath);
        public static readonly string              ReportFileFormatPropertyName                = GetPropertyName(p => p.ReportFileFormat);
        public static readonly string              ViewPrintReportFileFormatPropertyName       = GetPropertyName(p => p.ViewPrintReportFileFormat);
        public static readonly string              ReportFileNameFormaPropertyName             = GetPropertyName(p => p.ReportFileNameFormat);
        public static readonly string              ReportDefaultFolderOptionPropertyName       = GetPropertyName(p => p.ReportDefaultFolderOption);
        public static readonly string              ReportFileNameDelimiterPropertyName         = GetPropertyName(p => p.ReportFileNameDelimiter);
        /// <summary>
        /// Serialize writes this value and CreateValueChooser compares against it on read, so both
        /// move together whenever the stored layout changes.
        /// </summary>
        private const          string              VersionValue                                = "1.1";
        private const          string              GenericDescriptionPhrase                    = "Report Configuration";
                               
        /// <summary>
        /// Only the properties created through this factory are serialized, compared by Equals,
        /// hashed, and carried over by the copying constructor.
        /// </summary>
        private PropertyFactory<ReportConfiguration> propertyFactory;
        private Property<PaperSize>                  paperSizeProperty;
        private Property<string>                     logoPathProperty;
        private Property<string>                     reportFontProperty;
        private Property<double>                     reportFontSizeProperty;
        private Property<bool>                       reportBoldProperty;
        private Property<bool>                       reportItalicProperty;
        private Property<bool>                       reportUnderlineProperty;
        private Property<HorizontalAlignment>        reportHorizontalAlignmentProperty;
        private Property<string>                     reportHeaderFontProperty;
        private Property<double>                     reportHeaderFontSizeProperty;
        private Property<bool>                       reportHeaderBoldProperty;
        private Property<bool>                       reportHeaderItalicProperty;
        private Property<bool>                       reportHeaderUnderlineProperty;
        private Property<HorizontalAlignment>        reportHeaderHorizontalAlignmentProperty;
        private Property<string>                     reportPathProperty;
        private Property<ReportFileFormats>          reportFileFormatProperty;
        private Property<ReportFileFormats>          viewPrintReportFileFormatProperty;
        private Property<IEnumerable<ReportFileNameOptions>> reportFileNameFormatProperty;
        private Property<ReportFolderOptions>                reportDefaultFolderOptionProperty;
        private Property<ReportFileNameDelimiters>           reportFileNameDelimiterProperty;
        /// <summary>
        /// These lists, the Default lists and the plain auto-properties are outside the property
        /// factory. They are not written by Serialize, not compared by Equals, and not copied by
        /// Clone.
        /// </summary>
        private List<IHearingLossBoundary>                   hearingLossBoundaries;
        private List<ISpeechBananaPoint>                     speechBananaTopEdgePoints;
        private List<ISpeechBananaPoint>                     speechBananaBottomEdgePoints;
        private List<IPhonemePoint>                          phonemePoints;
        #endregion Members

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConfiguration"/> class. 
        /// </summary>
        public ReportConfiguration()
        {
            // These defaults apply whenever no usable file exists: Letter paper, Arial 12 for the
            // body and Arial 15 for headers, centred, saved under C:\ as PDF for both formats,
            // named from the first name only and split by underscores.
            Initializer initializer = new Initializer
            {
                LogoPath                            = string.Empty,
                PaperSize                           = PaperSize.Letter,
                ReportFont                          = "Arial",
                ReportFontSize                      = 12d,
                ReportBold                          = false,
                ReportItalic                        = false,
                ReportUnderlined                    = false,
                ReportHorizontalAlignment           = HorizontalAlignment.Center,
                ReportHeaderFont                    = "Arial",
                ReportHeaderFontSize                = 15d,
                ReportHeaderBold                    = false,
                ReportHeaderItalic                  = false,
                ReportHeaderUnderlined              = false,
                ReportHeaderHorizontalAlignment     = HorizontalAlignment.Center,
                ReportPath                          = "C:\\",
                ReportFileFormat = ReportFileFormats.Pdf,
                ViewPrintReportFileFormat           = ReportFileFormats.Pdf,
                ReportFileNameFormat = new List<ReportFileNameOptions>
                {
                ReportFileNameOptions.FirstName
                },
                ReportDefaultFolderOption = ReportFolderOptions.Browse,
                ReportFileNameDelimiter = ReportFileNameDelimiters.Underscore,
            };
            // The initializer supplies each starting value through the IReportConfiguration
            // interface, the same way a configuration being cloned does.
            this.CtorHelper(new DelegateValueChooser<IReportConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConfiguration"/> class. 
        /// </summary>
        /// <param name="objectSource">the object source passed in</param>
        public ReportConfiguration(IObjectSource objectSource)
        {
            // The stored version decides how values are read. Versions not handled there throw
            // FrameworkException from this constructor.
            this.CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        /// <summary>Initializes a new instance of the <see cref="ReportConfiguration"/> class.</summary>
        /// <param name="tympanometryConfigurationToClone">The report configuration to clone.</param>
        public ReportConfiguration(IReportConfiguration tympanometryConfigurationToClone)
        {
            // Only the factory-backed values are copied. Auto-properties start at their type
            // defaults and the lists start as null.
            this.CtorHelper(new DelegateValueChooser<IReportConfiguration>(ArgumentUtil.VerifyMandatoryArgument(tympanometryConfigurationToClone, nameof(tympanometryConfigurationToClone))));
        }

        /// <summary>Initializes with the specified value chooser.</summary>
        /// <param name="initialValueChooser">The value chooser that provides the initial values.</param>
        private void CtorHelper(IValueChooser<IReportConfiguration> initialValueChooser)
        {
            // The factory must exist before any CreateProperty call. Every property change is
            // routed through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<ReportConfiguration>(this.OnPropertyChangedEvent);

            // Each CreateProperty call assigns its backing field through out. Every getter below
            // depends on this, including the LogoPath check at the end of this method.
            this.propertyFactory.CreateProperty(PaperSizePropertyName,                       out this.paperSizeProperty,                       initialValueChooser.Choose(p => p.PaperSize));
            this.propertyFactory.CreateProperty(LogoPathPropertyName,                        out this.logoPathProperty,                        initialValueChooser.Choose(p => p.LogoPath));
            this.propertyFactory.CreateProperty(ReportFontPropertyName,                      out this.reportFontProperty,                      initialValueChooser.Choose(p => p.ReportFont));
            this.propertyFactory.CreateProperty(ReportFontSizePropertyName,                  out this.reportFontSizeProperty,                  initialValueChooser.Choose(p => p.ReportFontSize));
            this.propertyFactory.CreateProperty(ReportBoldPropertyName,                      out this.reportBoldProperty,                      initialValueChooser.Choose(p => p.ReportBold));
            this.propertyFactory.CreateProperty(ReportItalicPropertyName,                    out this.reportItalicProperty,                    initialValueChooser.Choose(p => p.ReportItalic));
            this.propertyFactory.CreateProperty(ReportUnderlinedPropertyName,                out this.reportUnderlineProperty,                 initialValueChooser.Choose(p => p.ReportUnderlined));
            this.propertyFactory.CreateProperty(ReportHorizontalAlignmentPropertyName,       out this.reportHorizontalAlignmentProperty,       initialValueChooser.Choose(p => p.ReportHorizontalAlignment));
            this.propertyFactory.CreateProperty(ReportHeaderFontPropertyName,                out this.reportHeaderFontProperty,                initialValueChooser.Choose(p => p.ReportHeaderFont));
            this.propertyFactory.CreateProperty(ReportHeaderFontSizePropertyName,            out this.reportHeaderFontSizeProperty,            initialValueChooser.Choose(p => p.ReportHeaderFontSize));
            this.propertyFactory.CreateProperty(ReportHeaderBoldPropertyName,                out this.reportHeaderBoldProperty,                initialValueChooser.Choose(p => p.ReportHeaderBold));
            this.propertyFactory.CreateProperty(ReportHeaderItalicPropertyName,              out this.reportHeaderItalicProperty,              initialValueChooser.Choose(p => p.ReportHeaderItalic));
            this.propertyFactory.CreateProperty(ReportHeaderUnderlinedPropertyName,          out this.reportHeaderUnderlineProperty,           initialValueChooser.Choose(p => p.ReportHeaderUnderlined));
            this.propertyFactory.CreateProperty(ReportHeaderHorizontalAlignmentPropertyName, out this.reportHeaderHorizontalAlignmentProperty, initialValueChooser.Choose(p => p.ReportHeaderHorizontalAlignment));
            this.propertyFactory.CreateProperty(ReportPathPropertyName,                      out this.reportPathProperty,                      initialValueChooser.Choose(p => p.ReportPath));
            this.propertyFactory.CreateProperty(ReportFileFormatPropertyName,                out this.reportFileFormatProperty,                initialValueChooser.Choose(p => p.ReportFileFormat));
            this.propertyFactory.CreateProperty(ViewPrintReportFileFormatPropertyName,       out this.viewPrintReportFileFormatProperty,       initialValueChooser.Choose(p => p.ViewPrintReportFileFormat));
            this.propertyFactory.CreateProperty(ReportFileNameFormaPropertyName,             out this.reportFileNameFormatProperty,            initialValueChooser.Choose(p => p.ReportFileNameFormat));
            this.propertyFactory.CreateProperty(ReportDefaultFolderOptionPropertyName,       out this.reportDefaultFolderOptionProperty,       initialValueChooser.Choose(p => p.ReportDefaultFolderOption));
            this.propertyFactory.CreateProperty(ReportFileNameDelimiterPropertyName,         out this.reportFileNameDelimiterProperty,         initialValueChooser.Choose(p => p.ReportFileNameDelimiter));

            // Provide default values for the file formats if they are missing (possible if data had been written with v1.1 but
            // read by a v1.0 library).
            if (this.reportFileFormatProperty.Value == null)
            {
                this.reportFileFormatProperty.Value = ReportFileFormats.Pdf;
            }

            if (this.viewPrintReportFileFormatProperty.Value == null)
            {
                this.viewPrintReportFileFormatProperty.Value = ReportFileFormats.Pdf;
            }

            // Turns a null logo path into an empty string, so readers of LogoPath get a string
            // after construction. An empty path is simply reassigned unchanged.
            if(string.IsNullOrEmpty(LogoPath))
            {
                LogoPath = string.Empty;
            }
        }

        /// <summary>
        /// Creates the <see cref="DeserializerValueChooser{IReportConfiguration}"/> that stores the values for the properties of 
        /// this <see cref="ReportConfiguration"/>.
        /// </summary>
        /// <param name="objectSource">the object source passed in.</param>
        /// <returns>a value chooser that provides new values for the constructor.</returns>
        private static DeserializerValueChooser<IReportConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // The version can be null; the checks below handle that case separately.
            string version = SerializableUtil.ReadVersion(objectSource);

            // Data in the current layout is read directly, property by property.
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<IReportConfiguration>(objectSource);
            }

            // Data carrying version 1.0 or no version is routed through Version10ToVersion11.
            if (version == null || Version10ToVersion11.OldVersionValue == version)
            {
                return new Version10ToVersion11(objectSource);
            }

            // Any other version string is treated as newer data and refused.
            // CreateReportConfiguration catches this and falls back to defaults.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets PaperSize.
        /// </summary>
        public PaperSize PaperSize
        {
            get => this.paperSizeProperty.Value;

            set => this.paperSizeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportFont.
        /// </summary>
        public string ReportFont
        {
            get => this.reportFontProperty.Value;

            set => this.reportFontProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportFontSize.
        /// </summary>
        public double ReportFontSize
        {
            get => this.reportFontSizeProperty.Value;

            set => this.reportFontSizeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHorizontalAlignment.
        /// </summary>
        public HorizontalAlignment ReportHorizontalAlignment
        {
            get => this.reportHorizontalAlignmentProperty.Value;

            set => this.reportHorizontalAlignmentProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportBold.
        /// </summary>
        public bool ReportBold
        {
            get => this.reportBoldProperty.Value;

            set => this.reportBoldProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportItalic.
        /// </summary>
        public bool ReportItalic
        {
            get => this.reportItalicProperty.Value;

            set => this.reportItalicProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportUnderlined.
        /// </summary>
        public bool ReportUnderlined
        {
            get => this.reportUnderlineProperty.Value;

            set => this.reportUnderlineProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderFont.
        /// </summary>
        public string ReportHeaderFont
        {
            get => this.reportHeaderFontProperty.Value;

            set => this.reportHeaderFontProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderFontSize.
        /// </summary>
        public double ReportHeaderFontSize
        {
            get => this.reportHeaderFontSizeProperty.Value;

            set => this.reportHeaderFontSizeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderHorizontalAlignment.
        /// </summary>
        public HorizontalAlignment ReportHeaderHorizontalAlignment
        {
            get => this.reportHeaderHorizontalAlignmentProperty.Value;

            set => this.reportHeaderHorizontalAlignmentProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderBold.
        /// </summary>
        public bool ReportHeaderBold
        {
            get => this.reportHeaderBoldProperty.Value;

            set => this.reportHeaderBoldProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderItalic.
        /// </summary>
        public bool ReportHeaderItalic
        {
            get => this.reportHeaderItalicProperty.Value;

            set => this.reportHeaderItalicProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportHeaderUnderlined.
        /// </summary>
        public bool ReportHeaderUnderlined
        {
            get => this.reportHeaderUnderlineProperty.Value;

            set => this.reportHeaderUnderlineProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportPath.
        /// </summary>
        public string ReportPath
        {
            get => this.reportPathProperty.Value;

            set => this.reportPathProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportFileFormat.
        /// </summary>
        public ReportFileFormats ReportFileFormat
        {
            get => this.reportFileFormatProperty.Value;

            set => this.reportFileFormatProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ViewPrintReportFileFormat.
        /// </summary>
        public ReportFileFormats ViewPrintReportFileFormat
        {
            get => this.viewPrintReportFileFormatProperty.Value;

            set => this.viewPrintReportFileFormatProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportFileNameFormat.
        /// </summary>
        public IEnumerable<ReportFileNameOptions> ReportFileNameFormat
        {
            get => this.reportFileNameFormatProperty.Value;

            set => this.reportFileNameFormatProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets ReportDefaultFolderOption.
        /// </summary>
        public ReportFolderOptions ReportDefaultFolderOption
        {
            get => this.reportDefaultFolderOptionProperty.Value;

            set => this.reportDefaultFolderOptionProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the ReportFileNameDelimiter property.
        /// </summary>
        public ReportFileNameDelimiters ReportFileNameDelimiter
        {
            get => this.reportFileNameDelimiterProperty.Value;

            set => this.reportFileNameDelimiterProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the report header logo path.
        /// </summary>
        public string LogoPath
        {
            get => this.logoPathProperty.Value;

            set => this.logoPathProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the graphs are fully connected.
        /// </summary>
        public bool AreGraphsFullyConnected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether bone symbols are connected.
        /// </summary>
        public bool UseBoneSymbolConnection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether normative curves are displayed.
        /// </summary>
        public bool DisplayNormativeCurves { get; set; }

        /// <summary>
        /// Gets or sets the reflex polarity option.
        /// </summary>
        public ReflexPolarityOption AllegroReflexPolarityOption { get; set; }

        /// <summary>
        /// Gets or sets the hearing loss boundaries.
        /// </summary>
        public IEnumerable<IHearingLossBoundary> HearingLossBoundaries
        {
            get => this.hearingLossBoundaries;

            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection are not seen here. A null value stays null.
            set => this.hearingLossBoundaries = value?.ToList();
        }

        /// <summary>
        /// Gets or sets the speech banana top edge points.
        /// </summary>
        public IEnumerable<ISpeechBananaPoint> SpeechBananaTopEdgePoints
        {
            // The getter hands out the stored list itself, not a copy.
            get => this.speechBananaTopEdgePoints;

            set => this.speechBananaTopEdgePoints = value?.ToList();
        }

        /// <summary>
        /// Gets or sets the speech banana bottom edge points.
        /// </summary>
        public IEnumerable<ISpeechBananaPoint> SpeechBananaBottomEdgePoints
        {
            get => this.speechBananaBottomEdgePoints;

            set => this.speechBananaBottomEdgePoints = value?.ToList();
        }

        /// <summary>
        /// Gets or sets the phoneme points.
        /// </summary>
        public IEnumerable<IPhonemePoint> PhonemePoints
        {
            get => this.phonemePoints;

            set => this.phonemePoints = value?.ToList();
        }

        /// <summary>
        /// Gets or sets the default speech banana top edge points.
        /// </summary>
        public List<ISpeechBananaPoint> DefaultSpeechBananaTopEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets the default speech banana bottom edge points.
        /// </summary>
        public List<ISpeechBananaPoint> DefaultSpeechBananaBottomEdgePoints { get; set; }

        /// <summary>
        /// Gets or sets the default phoneme points.
        /// </summary>
        public List<IPhonemePoint> DefaultPhonemePoints { get; set; }

        /// <summary>
        /// Gets or sets the default hearing loss boundaries.
        /// </summary>
        public List<IHearingLossBoundary> DefaultHearingLossBoundaries { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Creates a <see cref="ReportConfiguration"/> from an existing configuration.
        /// </summary>
        /// <returns>the report configuration.</returns>
        public static ReportConfiguration CreateReportConfiguration()
        {
            // A missing file gives defaults without logging anything.
            if (!File.Exists(ConfigurationUtil.ReportConfigurationFilePath))
            {
                return new ReportConfiguration();
            }

            // The object source receives both the core and the suite factories.
            var factory = new ObjectFactory();
            factory.Add(CoreObjectFactory.Instance);
            factory.Add(Domain.ModelEntities.SuiteObjectFactory.Instance);
            try
            {
                using (var r = new StreamReader(ConfigurationUtil.ReportConfigurationFilePath))
                using (var readerX = XmlReader.Create(r))
                {
                    // The root element must be named Moniker. Any other root yields null here, and
                    // defaults are returned without a warning.
                    XElement element = XDocument.Load(readerX).Element(Moniker);
                    // Version checks happen inside this constructor, so a refused version also
                    // lands in the catch below.
                    return element == null ? new ReportConfiguration() : new ReportConfiguration(new ObjectSource(new XmlDeserializer(element), factory));
                }
            }
            catch(Exception e)
            {
                // Any failure, such as unreadable XML, I/O errors or a refused version, is reduced
                // to a warning with the message only, and defaults are used.
                ReportConfiguration.Logger.Warn("Failed to load ReportConfiguration; using a default one in its place. " + e.Message);
                return new ReportConfiguration();
            }
        }

        /// <summary> Serialize report configuration </summary>
        public void Save()
        {
            // Do not attempt to save if not specified in build
            if (string.IsNullOrEmpty(ConfigurationUtil.ReportConfigurationFilePath))
            {
                return;
            }

            try
            {
                // The file is emptied as soon as the writer opens it. If serializing throws after
                // that, what remains on disk can be incomplete, and the next load then falls back
                // to defaults.
                using (var streamWriter = new StreamWriter(ConfigurationUtil.ReportConfigurationFilePath, false)) // Overwrite existing cfg
                {
                    ValbeLia.IxtadorCore.Xml.XmlSerializer serializer = new ValbeLia.IxtadorCore.Xml.XmlSerializer(Moniker);
                    this.Serialize(serializer);
                    serializer.Save(streamWriter);
                }
            }
            catch (Exception e)
            {
                // The caller is not told about the failure; it is only logged.
                ReportConfiguration.Logger.Warn("Failed to save ReportConfiguration; exception " + e.Message + ".");
            }
        }

        /// <summary>Isolates calls to <see cref="TypeUtil.GetPropertyName{TContainer}"/> so that this class don't need to be
        /// modified as properties are added and removed.</summary>
        /// <param name="propertyExpression">the property to get the name from.</param>
        /// <returns>the name of the property.</returns>
        private static string GetPropertyName(Expression<Func<ReportConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Serialize the report configuration.
        /// </summary>
        /// <param name="serializer">the serializer passed in</param>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored without an error.
            if (serializer == null)
            {
                return;
            }

            // Only factory-backed properties are written here, followed by the root name and the
            // version.
            this.propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            // This is the version CreateValueChooser later checks when the file is read back.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Clone the existing report configuration.
        /// </summary>
        /// <returns>a cloned report configuration</returns>
        public virtual ReportConfiguration Clone()
        {
            // The copy goes through the IReportConfiguration constructor, so it shares the limits
            // of that constructor: lists and auto-properties are not carried over.
            return new ReportConfiguration(this);
        }

        /// <summary>For internal use. Called when one of the properties changes.</summary>
        /// <param name="propertyName">The property that changed.</param>
        private void OnMyPropertyChanged(string propertyName)
        {
            // We're happy with the defaults.
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object. 
        /// </summary>
        /// <param name="obj">the object to check against</param>
        /// <returns>true if the objects are equal or false otherwise</returns>
        public override bool Equals(object obj)
        {
            // obj is typed as object, so this comparison checks reference identity.
            if (this == obj)
            {
                return true;
            }
            
            if (!(obj is ReportConfiguration that))
            {
                return false;
            }

            // Equality covers the factory-backed properties only. Two instances that differ only
            // in lists or auto-properties compare equal.
            return this.propertyFactory.Equals(that.propertyFactory);
        }

        /// <summary>
        /// Serves as a hash fuction for this object type.
        /// </summary>
        /// <returns>a hash code number for this object</returns>
        public override int GetHashCode()
        {
            // Uses the same factory as Equals, so equal instances produce equal hash codes.
            return this.propertyFactory.GetHashCode();
        }

        /// <summary>
        /// Dispose of the property factory.
        /// </summary>
        public void Dispose()
        {
            // The factory is disposed before the lists are emptied.
            this.propertyFactory.Dispose();

            // Clear the collections
            this.hearingLossBoundaries?.Clear();
            this.speechBananaTopEdgePoints?.Clear();
            this.speechBananaBottomEdgePoints?.Clear();
            this.phonemePoints?.Clear();

            // The Default lists hold the very instances the caller assigned, since they are not
            // copied. Clearing them here also empties the caller's lists.
            this.DefaultHearingLossBoundaries?.Clear();
            this.DefaultSpeechBananaTopEdgePoints?.Clear();
            this.DefaultSpeechBananaBottomEdgePoints?.Clear();
            this.DefaultPhonemePoints?.Clear();
        }
        #endregion Methods

        

        /// <summary>
        /// Value chooser for data stored as version 1.0 or without a version. It reads values like
        /// the base chooser, then sets the view/print file format separately in OnCompletion.
        /// </summary>
        private class Version10ToVersion11 : DeserializerValueChooser<IReportConfiguration>
        {
            public const string OldVersionValue = "1.0";

            public Version10ToVersion11(IObjectSource objectSource)
                : base(objectSource)
            {
                // Stores the source in the inherited field so OnCompletion can read from it later.
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));

                // The constructor throws FrameworkException unless the stored version is missing or
                // equals OldVersionValue.
                string storedVersion = SerializableUtil.ReadVersion(objectSource);
                if (storedVersion != null && storedVersion != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            /// <summary>Called before the property <paramref name="config"/> object is returned for use.</summary>
            /// <param name="config">The read-only view of the property object.</param>
            public override void OnCompletion(IReportConfiguration config)
            {
                ReportFileFormats viewPrintReportFileFormat;
                // The value is read by name from the source and applied after the other values
                // have been chosen.
                this.objectSource.Choose(nameof(IReportConfiguration.ViewPrintReportFileFormat), out viewPrintReportFileFormat);
                config.ViewPrintReportFileFormat = viewPrintReportFileFormat;
            }
        }

        /// <summary>
        /// Holds the initial values for a new <see cref="ReportConfiguration"/>.
        /// </summary>
        private class Initializer : IReportConfiguration
        {
            /// <summary>
            /// Present only to satisfy the interface; this class never raises it.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            public PaperSize PaperSize { get; set; }

            public string LogoPath { get; set; }

            public string ReportFont { get; set; }

            public double ReportFontSize { get; set; }

            public bool ReportBold { get; set; }

            public bool ReportItalic { get; set; }

            public bool ReportUnderlined { get; set; }

            public HorizontalAlignment ReportHorizontalAlignment { get; set; }

            public string ReportHeaderFont { get; set; }

            public double ReportHeaderFontSize { get; set; }

            public bool ReportHeaderBold { get; set; }

            public bool ReportHeaderItalic { get; set; }

            public bool ReportHeaderUnderlined { get; set; }

            public HorizontalAlignment ReportHeaderHorizontalAlignment { get; set; }

            public string ReportPath { get; set; }

            public ReportFileFormats ReportFileFormat { get; set; }

            public ReportFileFormats ViewPrintReportFileFormat { get; set; }

            public IEnumerable<ReportFileNameOptions> ReportFileNameFormat { get; set; }

            public ReportFolderOptions ReportDefaultFolderOption { get; set; }

            public ReportFileNameDelimiters ReportFileNameDelimiter { get; set; }

            public bool AreGraphsFullyConnected { get; set; }

            public bool UseBoneSymbolConnection { get; set; }

            public bool DisplayNormativeCurves { get; set; }

            public ReflexPolarityOption AllegroReflexPolarityOption { get; set; }

            public IEnumerable<IHearingLossBoundary> HearingLossBoundaries { get; set; }

            public IEnumerable<IPhonemePoint> PhonemePoints { get; set; }

            public IEnumerable<ISpeechBananaPoint> SpeechBananaTopEdgePoints { get; set; }

            public IEnumerable<ISpeechBananaPoint> SpeechBananaBottomEdgePoints { get; set; }

            public List<ISpeechBananaPoint> DefaultSpeechBananaTopEdgePoints { get; set; }

            public List<ISpeechBananaPoint> DefaultSpeechBananaBottomEdgePoints { get; set; }

            public List<IPhonemePoint> DefaultPhonemePoints { get; set; }

            public List<IHearingLossBoundary> DefaultHearingLossBoundaries { get; set; }

            /// <summary>
            /// Save, Serialize and Dispose are required by the interface and do nothing here,
            /// because this object only carries starting values.
            /// </summary>
            public void Save()
            {
            }

            public void Serialize(ISerializer serializer)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
