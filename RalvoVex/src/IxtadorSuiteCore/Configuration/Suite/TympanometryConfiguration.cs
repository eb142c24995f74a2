/*
 * Holds the tympanometry settings as change-notifying properties built through a property factory,
 * and reads and writes them as versioned XML. Each constructor funnels into CtorHelper with a
 * value chooser: defaults from the private Initializer, values from a deserialized object source
 * whose version must match, or values from another configuration. CreateTympanometryConfiguration
 * loads the configuration file and falls back to defaults on any problem, while Save writes the
 * file through Serialize. Once construction is done, setting the serial number appends it to the
 * serial-number list through the MyPropertyChanged handler, unless the list already holds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

using ValbeLia.IxtadorTympanometry.Domain.Model;

using ISerializable = ValbeLia.IxtadorCore.Framework.ISerializable;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
   ///<summary> Configuration for Tympanometry.</summary>
   public class TympanometryConfiguration
      : NotifyPropertyChanged, ITympanometryConfiguration
   {
      ///<summary> Moniker for this class.</summary>
      public const string       Moniker           = "TympanometryConfiguration";
      /// <summary>
      /// Written by Serialize and compared in CreateValueChooser; stored data carrying any other
      /// version string is rejected.
      /// </summary>
      private const           string VersionValue      = "1.1";
      private const           string GenericDescriptionPhrase = "Tympanometry Configuration";
      /// <summary>
      /// Owns every backing property: created first in CtorHelper, then used for change
      /// notification, serialization, equality, hashing and disposal.
      /// </summary>
      private PropertyFactory<TympanometryConfiguration>          propertyFactory;
      /// <summary>
      /// Names come from the lambda via TypeUtil rather than literals; they key the backing
      /// properties and the names seen by change handlers.
      /// </summary>
      public static readonly string DisplayNormativeCurvesPropertyName = GetPropertyName(p => p.DisplayNormativeCurves);
      private Property<bool> displayNormativeCurvesProperty;
      public static readonly string AdmittanceStatusPropertyName       = GetPropertyName(p => p.AdmittanceStatus);
      private Property<AdmittanceStatus> admittanceStatusProperty;

      public static readonly string BaselinePropertyName = GetPropertyName(p => p.BaselineStatus);
      private                Property<OnOff> baselineStatusProperty;
      /// <summary>
      /// The singular and plural names key two separate properties; OnMyPropertyChanged reacts only
      /// to the singular one.
      /// </summary>
      public static readonly string TympanometrySerialNumberPropertyName = GetPropertyName(p => p.TympanometerSerialNumber);
      public static readonly string TympanometrySerialNumbersPropertyName = GetPropertyName(p => p.TympanometerSerialNumbers);
      /// <summary>
      /// Held as a List so OnMyPropertyChanged can build a replacement and Dispose can clear it,
      /// but exposed read-only as IEnumerable.
      /// </summary>
      private Property<List<ShortText>> tympanometerSerialNumbersProperty;
      private Property<ShortText> tympanometerSerialNumberProperty;
      public static readonly string DefaultViewPropertyName = GetPropertyName(p => p.DefaultView);
      private Property<DefaultViews> defaultViewProperty;
      public static readonly string BatchTransferFileOptionPropertyName = GetPropertyName(p => p.BatchTransferFileOption);
      private Property<BatchTransferOption> batchTransferFileOptionProperty;
      public static readonly string ReflexPolarityOptionPropertyName = GetPropertyName(p => p.ReflexPolarityOption);
      private Property<ReflexPolarityOption> reflexPolarityOptionProperty;

      #region Constructor(s)

      ///<summary> Constructor.</summary>
      public TympanometryConfiguration()
      {
         // Defaults for a fresh configuration. DefaultView is left unset here, and CtorHelper
         // substitutes Enumeration<DefaultViews>.DefaultValue when it reads null.
         var initializer = new Initializer
         {
            TympanometerSerialNumber = new ShortText(""),
            DisplayNormativeCurves = false,
            AdmittanceStatus = AdmittanceStatus.Y,
            BaselineStatus = OnOff.On,
            BatchTransferFileOption = BatchTransferOption.NewFilesOnly,
            ReflexPolarityOption =  ReflexPolarityOption.Downward
         };
         // Each Choose(p => ...) in CtorHelper is answered from the matching property of this
         // initializer.
         CtorHelper(new DelegateValueChooser<ITympanometryConfiguration>(initializer));
      }

      ///<summary> Constructor.</summary>
      public TympanometryConfiguration(IObjectSource objectSource)
      {
         // Throws FrameworkException from CreateValueChooser when the stored version differs from
         // VersionValue.
         CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
      }

      ///<summary> Constructor.</summary>
      public TympanometryConfiguration(ITympanometryConfiguration tympanometryConfigurationToClone)
      {
         // Takes its initial values from another configuration; Clone uses this path.
         CtorHelper(new DelegateValueChooser<ITympanometryConfiguration>(ArgumentUtil.VerifyMandatoryArgument(tympanometryConfigurationToClone, "tympanometryConfigurationToClone")));
      }

      /// <summary>Helper</summary>
      private void CtorHelper(IValueChooser<ITympanometryConfiguration> initialValueChooser)
      {
         // Must come first, because every CreateProperty below registers with this factory;
         // OnPropertyChangedEvent is handed over so property changes raise notifications.
         propertyFactory = new PropertyFactory<TympanometryConfiguration>(OnPropertyChangedEvent);

         propertyFactory.CreateProperty(DisplayNormativeCurvesPropertyName, out displayNormativeCurvesProperty,
            initialValueChooser.Choose(p => p.DisplayNormativeCurves));

         // Created before the list, but the handler that maintains the list is attached only at
         // the end, so setting the initial value does not alter the list.
         propertyFactory.CreateProperty(TympanometrySerialNumberPropertyName, out tympanometerSerialNumberProperty,
            initialValueChooser.Choose(p => p.TympanometerSerialNumber));

         propertyFactory.CreateProperty(TympanometrySerialNumbersPropertyName, out tympanometerSerialNumbersProperty,
            initialValueChooser.Choose(p => p.TympanometerSerialNumbers));

         propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty,
            initialValueChooser.Choose(p => p.AdmittanceStatus));

         propertyFactory.CreateProperty(BaselinePropertyName, out baselineStatusProperty,
            initialValueChooser.Choose(p => p.BaselineStatus));

         propertyFactory.CreateProperty(DefaultViewPropertyName, out defaultViewProperty,
            initialValueChooser.Choose(p => p.DefaultView));

         // Initializer may have reset these values to null - do it last.
         if (null == defaultViewProperty.Value)
         {
            defaultViewProperty.Value = Enumeration<DefaultViews>.DefaultValue;
         }

         // Same fallbacks the parameterless constructor uses: Y for admittance and On for
         // baseline.
         if (null == admittanceStatusProperty.Value)
         {
            admittanceStatusProperty.Value = AdmittanceStatus.Y;
         }

         if (null == baselineStatusProperty.Value)
         {
            baselineStatusProperty.Value = OnOff.On;
         }

         propertyFactory.CreateProperty(BatchTransferFileOptionPropertyName, out batchTransferFileOptionProperty,
            initialValueChooser.Choose(p => p.BatchTransferFileOption));

         propertyFactory.CreateProperty(ReflexPolarityOptionPropertyName, out reflexPolarityOptionProperty,
            initialValueChooser.Choose(p => p.ReflexPolarityOption));

         // Initializer may have reset these values to null - do it last.
         if (null == reflexPolarityOptionProperty.Value)
         {
            reflexPolarityOptionProperty.Value = ReflexPolarityOption.Downward;
         }

         // Attached after every property exists and the null fallbacks are applied, so none of
         // that setup reaches the handler; Dispose detaches it.
         base.MyPropertyChanged += OnMyPropertyChanged;
      }

      /// <summary>
      /// Matching is exact string equality, so a stored "1.0" or "1.2" both end in
      /// FrameworkException.
      /// </summary>
      private static DeserializerValueChooser<ITympanometryConfiguration> CreateValueChooser(IObjectSource objectSource)
      {

	      if (VersionValue == SerializableUtil.ReadVersion(objectSource))
	      {
		      return new DeserializerValueChooser<ITympanometryConfiguration>(objectSource);
	      }

	      throw new FrameworkException(SerializableUtil.NewerDataPhrase, GenericDescriptionPhrase);
      }

      #endregion Constructor(s)

      #region Properties

      public bool DisplayNormativeCurves
      {
         get { return displayNormativeCurvesProperty.Value; }
         set { displayNormativeCurvesProperty.Value = value; }
      }

	   public ShortText TympanometerSerialNumber
	   {
		   get { return tympanometerSerialNumberProperty.Value; }
		   set { tympanometerSerialNumberProperty.Value = value; }
	   }

      public IEnumerable<ShortText> TympanometerSerialNumbers
	   {
		   get { return tympanometerSerialNumbersProperty.Value; }
	   }

      public AdmittanceStatus AdmittanceStatus
      {
         get { return admittanceStatusProperty.Value; }
         set { admittanceStatusProperty.Value = value; }
      }

      public OnOff BaselineStatus
      {
         get { return baselineStatusProperty.Value; }
         set { baselineStatusProperty.Value = value; }
      }

      public DefaultViews DefaultView
      {
         get { return defaultViewProperty.Value; }
         set { defaultViewProperty.Value = value; }
      }

	   public BatchTransferOption BatchTransferFileOption
	   {
		   get { return batchTransferFileOptionProperty.Value;}
		   set { batchTransferFileOptionProperty.Value = value; }
	   }

      public ReflexPolarityOption ReflexPolarityOption
      {
         get { return reflexPolarityOptionProperty.Value; }
         set { reflexPolarityOptionProperty.Value = value; }
      }

      /// <summary>
      /// Returns defaults when the file does not exist or its root is not named Moniker. It also
      /// returns defaults, after logging a warning, when anything inside the try throws, such as
      /// unreadable XML, an I/O error or a version mismatch from the constructor.
      /// </summary>
      public static TympanometryConfiguration CreateTympanometryConfiguration()
      {
	      if(false == System.IO.File.Exists(ConfigurationUtil.TympanometryConfigurationFilePath))
            return new TympanometryConfiguration();

         // The object source below resolves stored types through both the core and suite factories
         // added here.
         var factory = new ObjectFactory();
         factory.Add(CoreObjectFactory.Instance);
         factory.Add(SuiteObjectFactory.Instance);

         // Use System File.IO for text file stuff
         try
         {
             using (var textReader = new System.IO.StreamReader(ConfigurationUtil.TympanometryConfigurationFilePath))
	          {
                 using (var reader = System.Xml.XmlReader.Create(textReader))
		          {
			          var xThing = XDocument.Load(reader);
                      // XDocument.Element matches only the root element, so a file whose root has
                      // another name yields null and defaults.
                      var rootElement = xThing.Element(Moniker);

			          return rootElement == null
				                 ? new TympanometryConfiguration()
				                 : new TympanometryConfiguration(new ObjectSource(new XmlDeserializer(rootElement), factory));
		          }
	          }
         }
         catch(Exception exc)
         {
	         Logger.Warn("Failed to load TympanometryConfiguration; using a default one in its place. " + exc.Message);
            return new TympanometryConfiguration();
         }
      }

      /// <summary>
      /// Overwrites the file (append: false) with the serialized XML. Nothing happens when no path
      /// is configured, and write failures are logged and swallowed, so callers never see an
      /// exception.
      /// </summary>
      public void Save()
      {
         if (string.IsNullOrEmpty(ConfigurationUtil.TympanometryConfigurationFilePath))
            return;

         // Use System File.IO for stream
         try
         {
             using(var textWriter = new System.IO.StreamWriter(ConfigurationUtil.TympanometryConfigurationFilePath, append:false))
	          {
		          var serializer = new XmlSerializer(Moniker);
		          // Fills the serializer with properties, root name and version before it is
		          // written to the stream.
		          Serialize(serializer);
		          serializer.Save(textWriter);
	          }
         }
         catch (Exception exc)
         {
            Logger.Warn("Failed to save TympanometryConfiguration; exception " + exc.Message + ".");
         }
      }
      #endregion Properties

      #region Methods

      /// <summary>
      /// Serializes the receiver using the serializer provided.
      /// </summary>
      /// <param name="serializer">The serializer.</param>
      public void Serialize(ISerializer serializer)
      {
         // A null serializer is ignored rather than rejected.
         if (null == serializer) return;

         propertyFactory.Serialize(serializer);
         serializer.Name = Moniker;
         // Written so CreateValueChooser can check the version on the next load.
         SerializableUtil.WriteVersion(serializer, VersionValue);
      }

      /// <summary>
      /// Builds a new instance with its own property factory, taking each starting value from this
      /// one.
      /// </summary>
      public virtual TympanometryConfiguration Clone()
      {
         return new TympanometryConfiguration(this);
      }

      /// <summary>
      /// Keeps a history of serial numbers without duplicates, using ShortText equality in
      /// Contains. For example, with the list [A], setting B gives [A, B], while setting A again
      /// leaves it unchanged. A fresh list is assigned so the change goes through the property's
      /// setter.
      /// </summary>
      private void OnMyPropertyChanged(string propertyName)
      {
         // When the serial number gets changed, update the list of tympanometer SNs if this one is new.
	      if(TympanometrySerialNumberPropertyName == propertyName)
	      {
		      var currentList = tympanometerSerialNumbersProperty.Value;
		      if(currentList.Contains(tympanometerSerialNumberProperty.Value))
			      return;

		      var newList = new List<ShortText>(currentList) { tympanometerSerialNumberProperty.Value };
		      tympanometerSerialNumbersProperty.Value = newList;
	      }
      }

      /// <summary>
      /// Delegates to the property factories, so two distinct instances can compare equal; objects
      /// of other types never do.
      /// </summary>
      public override bool Equals(object obj)
      {
         if(ReferenceEquals(this, obj))
            return true;

         var other = obj as TympanometryConfiguration;
         return null != other && propertyFactory.Equals(other.propertyFactory);
      }

      /// <summary>
      /// Uses the property factory, the same object Equals compares.
      /// </summary>
      public override int GetHashCode()
      {
         return propertyFactory.GetHashCode();
      }

      /// <summary>
      /// Turns a property-access lambda into its name; used to initialize the static name fields.
      /// </summary>
      private static string GetPropertyName(Expression<Func<TympanometryConfiguration, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      #endregion Methods

      #region IDisposable impl

      /// <summary>
      /// Disposes the properties, detaches the serial-number handler and clears the serial-number
      /// list in place.
      /// </summary>
      public void Dispose()
      {
         propertyFactory.Dispose();
         MyPropertyChanged -= OnMyPropertyChanged;
         if (null != tympanometerSerialNumbersProperty.Value)
	         tympanometerSerialNumbersProperty.Value.Clear();
      }

      #endregion

      #region Fields

      private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

      #endregion Fields

      #region Nested Types

      /// <summary>
      /// Plain holder of default values read once through the value chooser; its Save, Serialize
      /// and Dispose do nothing.
      /// </summary>
      private class Initializer : ITympanometryConfiguration
      {
         #region ITympanometryConfiguration Members

         public event PropertyChangedEventHandler PropertyChanged;
         public bool                              DisplayNormativeCurves { get; set; }
         public ShortText                         TympanometerSerialNumber { get; set; }
         public IEnumerable<ShortText>            TympanometerSerialNumbers { get; private set; }
         public AdmittanceStatus                  AdmittanceStatus       { get; set; }
         public OnOff                             BaselineStatus         { get; set; }
         public DefaultViews                      DefaultView            { get; set; }
         public BatchTransferOption               BatchTransferFileOption { get; set; }
         public ReflexPolarityOption              ReflexPolarityOption { get; set; }
         public void                              Save()
         {
         }

         public void Serialize(ISerializer serializer)
         {
         }

         public void Dispose()
         {
         }

         #endregion ITympanometryConfiguration Members
      }

      #endregion Nested Types
   }

}
