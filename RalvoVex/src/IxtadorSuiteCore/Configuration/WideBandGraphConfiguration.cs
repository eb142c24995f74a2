/*
 * Holds the settings of a wide-band graph: ear layout, sub-test type, graph options, header text
 * and a report sub-test type, each kept in a property created by a PropertyFactory. Constructors
 * build a value chooser from defaults, a report type, a copy or a deserializer, and pass it to
 * CtorHelper. CtorHelper creates the properties, replaces a null layout or sub-test type with a
 * default, and picks the header from the sub-test type. It then calls SetupConfigurationItems,
 * which settles the report sub-test type and decides whether a sub-test type picker joins the ear
 * and graph-options items. Serialize and change tracking go through the factory, and Dispose also
 * disposes the items.
 */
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
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class WideBandGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IWideBandGraphConfiguration
  {
    /// <summary>
    /// Carries only layout, sub-test type and graph options, so header and report sub-test type
    /// never come from this object.
    /// </summary>
    private class Initializer : IWideBandGraphConfiguration
    {
        public Ear Layout { get; set; }

        public WideBandSubTestType SubTestType { get; set; }

        public WideBandGraphOptions WideBandGraphOptions { get; set; }
      }
      public const string Moniker = "WideBandGraphConfiguration";
      /// <summary>
      /// Written by Serialize; no code in this class reads it back.
      /// </summary>
      private const string VersionValue = "1.0";

      public static readonly string WideBandGraphLayoutPropertyName = GetPropertyName(p => p.Layout);
      public static readonly string WideBandGraphOptionsPropertyName = GetPropertyName(p => p.WideBandGraphOptions);
      public static readonly string WideBandSubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
      public static readonly string WBReportSubTestTypePropertyName = GetPropertyName(p => p.ReportSubTestType);
      /// <summary>
      /// These names come from the class's own properties, so Header and ReportSubTestType can be
      /// named too; they key the factory's properties.
      /// </summary>
      public static readonly string HeaderPropertyName = GetPropertyName(p => p.Header);

  private PropertyFactory<WideBandGraphConfiguration> propertyFactory;

      private Property<Ear> layoutProperty;
      private Property<string> headerProperty;
      private Property<WideBandGraphOptions> wideBandGraphOptionsProperty;
      private Property<WideBandSubTestType> widebandSubTestTypeProperty;
      private Property<WideBandSubTestType> wbReportSubTestTypeProperty;
      /// <summary>
      /// Set only by the report-type constructor and null in every other one, so CtorHelper then
      /// leaves the report property to SetupConfigurationItems.
      /// </summary>
      private WideBandSubTestType wbSubTestType;

      /// <summary>
      ///   Initializes a new instance of the <see cref="WideBandGraphConfiguration" /> class.
      /// </summary>
      public WideBandGraphConfiguration()
      {
          var init = new Initializer
          {
              Layout = Ear.Right,
              SubTestType = WideBandSubTestType.WBT,
              WideBandGraphOptions = new WideBandGraphOptions()
          };
          CtorHelper(new DelegateValueChooser<IWideBandGraphConfiguration>(init));
      }

      public WideBandGraphConfiguration(WideBandSubTestType reportComponentType)
      {
          // The raw argument is kept for the report property, while the shown sub-test is mapped:
          // UserTab becomes UserTab1, WBT and Absorbance stay, and any other value, null included,
          // becomes WBT.
          wbSubTestType = reportComponentType;
          var init = new Initializer
          {
              Layout = Ear.Right,
              WideBandGraphOptions = new WideBandGraphOptions()
          };
          if (Equals(wbSubTestType, WideBandSubTestType.UserTab))
          {
              init.SubTestType = WideBandSubTestType.UserTab1;
          }
          else if  (Equals(wbSubTestType, WideBandSubTestType.WBT))
          {
              init.SubTestType = WideBandSubTestType.WBT;
          }
          else if (Equals(wbSubTestType, WideBandSubTestType.Absorbance))
          {
              init.SubTestType = WideBandSubTestType.Absorbance;
          }
          else
          {
              //default to WBT
              init.SubTestType = WideBandSubTestType.WBT;
          }

          CtorHelper(new DelegateValueChooser<IWideBandGraphConfiguration>(init));
      }

      /// <summary>
      ///   Initializes a new instance of the <see cref="WideBandGraphConfiguration" /> class.
      /// </summary>
      /// <param name="other">The other.</param>
      public WideBandGraphConfiguration(WideBandGraphConfiguration other)
      {
          // The report sub-test type is rebuilt from SubTestType in SetupConfigurationItems, since
          // wbSubTestType stays null in this constructor.
          Initializer init = new Initializer
          {
              Layout = other.Layout,
              SubTestType = other.SubTestType,
              WideBandGraphOptions = new WideBandGraphOptions(other.WideBandGraphOptions)
          };
          CtorHelper(new DelegateValueChooser<IWideBandGraphConfiguration>(init));
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="WideBandGraphConfiguration" /> class.
      /// </summary>
      /// <param name="objectSource">The object source.</param>
      public WideBandGraphConfiguration(IObjectSource objectSource)
      {
          // Values come straight from the object source; no version is read here, and header and
          // report type are not among the chosen values.
          CtorHelper(new DeserializerValueChooser<IWideBandGraphConfiguration>(objectSource));
      }

      private void CtorHelper(IValueChooser<IWideBandGraphConfiguration> initialValueChooser)
      {
          propertyFactory = new PropertyFactory<WideBandGraphConfiguration>(OnPropertyChangedEvent);

          propertyFactory.CreateProperty<WideBandSubTestType>(WideBandSubTestTypePropertyName, out widebandSubTestTypeProperty, initialValueChooser.Choose(p => p.SubTestType));
          propertyFactory.CreateProperty<Ear>(WideBandGraphLayoutPropertyName, out layoutProperty, initialValueChooser.Choose(p => p.Layout));
          propertyFactory.CreateProperty<WideBandGraphOptions>(WideBandGraphOptionsPropertyName, out wideBandGraphOptionsProperty, initialValueChooser.ChooseSerializable(p => p.WideBandGraphOptions));
          // The header starts empty and is never chosen; the checks below overwrite it from
          // SubTestType, and a sub-test type matching none of them keeps the empty string.
          propertyFactory.CreateProperty<string>(HeaderPropertyName, out headerProperty, string.Empty);
          propertyFactory.CreateProperty<WideBandSubTestType>(WBReportSubTestTypePropertyName, out wbReportSubTestTypeProperty);
          // Only the report-type constructor reaches this assignment with a value.
          if(wbSubTestType != null) wbReportSubTestTypeProperty.Value = wbSubTestType;

          // Null values from the chooser fall back to the right ear and WBT before the header is
          // picked, so the header checks see a non-null sub-test type.
          if (Layout == null)
          {
              Layout = Ear.Right;
          }

          if (widebandSubTestTypeProperty.Value == null)
          {
              widebandSubTestTypeProperty.Value = WideBandSubTestType.WBT;
          }

          if (Equals(SubTestType, WideBandSubTestType.WBT))
          {
              Header = Resources.WBTPropertiesPhrase;
          }

          if (Equals(SubTestType, WideBandSubTestType.Absorbance))
          {
              Header = Resources.ABSPropertiesPhrase;
          }

          // All four user tabs share one header; for example, the report-type constructor given
          // UserTab stores UserTab1, which lands here.
          if (Equals(SubTestType, WideBandSubTestType.UserTab)
              || Equals(SubTestType, WideBandSubTestType.UserTab1)
              || Equals(SubTestType, WideBandSubTestType.UserTab2)
              || Equals(SubTestType, WideBandSubTestType.UserTab3))
          {
              Header = Resources.UserPropertiesPhrase;
          }

          if (SubTestType == null)
          {
              Header = Resources.WBTPropertiesPhrase;
          }

          SetupConfigurationItems();

          
        }

        /// <summary>
        /// A null report type with SubTestType WBT or Absorbance becomes WBT and offers only ear
        /// and graph options. A null one with any user tab, or UserTab from the start, becomes
        /// UserTab and adds a sub-test picker over the user tab tuples. A null one with any other
        /// sub-test stays null and the picker uses the report tuples. Any other non-null report
        /// type offers ear and graph options only.
        /// </summary>
        private void SetupConfigurationItems()
        {
            var layoutTypeMapper = new Mapper<Ear, string>(Ear.EarTuples);
            Mapper<WideBandSubTestType, string> subTestTypeMapper = null;
            if (wbReportSubTestTypeProperty.Value == null || Equals(wbReportSubTestTypeProperty.Value, WideBandSubTestType.UserTab))
            {
                if (wbReportSubTestTypeProperty.Value == null)
                {
                    if (Equals(SubTestType, WideBandSubTestType.WBT) || Equals(SubTestType, WideBandSubTestType.Absorbance))
                    {
                        wbReportSubTestTypeProperty.Value = WideBandSubTestType.WBT;
                        ConfigurationItems = new List<IConfigurationItem>
                        {
                            new EnumerationConfigurationItem<WideBandGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip,layoutTypeMapper),
                            new OptionsConfigurationItem<WideBandGraphConfiguration, WideBandGraphOptions>(this,
                                WideBandGraphOptions, Resources.GraphOptionsPhrase,
                                Resources.WideBandTympGraphOptionsToolTip)
                        };
                        // Returning here skips the three-item list below, which would otherwise
                        // add a sub-test picker for plain WBT or Absorbance.
                        return;
                    }
                    
                    if(Equals(SubTestType, WideBandSubTestType.UserTab) 
                    || Equals(SubTestType, WideBandSubTestType.UserTab1)
                    || Equals(SubTestType, WideBandSubTestType.UserTab2)
                    || Equals(SubTestType, WideBandSubTestType.UserTab3))
                    {
                        wbReportSubTestTypeProperty.Value = WideBandSubTestType.UserTab;
                    } else {
                      subTestTypeMapper = new Mapper<WideBandSubTestType, string>(WideBandSubTestType.ReportSubTestTypeTuples); 
                  }
                  
                }

                // By this point subTestTypeMapper is set on every path, since a null report type
                // either chose the report tuples above or was just set to UserTab.
                if (Equals(wbReportSubTestTypeProperty.Value, WideBandSubTestType.UserTab))
                {
                    subTestTypeMapper = new Mapper<WideBandSubTestType, string>(WideBandSubTestType.ReportUserSubTestTypeTuples);
                }

                // Example: the report-type constructor given UserTab leaves SubTestType UserTab1
                // and report type UserTab, giving ear, a picker over the user tabs, and graph
                // options.
                ConfigurationItems = new List<IConfigurationItem>
                {
                    new EnumerationConfigurationItem<WideBandGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip,layoutTypeMapper),
                    new EnumerationConfigurationItem<WideBandGraphConfiguration, WideBandSubTestType>(this, p => p.SubTestType, Resources.SubTestTypePhrase, Resources.SubTestTypeToolTip,subTestTypeMapper),
                    new OptionsConfigurationItem<WideBandGraphConfiguration, WideBandGraphOptions>(this,
                        WideBandGraphOptions, Resources.GraphOptionsPhrase,
                        Resources.WideBandTympGraphOptionsToolTip)
                };
                return;
            }

            if (Equals(wbReportSubTestTypeProperty.Value, WideBandSubTestType.WBT)
                || Equals(wbReportSubTestTypeProperty.Value, WideBandSubTestType.Absorbance))
            {
                ConfigurationItems = new List<IConfigurationItem>
                {
                    new EnumerationConfigurationItem<WideBandGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip,layoutTypeMapper),
                    new OptionsConfigurationItem<WideBandGraphConfiguration, WideBandGraphOptions>(this,
                        WideBandGraphOptions, Resources.GraphOptionsPhrase,
                        Resources.WideBandTympGraphOptionsToolTip)
                };
            }
            else
            {
                // Any other report type offers the same items as a WBT report.
                ConfigurationItems = new List<IConfigurationItem>
                {
                    new EnumerationConfigurationItem<WideBandGraphConfiguration, Ear>(this, p => p.Layout, Resources.EarPhrase, Resources.LayoutToolTip,layoutTypeMapper),
                    new OptionsConfigurationItem<WideBandGraphConfiguration, WideBandGraphOptions>(this,
                        WideBandGraphOptions, Resources.GraphOptionsPhrase,
                        Resources.WideBandTympGraphOptionsToolTip)
                };
            }
        }

        /// <summary>
        /// Assigned on every path of SetupConfigurationItems during construction, so Dispose can
        /// iterate it; the public setter lets callers replace the list.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; set; }

      /// <summary>
      ///   Gets the header.
      /// </summary>
      public string Header
      {
          get { return headerProperty.Value; }
          set { headerProperty.Value = value; }
      }

          /// <summary>
          ///   Gets or sets the layout.
          /// </summary>
          public Ear Layout
          {
              get { return layoutProperty.Value; }
              set { layoutProperty.Value = value; }
          }

      /// <summary>
      /// Gets or sets WideBand SubTest Type.
      /// </summary>
      public WideBandSubTestType SubTestType
      {
          get { return widebandSubTestTypeProperty.Value; }
          set { widebandSubTestTypeProperty.Value = value; }
      }

      /// <summary>
      /// Gets or Sets WideBand SubTest Type for Reports
      /// </summary>
      public WideBandSubTestType ReportSubTestType
      {
          // Not part of the Initializer; it is set only in CtorHelper, SetupConfigurationItems or
          // through this setter.
          get { return wbReportSubTestTypeProperty.Value; }
          set { wbReportSubTestTypeProperty.Value = value; }
      }

      public WideBandGraphOptions WideBandGraphOptions
      {
          get { return wideBandGraphOptionsProperty.Value; }
          set
          {
              wideBandGraphOptionsProperty.Value = value;
              // Unlike the other setters, this one also raises a change notification for the
              // options name explicitly after storing the value.
              RaisePropertyChangedEvent(WideBandGraphOptionsPropertyName);
          }
      }
      #region ICustomSerializable Members

      /// <summary>
      ///   Serializes the specified serializer.
      /// </summary>
      /// <param name="serializer">The serializer.</param>
      public virtual void Serialize(ISerializer serializer)
      {
          serializer.Name = Moniker;
          serializer.WriteVersion(VersionValue);
          // Name and version are written before the factory's properties.
          propertyFactory.Serialize(serializer);
      }

      #endregion

      #region IChanged Members

      /// <summary>
      /// Virtual so a derived configuration can extend change tracking; here the result comes from
      /// the factory alone.
      /// </summary>
      public virtual bool IsChanged()
      {
          return propertyFactory.IsChanged();
      }

      public virtual void ResetIsChanged()
      {
          propertyFactory.ResetIsChanged();
      }

      #endregion

      private static string GetPropertyName(
          Expression<Func<WideBandGraphConfiguration, object>> propertyExpression)
      {
          return TypeUtil.GetPropertyName(propertyExpression);
      }

      #region IDisposable Members

      /// <summary>
      /// Disposes the factory first and then each configuration item, and empties the list so a
      /// second call finds no items to dispose again.
      /// </summary>
      public virtual void Dispose()
      {
          propertyFactory.Dispose();
          ConfigurationItems.ForEach(item => item.Dispose());
          ConfigurationItems.Clear();
      }

      #endregion
  }
}
