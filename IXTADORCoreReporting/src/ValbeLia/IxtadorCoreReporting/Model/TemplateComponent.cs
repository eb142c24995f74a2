using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Effects;
using ValbeLia.IxtadorCoreReporting.Source;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Source.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Properties;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    /// <summary>
    /// A component of a report which takes input from a single DataSourceComponent,
    /// and performs some kind of meaningful rendering.
    /// </summary>
    /// <remarks>
    /// A component can live in one of two ways. A ReportComponent (the template component's parent, which does
    /// all the rendering), may live independently of a template in some other document, and the object will serialize and
    /// deserialize at that level after having gone thorough this wrapper class. When this happens, the parent "force set"s
    /// the component information, and everything works as expected; however, if an initializer is passed in to this object
    /// with the appropriate data for this class upon instantiation, this object will set all the.appropriate information.
    /// </remarks>
    public class TemplateComponent : NotifyPropertyChanged, ITemplateComponent, IPrincipalCollectionValue<TemplateComponent>, ICustomSerializable, ISerializable, IChanged
    {
        public static readonly string ReportComponentPropertyName = GetPropertyName(x => x.ReportComponent);
        public static readonly string ConfigurationPropertyName = GetPropertyName(x => x.Configuration);
        public static readonly string PositionPropertyName = GetPropertyName(x => x.Position);
        public static readonly string WidthPropertyName = GetPropertyName(x => x.Width);
        public static readonly string HeightPropertyName = GetPropertyName(x => x.Height);
        public static readonly string RotationAnglePropertyName = GetPropertyName(x => x.RotationAngle);
        public static readonly string ZIndexPropertyName = GetPropertyName(x => x.ZIndex);
        public static readonly string IsLockedPropertyName = GetPropertyName(x => x.IsLocked);
        public static readonly string DisplayBorderPropertyName = GetPropertyName(x => x.DisplayBorder);

        // Private Constants
        public const string Moniker = "TemplateComponent";
        private const string VersionValue = "1.0";

        // Factory
        private PropertyFactory<TemplateComponent> propertyFactory;

        // Values For Template Component
        private PrincipalHolder<IReportComponent> reportComponentHolder;
        private PrincipalHolder<TemplateComponentConfiguration> templateComponentConfigurationHolder;
        private PrincipalHolder<Page> pageHolder;

        // Required Serialized Properties
        private Property<Point> positionProperty;   // TemplateComponentProperties
        private Property<double> widthProperty;
        private Property<double> heightProperty;
        private Property<double> rotationAngleProperty;
        private Property<double> zIndexProperty;
        private Property<bool> isLockedProperty;
        private Property<bool> displayBorderProperty;

        // Non Serialized Properties
        private ITemplateComponentContainer container;


        /// <summary>
        /// Created from the "container" element of the .gsitemplate XML schema.
        /// </summary>
        public TemplateComponent(IReportComponent reportComponent, ITemplateConfiguration templateConfiguration, ITemplateComponentContainer container)
        {
            var initializer = new Dictionary<string, object>
            {
                { Moniker, this },
                { "TemplateContainer", container }
            };
            var valueChooser = new DelegateValueChooser<ITemplateComponent>(
                new Initializer
                {
                    ReportComponent = reportComponent,
                    Configuration = new TemplateComponentConfiguration(templateConfiguration, reportComponent.ReportComponentType),
                    Width = reportComponent.ReportComponentType.DefaultWidth,
                    Height = reportComponent.ReportComponentType.DefaultHeight,
                });
            CtorHelper(valueChooser, initializer);
        }

        
        /// <summary>
        /// Copy Constructor for Copy/Past in UI
        /// </summary>
        public TemplateComponent(TemplateComponent other)
        {
            var initializer = new Dictionary<string, object>
            {
                { Moniker, this },
                { "TemplateContainer", other.Container }
            };
            var valueChooser = new DelegateValueChooser<ITemplateComponent>(
                new Initializer
                {
                    ReportComponent = other.ReportComponent.ReportComponentType.CopyReportComponent(other.ReportComponent),
                    Configuration = new TemplateComponentConfiguration(other.Configuration),
                    Position = new Point(other.Position.X, other.Position.Y),
                    Width = other.Width,
                    Height = other.Height,
                    RotationAngle = other.RotationAngle,
                    ZIndex = other.ZIndex,
                    IsLocked = other.IsLocked,
                    DisplayBorder = other.DisplayBorder,
                });
            CtorHelper(valueChooser, initializer);
        }

        /// <summary>
        /// Default constructor for TemplateComponent De/Serialization.
        /// </summary>
        public TemplateComponent(IObjectSource objectSource, Dictionary<string, object> initializer) 
        {
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")), initializer);
        }

        /// <summary>
        /// Constructor for custom serialization
        /// </summary>
        public TemplateComponent(string serializedComponent, Dictionary<string, object> initializer)
        {
            // A null string returns before CtorHelper runs, leaving every holder, property and the
            // factory null; any later member access on such an instance throws.
            if (serializedComponent == null)
                return;
            
            // The XML is parsed here, so malformed input throws from XElement.Parse before any
            // field is set.
            CtorHelper(new DeserializerValueChooser<ITemplateComponent>(new ObjectSource(new XmlDeserializer(System.Xml.Linq.XElement.Parse(serializedComponent)), ReportingFactory.Instance.TemplateManager.ReportObjectFactory)), initializer);
        }

        /// <summary>
        /// This constructor is just meant as a "starting state" from which the TemplateComponent is deserialized
        /// INTO. When this constuctor is used, the ReportComponent and Configuration will not be set (unlike when
        /// the constructor is used to create a new TemplateComponent from a fresh ReportComponent/TemplateComponentConfiguration pair).
        /// This constructor is used for deserializing from a .gsitemplate in the Report Library.
        /// </summary>
        public TemplateComponent(IObjectSource objectSource)
        {
            // Only the Moniker entry is given, so no container or page is set and CanResize stays
            // false.
            var initializer = new Dictionary<string, object>
            {
                { Moniker, this },
            };
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")), initializer);
        }


        private void CtorHelper(IValueChooser<ITemplateComponent> initialValueChooser, Dictionary<string, object> initializer)
        {
            reportComponentHolder = new PrincipalHolder<IReportComponent>(
                initialValueChooser.ChooseSerializable(x => x.ReportComponent, TypeUtil.GetType(() => ReportComponent)).Invoke(ReportComponentPropertyName));
            templateComponentConfigurationHolder = new PrincipalHolder<TemplateComponentConfiguration>(
                initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration), initializer).Invoke(ConfigurationPropertyName));
            // UseDynamicLayout changes on the configuration are relayed as OnDynamicLayoutChanged;
            // Dispose removes this handler, so the two must stay paired.
            templateComponentConfigurationHolder.Add(p => p.UseDynamicLayout, OnUseDynamicLayoutChanged);
            // The report component shares the same configuration instance as this wrapper, so
            // changes made through either side are seen by both.
            reportComponentHolder.Principal.ComponentConfiguration = templateComponentConfigurationHolder.Principal;

            object tempObj;
            // "Page" is optional; when it is absent the page holder wraps null.
            initializer.TryGetValue("Page", out tempObj);
            pageHolder = new PrincipalHolder<Page>(tempObj as Page);

            // Create Properties
            propertyFactory = new PropertyFactory<TemplateComponent>(OnPropertyChangedEvent);
            // Each property takes its starting value from the chooser, either from the Initializer
            // built by a constructor or from deserialized data.
            propertyFactory.CreateProperty(PositionPropertyName, out positionProperty, initialValueChooser.Choose(x => x.Position));
            propertyFactory.CreateProperty(WidthPropertyName, out widthProperty, initialValueChooser.Choose(x => x.Width));
            propertyFactory.CreateProperty(HeightPropertyName, out heightProperty, initialValueChooser.Choose(x => x.Height));
            propertyFactory.CreateProperty(RotationAnglePropertyName, out rotationAngleProperty, initialValueChooser.Choose(x => x.RotationAngle));
            propertyFactory.CreateProperty(ZIndexPropertyName, out zIndexProperty, initialValueChooser.Choose(x => x.ZIndex));
            propertyFactory.CreateProperty(IsLockedPropertyName, out isLockedProperty, initialValueChooser.Choose(x => x.IsLocked));
            propertyFactory.CreateProperty(DisplayBorderPropertyName, out displayBorderProperty, initialValueChooser.Choose(x => x.DisplayBorder));

            // Only these two component types force RequiresOverflowLayout on; the match is on the
            // full type name as a string, so renaming or moving either type silently drops the
            // flag.
            if (reportComponentHolder.Principal.ReportComponentType.GetType().ToString().EqualsOneOf(
                "ValbeLia.ElreBex.Model.Components.ClinicalCommentsComponentType",
                "ValbeLia.ElreBex.Model.Components.SessionCommentsComponentType"))
            {
                templateComponentConfigurationHolder.Principal.RequiresOverflowLayout = true;
            }

            object obj;
            // "TemplateContainer" is optional; without it the container is null and CanResize is
            // false.
            initializer.TryGetValue("TemplateContainer", out obj);
            container = obj as ITemplateComponentContainer;
        }

        // IReportComponent

        public IReportComponent ReportComponent
        {
            get { return reportComponentHolder.Principal; }
            set { reportComponentHolder.Principal = value; }
        }


        // ITemplateComponent

        public TemplateComponentConfiguration Configuration
        {
            get { return templateComponentConfigurationHolder.Principal; }
            set { templateComponentConfigurationHolder.Principal = value; }
        }

        public ITemplateComponentContainer Container
        {
            get { return container; }
        }

        public Point Position
        {
            get { return positionProperty.Value; }
            set { positionProperty.Value = value; }
        }

        public double Width
        {
            get { return widthProperty.Value; }
            set { widthProperty.Value = value; }
        }

        public double Height
        {
            get { return heightProperty.Value; }
            set { heightProperty.Value = value; }
        }

        public double RotationAngle
        {
            get { return rotationAngleProperty.Value; }
            // The angle is reduced with the C# remainder, which keeps the sign: 370 becomes 10,
            // but -30 stays -30 and -390 becomes -30, so stored values range over (-360, 360).
            set { rotationAngleProperty.Value = value%360; }
        }

        public double ZIndex
        {
            get { return zIndexProperty.Value; }
            set { zIndexProperty.Value = value; }
        }

        public bool IsLocked
        {
            get { return isLockedProperty.Value; }
            set { isLockedProperty.Value = value; }
        }

        public bool DisplayBorder
        {
            get { return displayBorderProperty.Value; }
            set { displayBorderProperty.Value = value; }
        }

        public bool RequiresHeader
        {
            get
            {
                return ReportComponent.ReportComponentType.RequiresHeader;
            }
        }

        public bool RequiresLabels
        {
            get
            {
                return ReportComponent.ReportComponentType.RequiresLabels;
            }
        }

        public bool CanResize
        {
            // Resizing needs a container that allows it; a component with no container can never
            // resize.
            get { return (container != null && container.CanComponentsResize); }
        }

        // ISerializable
        public object Serialize()
        {
            var serializer = new XmlSerializer();
            Serialize(serializer);
            // The XML string returned here is the input the string constructor expects.
            return serializer.XElement.ToString();
        }

        /// <summary>
        /// This method serializes the IReportComponent fully (including report component) within the .ixtador database.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // The element name and version written here identify this object when the XML is read
            // back.
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);

            // The layout properties are written first, then the report component and configuration
            // as nested values.
            propertyFactory.Serialize(serializer);
            serializer.WriteValue(ReportComponentPropertyName, reportComponentHolder.Principal);
            serializer.WriteValue(ConfigurationPropertyName, templateComponentConfigurationHolder.Principal);
        }

        public void Save()
        {
            // Only the report component is saved; the layout properties of this wrapper are
            // written through Serialize.
            ReportComponent.Save();
        }

        public void Delete()
        {
            // Delete is passed on to the report component, which is then disposed, so this
            // instance should not be used afterwards.
            ReportComponent.Delete();
            ReportComponent.Dispose();
        }

        /// <summary>
        /// Verify that a given configuration is sensible. This is necessary since the UI checks for validity are not
        /// bullet proof against users who delete components and continue. The configuration history for components must
        /// be preserved even once a component is deleted, however, and these configurations can be invalid at any given time.
        /// </summary>
        public IEnumerable<ConfigurationError> VerifyConfiguration(TemplateComponentConfiguration configuration)
        {
            if (configuration.UseDynamicLayout)
            {
                // A container that is a Page takes precedence; the page passed in the initializer
                // under "Page" is only the fallback.
                Page page = container as Page ?? pageHolder.Principal;
                // With no page at all, dynamic layout is always reported as an error.
                if (page == null || !page.CanComponentUseDynamicLayout())
                {
                    return new List<ConfigurationError> { new ConfigurationError(Resources.CantUseDynamicLayoutError) };
                }
            }
            // Only the first failing check is returned; when both layouts are invalid, only the
            // dynamic layout error appears.
            if (configuration.UseOverflowLayout)
            {
                Page page = container as Page ?? pageHolder.Principal;
                if (page == null || !page.CanComponentUseOverflowLayout(this))
                {
                    return new List<ConfigurationError> { new ConfigurationError(Resources.CantUseOverflowError) };
                }
            }
            // An empty list, never null, means the configuration is acceptable.
            return new List<ConfigurationError>();
        }

        /// <summary>
        /// This class has its own more complicated IsChanged logic since it has a member, ReportComponent
        /// that manages its own save state. We have to check this as well as the properties in this class
        /// to see if the whole TemplateComponent is changed. Ditto for the two functions below.
        /// </summary>
        public bool IsChanged()
        {
            // The report component keeps its own change state, so the wrapper counts as changed if
            // either it or its own properties changed.
            return reportComponentHolder.Principal.IsChanged() || propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            // Only the report component name is routed to the report component; the configuration
            // name goes to the property factory, which holds only the seven layout properties.
            if (propertyName.Equals(ReportComponentPropertyName))
                return reportComponentHolder.Principal.IsChanged();
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            // Both sides are reset so IsChanged() reports false afterwards.
            reportComponentHolder.Principal.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        // IDisposable

        public void Dispose()
        {
            // This runs before the null checks below and is skipped when the holder does not exist.
            templateComponentConfigurationHolder?.Remove(p => p.UseDynamicLayout, OnUseDynamicLayoutChanged);
            if (templateComponentConfigurationHolder != null)
                templateComponentConfigurationHolder.Dispose();
            if (templateComponentConfigurationHolder?.Principal != null)
                templateComponentConfigurationHolder.Principal.Dispose();
            if (reportComponentHolder != null)
                reportComponentHolder.Dispose();
            // This reads ReportComponent after its holder has been disposed.
            if (reportComponentHolder != null)
                ReportComponent.Dispose();
            if (pageHolder != null)
                pageHolder.Dispose();
            container = null;
            propertyFactory?.Dispose();
        }

        // Event Handlers
        private void OnUseDynamicLayoutChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDynamicLayoutChanged?.Invoke(this);
        }

        // Event Handling
        public event Action<TemplateComponent> OnDynamicLayoutChanged;
        public event Action<TemplateComponent> OnDelete;

        // Helpers 
        private static string GetPropertyName(Expression<Func<TemplateComponent, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private static DeserializerValueChooser<ITemplateComponent> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITemplateComponent>(objectSource);
        }


        /// <summary>
        /// Initializer for new instances of this class. Intended to be used in DeserializerValueChooser and DelegateValueChooser.
        /// </summary>
        private class Initializer : ITemplateComponent
        {
            public IReportComponent ReportComponent { get; set; }
            public TemplateComponentConfiguration Configuration { get; set; }
            public Point Position { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public double RotationAngle { get; set; }
            public double ZIndex { get; set; }
            public bool IsLocked { get; set; }
            public bool DisplayBorder { get; set; }
            public void Dispose()
            {
                // Void
            }
        }
    }
}
