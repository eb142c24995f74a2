/*
 * Wraps a template container, such as the header or footer a page holds, for the view. Its
 * position, width, height and z-index are read and written through properties built on a
 * PrincipalHolder, and its components are mirrored as TemplateComponentViewModel objects. Changes
 * to the container's component collection, made directly or through AddComponent and
 * RemoveComponent, reach templateComponents through OnContainerTemplateElementsChanged, which also
 * refreshes the cached Size. Reset and resize-flag calls are passed on to the container.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateComponentContainerViewModel : ViewModel, IEndDesignMode
    {
        private readonly PrincipalHolder<TemplateContainer> templateContainerHolder;
        private readonly PrincipalProperty<TemplateContainer, Point> positionProperty;
        private readonly PrincipalProperty<TemplateContainer, double> widthProperty;
        private readonly PrincipalProperty<TemplateContainer, double> heightProperty;
        private readonly PrincipalProperty<TemplateContainer, double> zIndexProperty;
        private readonly ObservableCollection<TemplateComponentViewModel> templateComponents;
        private readonly PropertyFactory<TemplateComponentContainerViewModel, TemplateContainer> propertyFactory;
        private bool designMode;
        private readonly IDataProvider dataProvider;
        /// <summary>
        /// Cached size, refreshed only in the constructor and after each component collection
        /// change. Setting Width or Height does not update it by itself.
        /// </summary>
        private Size size;

        public TemplateComponentContainerViewModel(TemplateContainer templateContainer, bool designMode, IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            this.designMode = designMode;

            templateContainerHolder = new PrincipalHolder<TemplateContainer>(templateContainer);
            // Passes property changes of the container itself to this view model's change
            // notification. The same handler is also given to the property factory below.
            templateContainerHolder.PrincipalsPropertiesChanged += OnPropertyChangedEvent;
            
            propertyFactory = new PropertyFactory<TemplateComponentContainerViewModel, TemplateContainer>(templateContainerHolder, OnPropertyChangedEvent);
            propertyFactory.CreateProperty(p => p.Position, m => m.Position, out positionProperty);
            propertyFactory.CreateProperty(p => p.Width, m => m.Width, out widthProperty);
            propertyFactory.CreateProperty(p => p.Height, m => m.Height, out heightProperty);
            propertyFactory.CreateProperty(p => p.ZIndex, m => m.ZIndex, out zIndexProperty);

            // Existing components are wrapped before the subscription, so each gets one view
            // model. Unlike PageViewModel, no z-index is adjusted here.
            templateComponents = new ObservableCollection<TemplateComponentViewModel>(templateContainer.TemplateComponents.Select(tc =>
                new TemplateComponentViewModel(tc, designMode, dataProvider)));
            templateContainer.TemplateComponents.CollectionChanged += OnContainerTemplateElementsChanged;

            CalculateSize();
            // The flag starts false. Only SetFromRadDiagramResizingServiceValue or the public
            // setter change it afterwards.
            FromRadDiagramResizingService = false;
        }

        public ObservableCollection<TemplateComponentViewModel> TemplateComponents
        {
            get { return templateComponents; }
        }

        public Point Position
        {
            get
            {
                return positionProperty.Value;
            }
            set
            {
                positionProperty.Value = value;
            }
        }

        public double Width
        {
            get
            {
                return widthProperty.Value;
            }
            set
            {
                widthProperty.Value = value;
            }
        }

        /// <summary>
        /// Setting this property directly changes only the view model.
        /// SetFromRadDiagramResizingServiceValue also sets the same flag on the container.
        /// </summary>
        public bool FromRadDiagramResizingService { get; set; }

        public double Height
        {
            get
            {
                return heightProperty.Value;
            }
            set
            {
                heightProperty.Value = value;
            }
        }

        public double ZIndex
        {
            get
            {
                return zIndexProperty.Value;
            }
            set
            {
                zIndexProperty.Value = value;
            }
        }

        public Size Size { get { return size; } }

        public void SetFromRadDiagramResizingServiceValue(bool value)
        {
            FromRadDiagramResizingService = value;
            templateContainerHolder.Principal.FromRadDiagramResizingService = value;
        }

        public void ResetHeightProperty()
        {
            templateContainerHolder.Principal.ResetHeightProperty();
        }

        public void ResetIsChanged()
        {
            templateContainerHolder.Principal.ResetIsChanged();
        }

        /// <summary>
        /// Inflate a component on the Container.
        /// </summary>
        /// <param name="componentType">The component type</param>
        /// <param name="templateConfiguration">The template configuration for the new component.</param>
        /// <param name="componentLocation">The point the new component should be inflated at.</param>
        public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration,
            Point componentLocation)
        {
            templateContainerHolder.Principal.AddComponent(componentType, templateConfiguration, componentLocation);
        }

        /// <summary>
        /// The view model is listed before the container is told, so if the container raises an
        /// Add, ComponentDoesNotExist finds it and no duplicate is created.
        /// </summary>
        public void AddComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            templateComponents.Add(templateComponentViewModel);
            templateContainerHolder.Principal.AddComponent(templateComponentViewModel.TemplateComponent);
        }

        /// <summary>
        /// Has no presence check. An unknown view model is simply not found by Remove, and its
        /// component is still passed to the container's RemoveComponent.
        /// </summary>
        public void RemoveComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            templateComponents.Remove(templateComponentViewModel);
            templateContainerHolder.Principal.RemoveComponent(templateComponentViewModel.TemplateComponent);
        }

        /// <summary>
        /// Locks only the component view models currently listed. Nothing is locked on the
        /// container itself here.
        /// </summary>
        public void Lock()
        {
            foreach (var tc in TemplateComponents)
            {
                tc.Lock();
            }
        }

        /// <summary>
        /// Handles only Add and Remove, but every action, including Reset, Replace and Move, still
        /// ends with CalculateSize.
        /// </summary>
        private void OnContainerTemplateElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems)
                {
                    var newTemplateComponent = newItem as TemplateComponent;
                    if (ComponentDoesNotExist(newTemplateComponent))
                    {
                        templateComponents.Add(new TemplateComponentViewModel(newItem as TemplateComponent, designMode, dataProvider));
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems)
                {
                    // The matching view model is taken out of the list but not disposed here, and
                    // no z-indices are shifted.
                    var tcvm = templateComponents.SingleOrDefault(c => c.TemplateComponent == (oldItem as TemplateComponent));
                    if (tcvm != null)
                    {
                        templateComponents.Remove(tcvm);
                    }
                }
            }
            CalculateSize();
        }

        private bool ComponentDoesNotExist(TemplateComponent newTemplateComponent)
        {
            // Static object.Equals copes with a null item, and an empty list gives true.
            return templateComponents.All(component => !Equals(component.TemplateComponent, newTemplateComponent));
        }

        private void CalculateSize()
        {
            size = new Size(templateContainerHolder.Principal.Width, templateContainerHolder.Principal.Height);
        }

        public void EndDesignMode()
        {
            designMode = false;
            foreach (var templateComponentViewModel in templateComponents)
            {
                templateComponentViewModel.EndDesignMode();
            }
        }

        public override void Dispose()
        {
            // Unhooks the holder and the four properties before anything is disposed, so no late
            // change notification reaches disposed objects.
            templateContainerHolder.PrincipalsPropertiesChanged -= OnPropertyChangedEvent;
            positionProperty.PropertyChanged -= OnPropertyChangedEvent;
            widthProperty.PropertyChanged -= OnPropertyChangedEvent;
            heightProperty.PropertyChanged -= OnPropertyChangedEvent;
            zIndexProperty.PropertyChanged -= OnPropertyChangedEvent;

            // Reads the collection through the holder, so this has to run before
            // templateContainerHolder is disposed below.
            templateContainerHolder.Principal.TemplateComponents.CollectionChanged -= OnContainerTemplateElementsChanged;

            // Disposes every listed component view model, including those this container created
            // itself in the Add handler.
            foreach (var templateComponent in templateComponents)
            {
                templateComponent.Dispose();
            }

            templateComponents?.Clear();
            positionProperty?.Dispose();
            widthProperty?.Dispose();
            heightProperty?.Dispose();
            zIndexProperty?.Dispose();
            templateContainerHolder?.Dispose();
            propertyFactory.Dispose();
        }
    }
}
