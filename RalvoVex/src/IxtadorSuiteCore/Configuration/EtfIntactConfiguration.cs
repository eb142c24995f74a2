/*
 * Holds the ETF intact settings: ear layout, probe tone, admittance status, baseline on/off and an
 * IntactOptions object, each kept in a Property made by a PropertyFactory that reports changes
 * through OnPropertyChangedEvent. All three constructors pass a value chooser to CtorHelper, which
 * draws values from fixed defaults, from another instance, or from a deserializer over an object
 * source. CtorHelper creates the properties, fills any null ones with defaults, then builds the
 * configuration items that edit this instance. Serialization, change tracking and disposal all go
 * through the factory.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
   using System;
   using System.Collections.Generic;
   using System.Linq.Expressions;

   using ValbeLia.IxtadorCore.Configurations;
   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Interfaces;
   using ValbeLia.IxtadorCore.Util;

   using ValbeLia.IxtadorSuiteCore.Properties;

   using ValbeLia.IxtadorTympanometry.Domain.Model;

   public class EtfIntactConfiguration : NotifyPropertyChanged, IComponentConfiguration, IEtfTableConfiguration, ITympanometryBaseConfiguration
   {
      /// <summary>
      /// Written as the serializer name by Serialize.
      /// </summary>
      public const string Moniker = "EtfIntactConfiguration";

      /// <summary>
      /// Version string that Serialize writes right after the name.
      /// </summary>
      private const string VersionValue = "1.0";

      /// <summary>
      /// The property names are taken from lambdas when the type is initialized, so they follow a
      /// property rename. CtorHelper uses them as the keys under which each property is created.
      /// </summary>
      public static readonly string OptionsPropertyName = GetPropertyName(p => p.IntactOptions);

      public static readonly string LayoutPropertyName = GetPropertyName(p => p.Layout);

      public static readonly string ProbeTonePropertyName = GetPropertyName(p => p.ProbeTone);

      public static readonly string AdmittanceStatusPropertyName = GetPropertyName(p => p.AdmittanceStatus);

      public static readonly string BaseLineStatusPropertyName = GetPropertyName(p => p.BaselineStatus);

      /// <summary>
      /// Owns all five properties. Serialize, IsChanged, ResetIsChanged and Dispose act on them
      /// only through this factory.
      /// </summary>
      private PropertyFactory<EtfIntactConfiguration> propertyFactory;

      private Property<IntactOptions> optionsProperty;

      private Property<Ear> layoutProperty;

      private Property<ProbeTone> probeToneProperty;

      private Property<AdmittanceStatus> admittanceStatusProperty;
      private Property<OnOff> baselineStatusProperty;

      public EtfIntactConfiguration()
      {
         // Defaults are right ear, the default probe tone and admittance status, a fresh
         // IntactOptions, and baseline on. SetMissingOptionDefault repeats the same values.
         var initializer = new Initializer
         {
            Layout = Ear.Right,
            ProbeTone = Enumeration<ProbeTone>.DefaultValue,
            IntactOptions = new IntactOptions(),
            AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
            BaselineStatus = OnOff.On
         };
         this.CtorHelper(new DelegateValueChooser<IEtfTableConfiguration>(initializer));
      }

      public EtfIntactConfiguration(EtfIntactConfiguration other)
      {
         // IntactOptions goes through its copy constructor, so the new instance holds a separate
         // options object rather than the one in other. The remaining values are assigned as they
         // are.
         var initializer = new Initializer
         {
            Layout = other.Layout,
            ProbeTone = other.ProbeTone,
            IntactOptions = new IntactOptions(other.IntactOptions),
            AdmittanceStatus = other.AdmittanceStatus,
            BaselineStatus = other.BaselineStatus
         };
         this.CtorHelper(new DelegateValueChooser<IEtfTableConfiguration>(initializer));
      }

      public EtfIntactConfiguration(IObjectSource objectSource)
      {
         // Values come from objectSource. Any property still null after reading is given its
         // default by SetMissingOptionDefault.
         this.CtorHelper(new DeserializerValueChooser<IEtfTableConfiguration>(objectSource));
      }

      private void CtorHelper(IValueChooser<IEtfTableConfiguration> initialValueChooser)
      {
         // Created before any property, because every CreateProperty call and every change
         // notification goes through it.
         this.propertyFactory = new PropertyFactory<EtfIntactConfiguration>(this.OnPropertyChangedEvent);

         // The options object is read with ChooseSerializable, while the four other values use
         // Choose.
         this.propertyFactory.CreateProperty(
            OptionsPropertyName,
            out this.optionsProperty,
            initialValueChooser.ChooseSerializable(p => p.IntactOptions));

         this.propertyFactory.CreateProperty(
            LayoutPropertyName,
            out this.layoutProperty,
            initialValueChooser.Choose(p => p.Layout));

         this.propertyFactory.CreateProperty(
            ProbeTonePropertyName,
            out this.probeToneProperty,
            initialValueChooser.Choose(p => p.ProbeTone));

         this.propertyFactory.CreateProperty(
            AdmittanceStatusPropertyName,
            out this.admittanceStatusProperty,
            initialValueChooser.Choose(p => p.AdmittanceStatus));

         this.propertyFactory.CreateProperty(
            BaseLineStatusPropertyName,
            out baselineStatusProperty,
            initialValueChooser.Choose(p => p.BaselineStatus));

         // Must run after all five properties exist and before ConfigurationItems is built.
         // Otherwise the options item could be handed a null IntactOptions.
         this.SetMissingOptionDefault();

         this.Header = Resources.EtfIntactGraphProperties;

         // Each mapper pairs enumeration values with display strings from its tuple table. The
         // admittance mapper uses the ETF-intact-specific tuples.
         var mapLayout = new Mapper<Ear, string>(Ear.EarTuples);
         var mapProbeTone = new Mapper<ProbeTone, string>(ProbeTone.ProbeToneTuples);
         var mapAdmittance = new Mapper<AdmittanceStatus, string>(AdmittanceStatus.EtfIntactAdmittanceStatusTuples);
            
         // The three enumeration items bind to this instance through property lambdas. The options
         // item receives this instance and the IntactOptions object as it stands at this point.
         this.ConfigurationItems = new List<IConfigurationItem>
                                      {
                                         new EnumerationConfigurationItem<EtfIntactConfiguration, Ear>(
                                               this,
                                               p => p.Layout,
                                               Resources.EarPhrase,
                                               Resources.LayoutToolTip,
                                               mapLayout),
                                         new EnumerationConfigurationItem<EtfIntactConfiguration, ProbeTone>(
                                               this,
                                               p => p.ProbeTone,
                                               Resources.ProbeTonePhrase,
                                               Resources.ProbeToneToolTip,
                                               mapProbeTone),
                                         new EnumerationConfigurationItem<EtfIntactConfiguration, AdmittanceStatus>(
                                               this,
                                               p => p.AdmittanceStatus,
                                               Resources.AdmittanceStatusPhrase,
                                               Resources.AdmittanceStatusTooltip,
                                               mapAdmittance),
                                         new OptionsConfigurationItem<
                                            EtfIntactConfiguration,
                                            IntactOptions>(
                                            this,
                                            this.IntactOptions,
                                            Resources.EtfTableOptionsPhrase,
                                            Resources.EtfTableOptionsToolTip)
                                      };
      }

      /// <summary>
      /// Only null properties are changed, and each gets the same default the parameterless
      /// constructor uses. For example, a source that stored only Layout keeps its Layout and gets
      /// OnOff.On for BaselineStatus.
      /// </summary>
      private void SetMissingOptionDefault()
      {
         if (this.layoutProperty.Value == null)
         {
            this.layoutProperty.Value = Ear.Right;
         }

         if (this.probeToneProperty.Value == null)
         {
            this.probeToneProperty.Value = Enumeration<ProbeTone>.DefaultValue;
         }

         if (this.optionsProperty.Value == null)
         {
            this.optionsProperty.Value = new IntactOptions();
         }

         if (this.admittanceStatusProperty.Value == null)
         {
            this.admittanceStatusProperty.Value = Enumeration<AdmittanceStatus>.DefaultValue;
         }

         if (this.baselineStatusProperty.Value == null)
         {
            this.baselineStatusProperty.Value = OnOff.On;
         }
      }

      /// <summary>
      /// Set once in CtorHelper and emptied by Dispose.
      /// </summary>
      public List<IConfigurationItem> ConfigurationItems { get; private set; }

      public string Header { get; private set; }

      /// <summary>
      /// This accessor and the four below read and write straight through their Property, so every
      /// assignment goes through the factory's change handling.
      /// </summary>
      public Ear Layout
      {
         get
         {
            return this.layoutProperty.Value;
         }

         set
         {
            this.layoutProperty.Value = value;
         }
      }

      public IntactOptions IntactOptions
      {
         get
         {
            return this.optionsProperty.Value;
         }

         set
         {
            this.optionsProperty.Value = value;
         }
      }

      public ProbeTone ProbeTone
      {
         get
         {
            return this.probeToneProperty.Value;
         }

         set
         {
            this.probeToneProperty.Value = value;
         }
      }

      public AdmittanceStatus AdmittanceStatus
      {
         get
         {
            return this.admittanceStatusProperty.Value;
         }

         set
         {
            this.admittanceStatusProperty.Value = value;
         }
      }

      public OnOff BaselineStatus
      {
         get
         {
            return this.baselineStatusProperty.Value;
         }

         set
         {
            this.baselineStatusProperty.Value = value;
         }
      }

      /// <summary>
      /// Writes the moniker as the name, then the version, then hands the property values to the
      /// factory.
      /// </summary>
      public void Serialize(ISerializer serializer)
      {
         serializer.Name = Moniker;
         SerializableUtil.WriteVersion(serializer, VersionValue);
         this.propertyFactory.Serialize(serializer);
      }

      /// <summary>
      /// True when the factory reports a change to any property since the last ResetIsChanged.
      /// </summary>
      public bool IsChanged()
      {
         return this.propertyFactory.IsChanged();
      }

      public void ResetIsChanged()
      {
         this.propertyFactory.ResetIsChanged();
      }

      /// <summary>
      /// Turns a property lambda into its name through TypeUtil. It serves the static name fields
      /// above.
      /// </summary>
      private static string GetPropertyName(Expression<Func<EtfIntactConfiguration, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Disposes the factory, then each configuration item, then clears the list so no item
      /// references remain.
      /// </summary>
      public void Dispose()
      {
         this.propertyFactory.Dispose();
         this.ConfigurationItems.ForEach(item => item.Dispose());
         this.ConfigurationItems.Clear();
      }

      /// <summary>
      /// A plain holder with the same interfaces, so DelegateValueChooser can read initial values
      /// from it just as the deserializer chooser reads from a source.
      /// </summary>
      private class Initializer : IEtfTableConfiguration, ITympanometryBaseConfiguration
      {
         public IntactOptions IntactOptions { get; set; }

         public Ear Layout { get; set; }

         public ProbeTone ProbeTone { get; set; }

         public AdmittanceStatus AdmittanceStatus { get; set; }

         public OnOff BaselineStatus { get; set; }
      }
   }
}
