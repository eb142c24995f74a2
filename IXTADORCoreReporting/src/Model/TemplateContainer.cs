using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    /// <summary>
    /// This implementation of <see cref="ITemplateContainer"/> is used to create
    /// a logical container with a collection of <see cref="TemplateComponent"/> that
    /// wrap an <see cref="IReportComponent"/>.
    /// </summary>
    public class TemplateContainer : NotifyPropertyChanged, ITemplateContainer, ITemplateComponentContainer, IDisposable, ICustomSerializable, ISerializable, IChanged
    {
        #region Constructor
        #region Overriding the base class
        #region Initializers

        /// <summary>
        /// Starting values for a container. Members left unset keep the language defaults: Position
        /// (0,0), and size and z order 0.
        /// </summary>
        private class Initializer : ITemplateContainer
        {
            public Point Position { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public double ZIndex { get; set; }
            public ObservableCollection<TemplateComponent> TemplateComponents { get; set; }
        }
        #endregion
        public const string VersionValue = "1.0";
        public const string Moniker = "TemplateContainer";

        /// <summary>
        /// Constructor used during the creation of a new template.
        /// </summary>
        /// <param name="moniker">moniker value to use.</param>
        public TemplateContainer(string moniker)
        {
            var initializer = new Initializer
            {
                TemplateComponents = new ObservableCollection<TemplateComponent>()
            };

            CtorHelper(new DelegateValueChooser<ITemplateContainer>(initializer), null);
        }

        /// <summary>
        /// Deep copy. Every component is cloned with the TemplateComponent copy constructor, so the
        /// copy's collection holds no component of the source.
        /// </summary>
        public TemplateContainer(TemplateContainer other)
        {
            var initializer = new Initializer
            {
                Position = new Point(other.Position.X, other.Position.Y),
                Width = other.Width,
                Height = other.Height,
                ZIndex = other.ZIndex,
                TemplateComponents = new ObservableCollection<TemplateComponent>(other.TemplateComponents.Select(tc => new TemplateComponent(tc)))
            };

            CtorHelper(new DelegateValueChooser<ITemplateContainer>(initializer), null);
        }

        public TemplateContainer(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")), null);
        }

        public TemplateContainer(IObjectSource objectSource, Dictionary<string, object> initializer)
        {
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")), initializer);
        }

        /// <summary>
        /// When a shared initializer dictionary is given, this container registers itself under
        /// Moniker, unless an entry is already there, so components read back can find their owner.
        /// A container registered first is never replaced.
        /// </summary>
        private void CtorHelper(IValueChooser<ITemplateContainer> initialValueChooser, Dictionary<string, object> initializer)
        {
            if (initializer != null && !initializer.ContainsKey(Moniker))
            {
                initializer.Add(Moniker, this);
            }

            propertyFactory = new SuiteCorePropertyFactory<TemplateContainer>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(PositionPropertyName, out positionProperty, initialValueChooser.Choose(x => x.Position));
            propertyFactory.CreateProperty(WidthPropertyName, out widthProperty, initialValueChooser.Choose(x => x.Width));
            propertyFactory.CreateProperty(HeightPropertyName, out heightProperty, initialValueChooser.Choose(x => x.Height));
            propertyFactory.CreateProperty(ZIndexPropertyName, out zIndexProperty, initialValueChooser.Choose(x => x.ZIndex));
            propertyFactory.CreateProperty(TemplateComponentsPropertyName, out templateComponentsProperty, initialValueChooser.ChooseCollection<ObservableCollection<TemplateComponent>, TemplateComponent>(x => x.TemplateComponents, initializer));

            // Snapshot of geometry at construction, taken after the properties are filled.
            // IsChanged compares against it to ignore snapping moves smaller than the tolerance.
            origHeight = this.Height;
            origWidth = this.Width;
            origXPosition = this.Position.X;
            origYPosition = this.Position.Y;
            origZIndex = this.ZIndex;

            this.FromRadDiagramResizingService = false;
        }
        #endregion
        #region Overriding from ITemplateContainer

        /// <summary>
        /// Gets and sets the positions of the container.
        /// </summary>
        public Point Position
        {
            get { return positionProperty.Value; }
            set { positionProperty.Value = value; }
        }
        public static readonly string PositionPropertyName = TypeUtil.GetPropertyName((TemplateContainer x) => x.Position);

        /// <summary>
        /// Gets and sets the width of the container.
        /// </summary>
        public double Width
        {
            get { return widthProperty.Value; }
            set { widthProperty.Value = value; }
        }
        public static readonly string WidthPropertyName = TypeUtil.GetPropertyName((TemplateContainer x) => x.Width);

        /// <summary>
        /// Gets and sets the height of the container.
        /// </summary>
        public double Height
        {
            get { return heightProperty.Value; }
            set { heightProperty.Value = value; }
        }
        public static readonly string HeightPropertyName = TypeUtil.GetPropertyName((TemplateContainer x) => x.Height);

        /// <summary>
        /// Gets and sets the z order of the container.
        /// </summary>
        public double ZIndex
        {
            get { return zIndexProperty.Value; }
            set { zIndexProperty.Value = value; }
        }
        public static readonly string ZIndexPropertyName = TypeUtil.GetPropertyName((TemplateContainer x) => x.ZIndex);

        /// <summary>
        /// Gets and sets the template components.
        /// </summary>
        public ObservableCollection<TemplateComponent> TemplateComponents
        {
            get { return templateComponentsProperty.Value; }
            set { templateComponentsProperty.Value = value; }
        }
        public string TemplateComponentsPropertyName = TypeUtil.GetPropertyName((TemplateContainer x) => x.TemplateComponents);
        #endregion
        #endregion
        #region Methods specific to this class

        /// <summary>
        /// Resets the IsChanged flag for the height to false.
        /// We need to be able to do this if the right edge of diagram item snaps to the right edge
        /// of another diagram item boundary or if the bottom edge of diagram item snaps to 
        /// the bottom edge of another diagram item boundary.
        /// </summary>
        public void ResetHeightProperty()
        {
            heightProperty.ResetIsChanged();
        }

        /// <summary>
        /// Adds a TemplateComponent to the container.  What is actually
        /// added is the appropriate <see cref="IReportComponent"/> that is
        /// created by the <see cref="IReportComponentType"/>.
        /// </summary>
        /// <param name="componentType">The component type that can create the resizable report
        /// component.</param>
        /// <param name="templateConfiguration">The <see cref="ITemplateConfiguration"/> to use for the property defaults.</param>
        /// <param name="componentLocation">The <see cref="Point"/> that represents the
        /// location to place the report.</param>
        public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation)
        {
            var reportComponent = componentType.CreateReportComponent();
            var templateComponent = new TemplateComponent(reportComponent, templateConfiguration, this)
                                    {
                                        Position = componentLocation
                                    };
            this.TemplateComponents.Add(templateComponent);
        }

        /// <summary>
        /// Adds a TemplateComponent to the container.
        /// </summary>
        /// <param name="templateComponent">The template component to add to the container.</param>
        public void AddComponent(TemplateComponent templateComponent)
        {
            TemplateComponents.Add(templateComponent);
        }

        private readonly List<TemplateComponent> deletedComponents = new List<TemplateComponent>();

        /// <summary>
        /// Removal is only recorded here. The component's own Delete runs at the next SaveChanges,
        /// and a removed component is also disposed on Dispose.
        /// </summary>
        public void RemoveComponent(TemplateComponent templateComponent)
        {
            deletedComponents.Add(templateComponent);
            TemplateComponents.Remove(templateComponent);
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            serializer.WriteVersion(VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Gets whether the report components can self size any of their elements.
        /// </summary>
        public bool CanComponentsResize
        {
            get
            {
                return true;
            }
        }

        #region IChanged Members

        /// <summary>
        /// A container counts as changed only if the property factory reports a change, and then
        /// either a component changed or the geometry moved by 0.01 or more. A height change counts
        /// only when FromRadDiagramResizingService is set, so height adjustments from snapping are
        /// ignored.
        /// </summary>
        public bool IsChanged()
        {
            if (!propertyFactory.IsChanged())
            {
                return false;
            }

            foreach (TemplateComponent tc in templateComponentsProperty.Value)
            {
                if (tc.IsChanged())
                {
                    return true;
                }
            }

            // For example, a width going from 100 to 100.004 stays unchanged, while 100.02 counts
            // as a change.
            const double tolerance = 0.01; // Compensates for snapping in RadDiagram.

            bool heightHasChanged = false;

            if (heightProperty.IsChanged() && this.FromRadDiagramResizingService)
            {
                heightHasChanged = true;
            }

            if (Math.Abs(positionProperty.Value.X - origXPosition) < tolerance && Math.Abs(positionProperty.Value.Y - origYPosition) < tolerance &&
                Math.Abs(widthProperty.Value - origWidth) < tolerance && heightHasChanged == false && Math.Abs(zIndexProperty.Value - origZIndex) < tolerance)
            {
                return false;
            }

            return true;
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
            origHeight = this.Height;
            origWidth = this.Width;
            origXPosition = this.Position.X;
            origYPosition = this.Position.Y;
            origZIndex = this.ZIndex;
        }

        /// <summary>
        /// Tells the model to save any changes.
        /// </summary>
        public void SaveChanges()
        {
            foreach (TemplateComponent templateComponent in deletedComponents)
            {
                // A component removed and then added back is still in use, so it is not deleted.
                if (!TemplateComponents.Contains(templateComponent))
                    templateComponent.Delete();
            }
            deletedComponents.Clear();

            foreach (var templateComponent in TemplateComponents)
            {
                templateComponent.Save();
                templateComponent.Configuration.ResetIsChanged();
            }
        }

        /// <summary>
        /// Tells the model to delete any of the reports.
        /// </summary>
        public void Delete()
        {
            foreach (var templateComponent in TemplateComponents)
            {
                templateComponent.Delete();
            }
        }
        #endregion
        #endregion
        #region Private Methods

        private static IValueChooser<ITemplateContainer> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITemplateContainer>(objectSource);
        }

        /// <summary>
        /// Dynamic layout is allowed only when the container holds exactly one component. A null or
        /// empty collection returns false.
        /// </summary>
        public bool CanComponentUseDynamicLayout()
        {
            return null != this.TemplateComponents
                && this.TemplateComponents.Count == 1;
        }

        #endregion

        private SuiteCorePropertyFactory<TemplateContainer> propertyFactory;

        /// <summary>
        /// Disposes the removed components that were never saved along with the live ones, then
        /// empties both lists.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            deletedComponents.ForEach(c => c.Dispose());
            deletedComponents.Clear();
            foreach (var tc in TemplateComponents)
            {
                tc.Dispose();
            }
            TemplateComponents.Clear();
        }

        public bool FromRadDiagramResizingService { get; set; }
 
        private PrincipalCollectionProperty<TemplateComponent> templateComponentsProperty;
        private Property<Point> positionProperty;
        private Property<double> widthProperty;
        private Property<double> heightProperty;
        private Property<double> zIndexProperty;

        private double origHeight;
        private double origWidth;
        private double origXPosition;
        private double origYPosition;
        private double origZIndex;
    }
}
