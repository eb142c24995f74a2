/*
 * Keeps a report page's template components and hands placement rules to one of three nested
 * layout strategies: fixed (free placement, resizable, unlocked), flow (one locked component
 * stretched between header and footer) and overflow (stretched and locked but resizable, one
 * overflow component per page). CtorHelper picks the starting strategy from the loaded components
 * and subscribes the page to each component's OnDynamicLayoutChanged. Adding components, toggling
 * a component's dynamic layout, or emptying the page replaces the strategy through the
 * PageLayoutStrategy setter. Removed components wait in deletedComponents until SaveChanges saves
 * the survivors and deletes the rest. Strategies the page creates are recorded in per-type lists
 * so Dispose can dispose them.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public class Page : NotifyPropertyChanged, IPage, IDisposable, ITemplateComponentContainer, IPrincipalCollectionValue<Page>, ICustomSerializable, ISerializable, IChanged
    {
        /// <summary>
        /// Strategy for a page whose single component fills the whole area between header and
        /// footer; it reports the page as locked and its components as not resizable.
        /// </summary>
        public class FlowPageLayoutStrategy : NotifyPropertyChanged, IPageLayoutStrategy, IDisposable
        {
            private Page page;

            public FlowPageLayoutStrategy(Page page)
            {
                this.page = page;
            }

            /// <summary>
            /// Used when a component switches to dynamic layout: the component is stretched at once
            /// through LoadLayout.
            /// </summary>
            public FlowPageLayoutStrategy(Page page, TemplateComponent templateComponent)
            {
                this.page = page;
                LoadLayout(templateComponent);
            }

            public bool IsLocked => true;
            public bool CanComponentsResize => false;

            /// <summary>
            /// Called by the page when a component toggles dynamic layout; the page stores whatever
            /// comes back as its new strategy. Switching dynamic layout off hands the component to
            /// a new fixed strategy, which moves it to its default spot; keeping it on re-stretches
            /// it and keeps this strategy.
            /// </summary>
            public IPageLayoutStrategy OnTemplateComponentDynamicLayoutChanged(TemplateComponent templateComponent)
            {
                if (!templateComponent.Configuration.UseDynamicLayout)
                    return new FixedPageLayoutStrategy(page, templateComponent);

                LoadLayout(templateComponent);
                return this;
            }

            /// <summary>
            /// Allowed only while the page holds exactly one component, so an empty page or one
            /// with two components returns false.
            /// </summary>
            public bool CanComponentUseDynamicLayout() => page.TemplateComponents.Count == 1;
            public bool CanComponentUseOverflowLayout(TemplateComponent component) => false;

            /// <summary>
            /// A flow page takes one component only; any further component is routed to a new page
            /// obtained from the template and added there instead.
            /// </summary>
            public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation)
            {
                if (page.TemplateComponents.Any())
                    page.template.AddPage().AddComponent(componentType, templateConfiguration, componentLocation);
                else
                {
                    var templateComponent = new TemplateComponent(componentType.CreateReportComponent(), templateConfiguration, page)
                        { Position = componentLocation };
                    // The page must hear about later dynamic-layout toggles so it can swap
                    // strategies; RemoveComponent and Dispose undo this subscription.
                    templateComponent.OnDynamicLayoutChanged += page.OnTemplateComponentDynamicLayoutChanged;
                    {
                        page.TemplateComponents.Add(templateComponent);
                    }
                }
            }

            /// <summary>
            /// Adds an existing component without creating one, subscribing the page to its layout
            /// changes like the other overload.
            /// </summary>
            public void AddComponent(TemplateComponent templateComponent)
            {
                templateComponent.OnDynamicLayoutChanged +=
                    page.OnTemplateComponentDynamicLayoutChanged;
                page.TemplateComponents.Add(templateComponent);
            }

            /// <summary>
            /// Fills the band under the header. Example: header at (0, 0) with height 100 and
            /// footer at Y 1000 gives position (0, 100), height 900, and the header's width.
            /// </summary>
            private void LoadLayout(TemplateComponent templateComponent)
            {
                templateComponent.Position = new Point(page.header.Position.X,
                    page.header.Position.Y + page.header.Height);
                templateComponent.Height = page.footer.Position.Y -
                                           (page.header.Position.Y + page.header.Height);
                templateComponent.Width = page.header.Width;
                templateComponent.IsLocked = true;
            }

            /// <summary>
            /// Unsubscribes the page from the components it still holds.
            /// </summary>
            public void Dispose()
            {
                foreach (var templateComponent in page.TemplateComponents)
                {
                    templateComponent.OnDynamicLayoutChanged -=
                        page.OnTemplateComponentDynamicLayoutChanged;
                }
            }
        }

        /// <summary>
        /// Strategy for freely placed components: the page is unlocked, components can be resized,
        /// and several components may share the page.
        /// </summary>
        public class FixedPageLayoutStrategy : NotifyPropertyChanged, IPageLayoutStrategy, IDisposable
        {
            private Page page;

            public FixedPageLayoutStrategy(Page page)
            {
                this.page = page;
            }

            /// <summary>
            /// Used when a component leaves dynamic layout; LoadLayout moves it back to a default
            /// spot and size.
            /// </summary>
            public FixedPageLayoutStrategy(Page page, TemplateComponent templateComponent)
            {
                this.page = page;
                LoadLayout(templateComponent);
            }

            public bool IsLocked => false;
            public bool CanComponentsResize => true;

            /// <summary>
            /// Mirror of the flow strategy's handler: turning dynamic layout on returns a new flow
            /// strategy that stretches the component, otherwise the component is reset and this
            /// strategy stays.
            /// </summary>
            public IPageLayoutStrategy OnTemplateComponentDynamicLayoutChanged(TemplateComponent templateComponent)
            {
                if (templateComponent.Configuration.UseDynamicLayout)
                    return new FlowPageLayoutStrategy(page, templateComponent);

                LoadLayout(templateComponent);
                return this;
            }

            public bool CanComponentUseDynamicLayout() => page.TemplateComponents.Count == 1;

            /// <summary>
            /// Only one component per page may use overflow layout. Example: with A (overflow) and
            /// B on the page, asking for A ignores A itself and returns true, asking for B finds A
            /// and returns false; with null, true only when no component uses overflow.
            /// </summary>
            public bool CanComponentUseOverflowLayout(TemplateComponent component)
            {
                return component != null
                    ? !page.TemplateComponents.Any(x => !Equals(x, component) && x.Configuration.UseOverflowLayout)
                    : !page.TemplateComponents.Any(x => x.Configuration.UseOverflowLayout);
            }

            /// <summary>
            /// Always adds to this page, at the given location.
            /// </summary>
            public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation)
            {
                var templateComponent = new TemplateComponent(componentType.CreateReportComponent(), templateConfiguration, page)
                    { Position = componentLocation };
                templateComponent.OnDynamicLayoutChanged += page.OnTemplateComponentDynamicLayoutChanged;
                {
                    page.TemplateComponents.Add(templateComponent);
                }
            }

            public void AddComponent(TemplateComponent templateComponent)
            {
                templateComponent.OnDynamicLayoutChanged +=
                    page.OnTemplateComponentDynamicLayoutChanged;
                page.TemplateComponents.Add(templateComponent);
            }

            /// <summary>
            /// Places the component 50 units right of the header's left edge and 50 below its
            /// bottom, with its type's default size. Example: header at (0, 0) with height 100
            /// gives position (50, 150).
            /// </summary>
            private void LoadLayout(TemplateComponent templateComponent)
            {
                templateComponent.Position = new Point(page.header.Position.X + 50,
                    page.header.Position.Y + page.header.Height + 50);
                templateComponent.Height = templateComponent.ReportComponent.ReportComponentType.DefaultHeight;
                templateComponent.Width = templateComponent.ReportComponent.ReportComponentType.DefaultWidth;
                templateComponent.IsLocked = false;
            }

            public void Dispose()
            {
                foreach (var templateComponent in page.TemplateComponents)
                {
                    templateComponent.OnDynamicLayoutChanged -=
                        page.OnTemplateComponentDynamicLayoutChanged;
                }
            }
        }

        /// <summary>
        /// Strategy for a page holding an overflow component: the page is locked but components can
        /// still be resized.
        /// </summary>
        public class OverflowPageLayoutStrategy : NotifyPropertyChanged, IPageLayoutStrategy, IDisposable
        {
            private Page page;

            public OverflowPageLayoutStrategy(Page page)
            {
                this.page = page;
            }

            public OverflowPageLayoutStrategy(Page page, TemplateComponent templateComponent)
            {
                this.page = page;
                LoadLayout(templateComponent);
            }

            public bool IsLocked => true;
            public bool CanComponentsResize => true;

            /// <summary>
            /// Same switching rule as the flow strategy: dynamic layout off hands the component to
            /// a new fixed strategy, on keeps this one and re-stretches it.
            /// </summary>
            public IPageLayoutStrategy OnTemplateComponentDynamicLayoutChanged(TemplateComponent templateComponent)
            {
                if (!templateComponent.Configuration.UseDynamicLayout)
                    return new FixedPageLayoutStrategy(page, templateComponent);

                LoadLayout(templateComponent);
                return this;
            }

            public bool CanComponentUseDynamicLayout() => page.TemplateComponents.Count == 1;

            public bool CanComponentUseOverflowLayout(TemplateComponent component)
            {
                return component != null
                    ? !page.TemplateComponents.Any(x => !Equals(x, component) && x.Configuration.UseOverflowLayout)
                    : !page.TemplateComponents.Any(x => x.Configuration.UseOverflowLayout);
            }

            /// <summary>
            /// A second overflow component is sent to a new page obtained from the template, since
            /// a page may carry only one; other components are added here.
            /// </summary>
            public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation)
            {
                if (componentType.UseOverflowLayout && page.HasOverflowComponent)
                    page.template.AddPage().AddComponent(componentType, templateConfiguration, componentLocation);
                else
                {
                    var templateComponent = new TemplateComponent(componentType.CreateReportComponent(), templateConfiguration, page)
                        { Position = componentLocation };
                    templateComponent.OnDynamicLayoutChanged += page.OnTemplateComponentDynamicLayoutChanged;
                    {
                        page.TemplateComponents.Add(templateComponent);
                    }
                }
            }

            public void AddComponent(TemplateComponent templateComponent)
            {
                templateComponent.OnDynamicLayoutChanged +=
                    page.OnTemplateComponentDynamicLayoutChanged;
                page.TemplateComponents.Add(templateComponent);
            }

            /// <summary>
            /// Same stretch between header and footer as the flow strategy.
            /// </summary>
            private void LoadLayout(TemplateComponent templateComponent)
            {
                templateComponent.Position = new Point(page.header.Position.X,
                    page.header.Position.Y + page.header.Height);
                templateComponent.Height = page.footer.Position.Y -
                                           (page.header.Position.Y + page.header.Height);
                templateComponent.Width = page.header.Width;
                templateComponent.IsLocked = true;
            }

            public void Dispose()
            {
                foreach (var templateComponent in page.TemplateComponents)
                {
                    templateComponent.OnDynamicLayoutChanged -=
                        page.OnTemplateComponentDynamicLayoutChanged;
                }
            }
        }

        /// <summary>
        /// Creates and tracks the page's properties; its change and serialization state drives
        /// IsChanged, ResetIsChanged and Serialize.
        /// </summary>
        private SuiteCorePropertyFactory<Page> propertyFactory;
        private PrincipalCollectionProperty<TemplateComponent> templateComponentsProperty;
        /// <summary>
        /// Header and footer are read from the initializer in CtorHelper and stay null when it has
        /// no entry for them; the stretching strategies measure against them.
        /// </summary>
        private TemplateContainer header;
        private TemplateContainer footer;
        /// <summary>
        /// Source of the extra pages the flow and overflow strategies create when a component
        /// cannot stay on this one.
        /// </summary>
        private Template template;

        /// <summary>
        /// Used both as the serialized name and as the initializer key that maps to this page.
        /// </summary>
        public const string Moniker = "Page";

        public const string VersionValue = "1.0";

        /// <summary>
        /// Property names are taken from the property expressions rather than written as literals.
        /// </summary>
        public static readonly string TemplateComponentsPropertyName =
            TypeUtil.GetPropertyName<Page>(x => x.TemplateComponents);

        public static readonly string CanComponentsResizePropertyName =
            TypeUtil.GetPropertyName<Page>(x => x.CanComponentsResize);

        /// <summary>
        /// Components removed since the last SaveChanges; they are deleted only when saving.
        /// </summary>
        private readonly List<TemplateComponent> deletedComponents = new List<TemplateComponent>();
        private Dictionary<string, object> initializer;
        /// <summary>
        /// Current strategy; read through by IsLocked, CanComponentsResize and the CanComponentUse
        /// methods, so it must be set before they are used.
        /// </summary>
        private IPageLayoutStrategy pageLayoutStrategy;

        public event Action<Page, int> MovePageEvent;

        public event Action<Page> DeletePageRequestEvent;

        public event Action<Page> OnDelete;

        /// <summary>
        /// Strategies created in CtorHelper, UpdatePageLayoutStrategy and RemoveComponent are kept
        /// here so Dispose can dispose them.
        /// </summary>
        private List<FlowPageLayoutStrategy> flowPageLayoutStrategyList = new List<FlowPageLayoutStrategy>();
        private List<OverflowPageLayoutStrategy> overflowPageLayoutStrategyList = new List<OverflowPageLayoutStrategy>();
        private List<FixedPageLayoutStrategy> fixedPageLayoutStrategyList = new List<FixedPageLayoutStrategy>();

        /// <summary>
        /// Minimal IPage that supplies the starting component collection to a DelegateValueChooser
        /// when the page is not read from an object source.
        /// </summary>
        private class Initializer : IPage
        {
            public ObservableCollection<TemplateComponent> TemplateComponents { get; set; }

            public void Dispose()
            { }
        }

        /// <summary>
        /// Starts with an empty component collection, so CtorHelper ends up with the fixed
        /// strategy.
        /// </summary>
        public Page(Dictionary<string, object> initializer)
        {
            var pageInitializer = new Initializer
            {
                TemplateComponents = new ObservableCollection<TemplateComponent>()
            };

            CtorHelper(new DelegateValueChooser<IPage>(pageInitializer), initializer);
        }

        /// <summary>
        /// Copies each component of the other page through the TemplateComponent copy constructor,
        /// so the two pages do not share component objects; a fresh initializer is created.
        /// </summary>
        public Page(Page other)
        {
            var pageInitializer = new Initializer
            {
                TemplateComponents =
                    new ObservableCollection<TemplateComponent>(
                        other.TemplateComponents.Select(tc => new TemplateComponent(tc)))
            };

            CtorHelper(new DelegateValueChooser<IPage>(pageInitializer), null);
        }

        public Page(Page other, Dictionary<string, object> initializer)
        {
            var pageInitializer = new Initializer
            {
                TemplateComponents =
                    new ObservableCollection<TemplateComponent>(
                        other.TemplateComponents.Select(tc => new TemplateComponent(tc)))
            };

            CtorHelper(new DelegateValueChooser<IPage>(pageInitializer), initializer);
        }

        /// <summary>
        /// Reads the component collection from the object source through a deserializing value
        /// chooser.
        /// </summary>
        public Page(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))),
                null);
        }

        public Page(IObjectSource objectSource, Dictionary<string, object> initializer)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))),
                initializer);
        }

        /// <summary>
        /// Shared construction path: sets up the initializer, the component property, header,
        /// footer, template and subscriptions, then picks the starting strategy.
        /// </summary>
        private void CtorHelper(IValueChooser<IPage> initialValueChooser, Dictionary<string, object> pageInitializer)
        {
            // The initializer is kept and later passed to components made by CopyComponent, so
            // this page is registered under its moniker and as the template container unless the
            // caller already supplied those keys.
            initializer = pageInitializer ?? new Dictionary<string, object>();
            if (!initializer.ContainsKey(Moniker))
                initializer.Add(Moniker, this);
            if (!initializer.ContainsKey("TemplateContainer"))
                initializer.Add("TemplateContainer", this);
            propertyFactory = new SuiteCorePropertyFactory<Page>(OnPropertyChangedEvent);

            // The value chooser decides where the starting collection comes from: the Initializer
            // object for new or copied pages, or the object source for loaded ones.
            propertyFactory.CreateProperty(TemplateComponentsPropertyName, out templateComponentsProperty,
                initialValueChooser.ChooseCollection(x => x.TemplateComponents, initializer));

            initializer.TryGetValue(Template.HeaderPropertyName, out var header);
            initializer.TryGetValue(Template.FooterPropertyName, out var footer);
            initializer.TryGetValue("Template", out var template);

            this.header = header as TemplateContainer;
            this.footer = footer as TemplateContainer;
            this.template = template as Template;

            // Every loaded component must notify the page, otherwise toggling its dynamic layout
            // would not swap the strategy.
            foreach (var templateComponent in TemplateComponents)
            {
                templateComponent.OnDynamicLayoutChanged +=
                    OnTemplateComponentDynamicLayoutChanged;
            }

            // Dynamic layout wins over overflow: a page with one dynamic and one overflow
            // component starts on the flow strategy; a page with neither, or no components, starts
            // fixed.
            if (TemplateComponents.Any(x => x.Configuration.UseDynamicLayout))
            {
                var flowPageLayoutStrategy = new FlowPageLayoutStrategy(this);
                flowPageLayoutStrategyList.Add(flowPageLayoutStrategy);
                PageLayoutStrategy = flowPageLayoutStrategy;
            }
            else if (TemplateComponents.Any(x => x.Configuration.UseOverflowLayout))
            {
                var pageLayoutStrategy = new OverflowPageLayoutStrategy(this);
                overflowPageLayoutStrategyList.Add(pageLayoutStrategy);
                PageLayoutStrategy = pageLayoutStrategy;
            }
            else
            {
                var pageLayoutStrategy = new FixedPageLayoutStrategy(this);
                fixedPageLayoutStrategyList.Add(pageLayoutStrategy);
                PageLayoutStrategy = pageLayoutStrategy;
            }
        }

        /// <summary>
        /// Replacing the collection unsubscribes, disposes and clears the old components; assigning
        /// the same collection instance returns early and leaves them alone.
        /// </summary>
        public ObservableCollection<TemplateComponent> TemplateComponents
        {
            get => templateComponentsProperty.Value;
            set
            {
                var oldValue = templateComponentsProperty.Value;
                templateComponentsProperty.Value = value;

                if (Equals(oldValue, value))
                    return;

                foreach (var templateComponent in oldValue)
                {
                    templateComponent.OnDynamicLayoutChanged -=
                        OnTemplateComponentDynamicLayoutChanged;
                    templateComponent.Dispose();
                }

                // Clearing the old collection only after every component is disposed keeps the
                // loop above from iterating a changing collection.
                oldValue.Clear();
            }
        }

        public bool IsLocked => pageLayoutStrategy.IsLocked;

        public bool IsChanged()
        {
            return (propertyFactory.IsChanged());
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Setting the strategy raises a change for CanComponentsResize, because that property
        /// reads through the current strategy.
        /// </summary>
        public IPageLayoutStrategy PageLayoutStrategy
        {
            get => pageLayoutStrategy;
            private set
            {
                pageLayoutStrategy = value;
                RaisePropertyChangedEvent(CanComponentsResizePropertyName);
            }
        }

        public bool CanComponentsResize => pageLayoutStrategy.CanComponentsResize;

        /// <summary>
        /// True when any component on the page uses overflow layout; the overflow strategy uses it
        /// to route a second overflow component to a new page.
        /// </summary>
        public bool HasOverflowComponent =>
            TemplateComponents.Any(x => x.Configuration.UseOverflowLayout);

        #region Serialization

        /// <summary>
        /// Writes the moniker and version before the properties, which include the component
        /// collection.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);

            propertyFactory.Serialize(serializer);
        }

        #endregion

        /// <summary>
        /// The strategy may be replaced first so the new strategy decides where the component goes;
        /// for example a flow strategy sends it to a new page when this page is not empty.
        /// </summary>
        public void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation)
        {
            UpdatePageLayoutStrategy(componentType);
            pageLayoutStrategy.AddComponent(componentType, templateConfiguration, componentLocation);
        }

        /// <summary>
        /// The same flow as the other overload, but the switch is driven by the component's
        /// configuration.
        /// </summary>
        public void AddComponent(TemplateComponent templateComponent)
        {
            UpdatePageLayoutStrategy(templateComponent.Configuration);
            pageLayoutStrategy.AddComponent(templateComponent);
        }

        /// <summary>
        /// A null type or a page already on the fixed strategy leaves the strategy unchanged.
        /// Otherwise dynamic layout takes priority: a page on the overflow strategy that receives a
        /// dynamic type moves to flow, and a page on flow that receives an overflow type moves to
        /// overflow.
        /// </summary>
        private void UpdatePageLayoutStrategy(IReportComponentType componentType)
        {
            if(componentType == null || pageLayoutStrategy is FixedPageLayoutStrategy)
                return;

            if (componentType.UseDynamicLayout && !(pageLayoutStrategy is FlowPageLayoutStrategy))
            {
                var flowPageLayoutStrategy = new FlowPageLayoutStrategy(this);
                flowPageLayoutStrategyList.Add(flowPageLayoutStrategy);
                PageLayoutStrategy = flowPageLayoutStrategy;

            }
            else if (componentType.UseOverflowLayout && !(pageLayoutStrategy is OverflowPageLayoutStrategy))
            {
                var pageLayoutStrategy = new OverflowPageLayoutStrategy(this);
                overflowPageLayoutStrategyList.Add(pageLayoutStrategy);
                PageLayoutStrategy = pageLayoutStrategy;
            }
        }

        /// <summary>
        /// Same rules as the type-based overload, driven by the configuration's
        /// RequiresDynamicLayout and RequiresOverflowLayout instead.
        /// </summary>
        public void UpdatePageLayoutStrategy(TemplateComponentConfiguration templateComponentConfiguration)
        {
            if (templateComponentConfiguration == null || pageLayoutStrategy is FixedPageLayoutStrategy)
                return;

            if (templateComponentConfiguration.RequiresDynamicLayout && !(pageLayoutStrategy is FlowPageLayoutStrategy))
            {
                var flowPageLayoutStrategy = new FlowPageLayoutStrategy(this);
                flowPageLayoutStrategyList.Add(flowPageLayoutStrategy);
                PageLayoutStrategy = flowPageLayoutStrategy;

            }
            else if (templateComponentConfiguration.RequiresOverflowLayout && !(pageLayoutStrategy is OverflowPageLayoutStrategy))
            {
                var pageLayoutStrategy = new OverflowPageLayoutStrategy(this);
                overflowPageLayoutStrategyList.Add(pageLayoutStrategy);
                PageLayoutStrategy = pageLayoutStrategy;
            }
        }

        /// <summary>
        /// Rebuilds a component from its serialized form with this page's initializer, so the copy
        /// can look up this page under its registered keys; returns null for null input and does
        /// not add the copy to the page.
        /// </summary>
        public TemplateComponent CopyComponent(string serializedComponent)
        {
            return serializedComponent != null
                ? new TemplateComponent(serializedComponent, initializer)
                : null;
        }

        /// <summary>
        /// The component is unsubscribed and queued for deletion rather than deleted, so
        /// SaveChanges can still keep it if it is added back before saving.
        /// </summary>
        public void RemoveComponent(TemplateComponent templateComponent)
        {
            templateComponent.OnDynamicLayoutChanged -= OnTemplateComponentDynamicLayoutChanged;

            deletedComponents.Add(templateComponent);
            TemplateComponents.Remove(templateComponent);

            // Once the last component is gone, a page on the flow or overflow strategy falls back
            // to a new fixed strategy.
            if (templateComponentsProperty.Value.Count == 0 && PageLayoutStrategy.GetType() != typeof(FixedPageLayoutStrategy))
            {
                var pageLayoutStrategy = new FixedPageLayoutStrategy(this);
                fixedPageLayoutStrategyList.Add(pageLayoutStrategy);
                PageLayoutStrategy = pageLayoutStrategy;
            }
        }

        public bool CanComponentUseDynamicLayout()
        {
            return pageLayoutStrategy.CanComponentUseDynamicLayout();
        }

        public bool CanComponentUseOverflowLayout(TemplateComponent component)
        {
            return pageLayoutStrategy.CanComponentUseOverflowLayout(component);
        }

        /// <summary>
        /// Handler subscribed to every component; the current strategy either returns itself or a
        /// replacement, and the setter stores the result.
        /// </summary>
        private void OnTemplateComponentDynamicLayoutChanged(TemplateComponent templateComponent)
        {
            PageLayoutStrategy = PageLayoutStrategy.OnTemplateComponentDynamicLayoutChanged(templateComponent);
        }

        /// <summary>
        /// Saves every component still on the page and resets its configuration's change flag, then
        /// deletes and disposes the queued components.
        /// </summary>
        public void SaveChanges()
        {
            foreach (var templateComponent in TemplateComponents)
            {
                // A component removed and then re-added would sit in both collections, so it is
                // taken out of the deletion queue here.
                if (deletedComponents.Contains(templateComponent))
                    deletedComponents.Remove(templateComponent);

                templateComponent.Save();
                templateComponent.Configuration.ResetIsChanged();
            }

            foreach (var deletedComponent in deletedComponents)
            {
                // A queued component still held by the header or footer is left alone; a missing
                // header or footer counts as not holding it.
                if ((header == null || !header.TemplateComponents.Contains(deletedComponent)) &&
                    (footer == null || !footer.TemplateComponents.Contains(deletedComponent)))
                {
                    deletedComponent.Delete();
                    deletedComponent.Dispose();
                }
            }

            // The queue is emptied even for skipped components, so each removal is acted on at
            // most once.
            deletedComponents.Clear();
        }

        /// <summary>
        /// Unsubscribes from and deletes every component but leaves them in the collection and
        /// undisposed.
        /// </summary>
        public void Delete()
        {
            foreach (var templateComponent in TemplateComponents)
            {
                templateComponent.OnDynamicLayoutChanged -= OnTemplateComponentDynamicLayoutChanged;
                templateComponent.Delete();
            }
        }

        /// <summary>
        /// Raises a request for someone else to delete the page; nothing happens without a
        /// subscriber.
        /// </summary>
        public void OnDeletePage()
        {
            DeletePageRequestEvent?.Invoke(this);
        }

        /// <summary>
        /// Raises OnDelete with this page; nothing happens without a subscriber.
        /// </summary>
        public void DeletePage()
        {
            OnDelete?.Invoke(this);
        }

        /// <summary>
        /// Passes the requested page number to MovePageEvent subscribers; the page does not reorder
        /// itself.
        /// </summary>
        public void MovePage(int newPageNumber)
        {
            MovePageEvent?.Invoke(this, newPageNumber);
        }

        /// <summary>
        /// Tears the page down in order: property factory, live components, queued components,
        /// initializer, header and footer, then every recorded strategy and finally the current
        /// one.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            foreach (var templateComponent in TemplateComponents)
            {
                templateComponent.OnDynamicLayoutChanged -= OnTemplateComponentDynamicLayoutChanged;
                templateComponent.Dispose();
            }

            TemplateComponents.Clear();

            deletedComponents.ForEach(c => c.Dispose());
            deletedComponents.Clear();

            initializer.Clear();

            header?.Dispose();
            footer?.Dispose();

            foreach (var pageLayout in flowPageLayoutStrategyList)
            {
                pageLayout?.Dispose();
            }
            flowPageLayoutStrategyList.Clear();

            foreach (var pageLayout in overflowPageLayoutStrategyList)
            {
                pageLayout?.Dispose();
            }
            overflowPageLayoutStrategyList.Clear();

            foreach (var pageLayout in fixedPageLayoutStrategyList)
            {
                pageLayout?.Dispose();
            }
            fixedPageLayoutStrategyList.Clear();

            // The current strategy is set to null last, and the setter raises a
            // CanComponentsResize change.
            PageLayoutStrategy?.Dispose();
            PageLayoutStrategy = null;

            template = null;
        }

        /// <summary>
        /// Wraps the object source so the component collection is deserialized from it in
        /// CtorHelper.
        /// </summary>
        private static DeserializerValueChooser<IPage> CreateValueChooser(
            IObjectSource objectSource)
        {
            return new DeserializerValueChooser<IPage>(objectSource);
        }
    }
}
