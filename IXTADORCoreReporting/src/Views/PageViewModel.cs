/*
 * Wraps one report page for the view. It keeps an observable list of TemplateComponentViewModel
 * objects in step with the page's own TemplateComponents collection, holds the header and footer
 * container view models it is given, and exposes lock, delete, move and select actions. Changes
 * can arrive through the AddComponent and RemoveComponent methods here, which update both lists,
 * or directly on the page. In the second case OnPageTemplateElementsChanged creates or removes
 * view models to match. New components are stacked on top by z-index, and removals close the gap
 * in the stacking order.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCore.Framework.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class PageViewModel : ViewModel, IEndDesignMode
    {
        private readonly ObservableCollection<TemplateComponentViewModel> templateComponents;
        /// <summary>
        /// Not readonly because EndDesignMode clears it. Its current value is passed to every
        /// component view model created later, so components added after EndDesignMode start
        /// outside design mode.
        /// </summary>
        private bool designMode;
        private readonly IDataProvider dataProvider;
        private readonly TemplateComponentContainerViewModel headerViewModel;
        private readonly TemplateComponentContainerViewModel footerViewModel;
        private readonly IReportConfiguration configuration;
        private readonly PrincipalHolder<Page> pageHolder;
        private readonly PrincipalProperty<Page, bool> isLockedProperty;
        private readonly PropertyFactory<PageViewModel, Page> propertyFactory;
        /// <summary>
        /// Kept alongside pageHolder so Dispose can unhook the collection handler from the same
        /// page object it was hooked to in the constructor.
        /// </summary>
        private readonly Page page;

        public PageViewModel(Page page, TemplateComponentContainerViewModel headerViewModel, TemplateComponentContainerViewModel footerViewModel, IReportConfiguration configuration, bool designMode, IDataProvider dataProvider)
        {
            this.configuration = configuration;
            this.footerViewModel = footerViewModel;
            this.headerViewModel = headerViewModel;
            this.dataProvider = dataProvider;
            this.designMode = designMode;
            this.page = page;

            pageHolder = new PrincipalHolder<Page>(page);
            propertyFactory = new PropertyFactory<PageViewModel, Page>(pageHolder, OnPropertyChangedEvent);
            // The property created here backs the read-only IsLocked below. It is the only page
            // property set up through the factory.
            propertyFactory.CreateProperty(p => p.IsLocked, m => m.IsLocked, out isLockedProperty);
            DeletePageCommand = new DelegateCommand(OnDeletePageCommand);

            // Existing components are wrapped before the subscription below, so each gets exactly
            // one view model and none of them goes through MoveComponentToTop.
            templateComponents = new ObservableCollection<TemplateComponentViewModel>(page.TemplateComponents.Select(tc =>
                            new TemplateComponentViewModel(tc, designMode, dataProvider)));
            // From here on, every Add or Remove on the page's collection is mirrored into
            // templateComponents until Dispose removes this subscription.
            page.TemplateComponents.CollectionChanged += OnPageTemplateElementsChanged;
        }

        public event Action<PageViewModel> RequestSelection;

        public bool IsLocked { get { return isLockedProperty.Value; } }

        public DelegateCommand DeletePageCommand { get; set; }

        public ObservableCollection<TemplateComponentViewModel> TemplateComponents { get { return templateComponents; } }

        public TemplateComponentContainerViewModel Header { get { return headerViewModel; } }

        public TemplateComponentContainerViewModel Footer { get { return footerViewModel; } }

        public Page Page { get { return pageHolder.Principal; } }

        /// <summary>
        /// Returns a fixed height: A4 gets the first value and every other paper size falls through
        /// to the second.
        /// </summary>
        public double PageHeight
        {
            get
            {
                if (configuration.PaperSize == PaperSize.A4)
                {
                    return 1123.1999999999998;
                }
                return 1056;
            }
        }

        /// <summary>
        /// Uses the same paper size choice as PageHeight: A4 or any other size.
        /// </summary>
        public double PageWidth
        {
            get
            {
                if (configuration.PaperSize == PaperSize.A4)
                {
                    return 796.8000000000001;
                }
                return 816;
            }
        }

        /// <summary>
        /// Inflate a component on the Page.
        /// </summary>
        /// <param name="componentType">The component type</param>
        /// <param name="templateConfiguration">The template configuration for the new component.</param>
        /// <param name="componentLocation">The point the new component should be inflated at.</param>
        public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration,
            Point componentLocation)
        {
            pageHolder.Principal.AddComponent(componentType, templateConfiguration, componentLocation);
        }

        public void AddComponent(TemplateComponent component)
        {
            pageHolder.Principal.AddComponent(component);
        }

        /// <summary>
        /// A null string returns null without asking the page. Any other string is handed to the
        /// page's CopyComponent, whose result is returned.
        /// </summary>
        public TemplateComponent CopyComponent(string serializedComponent)
        {
            return serializedComponent != null ? pageHolder.Principal.CopyComponent(serializedComponent) : null;
        }

        /// <summary>
        /// The view model is listed before the page is told. If the page then raises an Add on its
        /// collection, the handler finds this view model already present and creates no second one,
        /// and MoveComponentToTop is not applied to this component.
        /// </summary>
        public void AddComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            templateComponents.Add(templateComponentViewModel);
            pageHolder.Principal.AddComponent(templateComponentViewModel.TemplateComponent);
        }

        /// <summary>
        /// The Contains check makes removing an unknown view model a no-op. Because the view model
        /// leaves the list before the page's Remove, a resulting Remove event finds no match, so
        /// the handler's reordering and Dispose are not run for it.
        /// </summary>
        public void RemoveComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            if (TemplateComponents.Contains(templateComponentViewModel))
            {
                templateComponents.Remove(templateComponentViewModel);
                pageHolder.Principal.RemoveComponent(templateComponentViewModel.TemplateComponent);
            }
        }

        public void MovePage(int newPageNumber)
        {
            Page.MovePage(newPageNumber);
        }

        public void SelectPage()
        {
            // Raises RequestSelection with this page. With no subscribers nothing happens.
            RequestSelection?.Invoke(this);
        }

        /// <summary>
        /// Lock and freeze the current view model
        /// </summary>
        public void Lock()
        {
            // Locks header and footer first, then each component view model currently listed.
            // Components added afterwards are not locked by this call.
            headerViewModel.Lock();
            footerViewModel.Lock();
            foreach (var tc in TemplateComponents)
            {
                tc.Lock();
            }
        }

        private void OnDeletePageCommand()
        {
            pageHolder.Principal.OnDeletePage();
        }

        /// <summary>
        /// Only Add and Remove are handled. Reset, Replace and Move leave the view list unchanged.
        /// Items that are not a TemplateComponent become null through the as cast.
        /// </summary>
        private void OnPageTemplateElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems)
                {
                    var newTemplateComponent = newItem as TemplateComponent;

                    // Skips components that already have a view model, such as those added through
                    // AddComponent(TemplateComponentViewModel). SingleOrDefault throws if two view
                    // models wrap the same component.
                    if (templateComponents.SingleOrDefault(tc => tc.TemplateComponent == newTemplateComponent) == null)
                    {
                        newTemplateComponent = MoveComponentToTop(newTemplateComponent);
                        templateComponents.Add(new TemplateComponentViewModel(newTemplateComponent, designMode, dataProvider));
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems)
                {
                    var tcvm = templateComponents.SingleOrDefault(c => c.TemplateComponent == (oldItem as TemplateComponent));
                    if (tcvm != null)
                    {
                        // The gap is closed while the removed view model is still listed. Its own
                        // z-index equals the threshold, so it is not shifted. It is then removed
                        // and disposed.
                        ReorderComponents(templateComponents, tcvm.ZIndex);
                        templateComponents.Remove(tcvm);
                        tcvm.Dispose();
                    }
                }
            }
        }

        private TemplateComponent MoveComponentToTop(TemplateComponent newTemplateComponent)
        {
            //we have a new component, when a new component is added without setting its zIndex in a method 
            //it get the Zindex of 0.0d
            //we will find the maxZindex now in the page and add it, which means adding to top.
            if (newTemplateComponent.ZIndex > 0.0d)
            {
                return newTemplateComponent;
            }
            // With no other components there is no maximum to take, so the z-index is raised by
            // one, from 0 to 1.
            if (!templateComponents.Any())
            {
                newTemplateComponent.ZIndex = newTemplateComponent.ZIndex + 1;
                return newTemplateComponent;
            }
            // Example: existing z-indices 1, 2 and 3 give maxZIndex 4, so a new component at 0 is
            // raised step by step to 4.
            var maxZIndex = templateComponents.Max(shape => shape.ZIndex) + 1;
            while (newTemplateComponent.ZIndex < maxZIndex)
            {
                newTemplateComponent.ZIndex = newTemplateComponent.ZIndex + 1;
            }
            return newTemplateComponent;
        }

        /// <summary>
        /// Shifts every component above the given z-index down by one. Example: with z-indices 1,
        /// 2, 3 and 4 and zIndex 2, the 3 and 4 become 2 and 3, while the 1 and the 2 stay.
        /// </summary>
        private static void ReorderComponents(IReadOnlyCollection<TemplateComponentViewModel> pageComponents, double zIndex)
        {
            if (!pageComponents.Any())
            {
                return;
            }
            foreach (var shape in pageComponents)
            {
                if (shape.ZIndex > zIndex)
                {
                    shape.ZIndex = shape.ZIndex - 1;
                }
            }
        }

        /// <summary>
        /// Turns off design mode for this page and each current component view model. Header and
        /// footer are not touched here.
        /// </summary>
        public void EndDesignMode()
        {
            designMode = false;
            foreach (var templateComponentViewModel in TemplateComponents)
            {
                templateComponentViewModel.EndDesignMode();
            }
        }

        public override void Dispose()
        {
            // Unhooks first, so page changes during or after disposal no longer create or dispose
            // view models.
            page.TemplateComponents.CollectionChanged -= OnPageTemplateElementsChanged;

            if (templateComponents != null && templateComponents.Count > 0)
            {
                foreach (var x in TemplateComponents)
                {
                    x?.Dispose();
                }
                TemplateComponents.Clear();
            }
            // The header and footer passed into the constructor are disposed here too, so the
            // caller must not dispose or reuse them after this page.
            headerViewModel?.Dispose();
            footerViewModel?.Dispose();
            pageHolder?.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
