/*
 * Presents a report Template as a set of pages with a current page and a 1-based page number that
 * drives first, previous, next and last navigation. Each model page gets a PageViewModel, and all
 * of them share one header and one footer container. PagesOnCollectionChanged mirrors adds,
 * removes and moves in the model's Pages into the view-model list. It skips changes while
 * ignoreUpdates is set, during AddComponent, which builds its new page view model itself. A page
 * raises RequestSelection to become current. Components are added, copied or removed on the
 * current page.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Services;
using System;
using System.Collections.ObjectModel;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateViewModel : ViewModel, IChanged, IEndDesignMode
    {
        private readonly PrincipalHolder<Model.Template> templateHolder;
        private readonly PrincipalProperty<Model.Template, string> templateNameProperty;

        /// <summary>
        /// Created once and passed to every PageViewModel, so all pages share the same header and
        /// footer instances.
        /// </summary>
        private readonly TemplateComponentContainerViewModel header;
        private readonly TemplateComponentContainerViewModel footer;

        /// <summary>
        /// Page view models in display order; navigation indexes into this list with
        /// currentPageNumber minus one.
        /// </summary>
        private readonly ObservableCollection<PageViewModel> pages;

        private PageViewModel currentPage;

        /// <summary>
        /// The 1-based number of the current page. totalPages counts the page view models and is
        /// kept in step by the code that adds or removes them.
        /// </summary>
        private int currentPageNumber;
        private int totalPages;

        private readonly bool designMode;
        private readonly IDataProvider dataProvider;
        private readonly IReportConfiguration configuration;
        private readonly ITemplateDialogService templateDialogService;
        /// <summary>
        /// Set only around Model.Template.AddPage in AddComponent. This makes
        /// PagesOnCollectionChanged skip the page that AddComponent wraps itself, so no second view
        /// model is created for it.
        /// </summary>
        private bool ignoreUpdates;
        private PropertyFactory<TemplateViewModel, Model.Template> propertyFactory;

        public TemplateViewModel(ITemplate template, bool designMode, IDataProvider dataProvider, 
            IReportConfiguration configuration, ITemplateDialogService templateDialogService)
        {
            this.templateDialogService = templateDialogService;
            this.configuration = configuration;
            this.designMode = designMode;
            this.dataProvider = dataProvider;
            // The constructor reads Header, Footer and Pages through this cast principal, so
            // template is expected to be a Model.Template.
            this.templateHolder = new PrincipalHolder<Model.Template>(template as Model.Template);
            this.propertyFactory = new PropertyFactory<TemplateViewModel, Model.Template>(templateHolder, OnPropertyChangedEvent);
            // Pairs the model's Name with this view model's TemplateName; the TemplateName setter
            // writes through it.
            this.propertyFactory.CreateProperty<string>(p => p.Name, m => m.TemplateName, out this.templateNameProperty);

            this.header = new TemplateComponentContainerViewModel(templateHolder.Principal.Header, designMode, dataProvider);
            this.footer = new TemplateComponentContainerViewModel(templateHolder.Principal.Footer, designMode, dataProvider);

            // Builds one PageViewModel per existing model page, in model order. Each is subscribed
            // to RequestSelection so that page can make itself current.
            this.pages = new ObservableCollection<PageViewModel>(template.Pages.Select((p) =>
            {
                var epvm = new PageViewModel(p, this.header, this.footer, this.configuration, designMode, dataProvider);
                epvm.RequestSelection += this.PageViewModelOnRequestSelection;
                return epvm;
            }));

            // Subscribed after the initial pages are built, so only later model changes reach
            // PagesOnCollectionChanged.
            template.Pages.CollectionChanged += this.PagesOnCollectionChanged;

            // Starts on the first page, or null when there are none, at number 1. totalPages is
            // set through its field, so the TotalPages setter does not recompute the number. For
            // example, three model pages give pages[0], number 1 and total 3.
            this.CurrentPage = this.pages.FirstOrDefault();
            this.CurrentPageNumber = 1;
            this.totalPages = (template.Pages.Count);
        }
        
        /// <summary>
        /// Handles a page's RequestSelection by going through the CurrentPage setter, so the page
        /// number is updated as well.
        /// </summary>
        private void PageViewModelOnRequestSelection(PageViewModel pageViewModel)
        {
            CurrentPage = pageViewModel;
        }

        public Model.Template Template
        {
            get
            {
                return templateHolder.Principal;
            }
        }

        public TemplateConfiguration Configuration
        {
            get
            {
                return this.Template.Configuration;
            }
        }

        public string TemplateName
        {
            get
            {
                return this.templateNameProperty.Value;
            }

            set
            {
                templateNameProperty.Value = value;
            }
        }

        public ObservableCollection<PageViewModel> Pages
        {
            get
            {
                return pages;
            }
        }
        
        public TemplateComponentContainerViewModel Header
        {
            get
            {
                return header;
            }
        }

        public TemplateComponentContainerViewModel Footer
        {
            get
            {
                return footer;
            }
        }

        public PageViewModel CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                // The value is stored even when it is not in Pages, such as null. The number is
                // updated only for a page in the list, as its index plus one, so index 2 gives 3.
                // CurrentPage is raised only when the reference changes.
                var oldPage = this.currentPage;
                this.currentPage = value;

                if (Pages.Contains(value))
                {
                    CurrentPageNumber = Pages.IndexOf(currentPage) + 1;
                }

                if (!Equals(oldPage, value))
                {
                    RaisePropertyChangedEvent("CurrentPage");
                }
            }
        }

        public int CurrentPageNumber
        {
            get
            {
                return this.currentPageNumber;
            }
            // Every set raises all four CanGoTo notifications, because each of them depends on
            // this number.
            set
            {
                this.currentPageNumber = value;
                RaisePropertyChangedEvent("CurrentPageNumber");
                RaisePropertyChangedEvent("CanGoToFirstPage");
                RaisePropertyChangedEvent("CanGoToPreviousPage");
                RaisePropertyChangedEvent("CanGoToNextPage");
                RaisePropertyChangedEvent("CanGoToLastPage");
            }
        }

        public int TotalPages
        {
            get
            {
                return this.totalPages;
            }
            set
            {
                // Recomputes the number from currentPage's position, which gives 0 when
                // currentPage is not in Pages. It then notifies TotalPages and the CanGoTo flags.
                this.totalPages = value;
                CurrentPageNumber = Pages.IndexOf(currentPage) + 1;
                RaisePropertyChangedEvent("TotalPages");
                RaisePropertyChangedEvent("CanGoToFirstPage");
                RaisePropertyChangedEvent("CanGoToPreviousPage");
                RaisePropertyChangedEvent("CanGoToNextPage");
                RaisePropertyChangedEvent("CanGoToLastPage");
            }
        }

        /// <summary>
        /// The navigation flags compare the 1-based number with 1 and with totalPages. On page 3 of
        /// 3, CanGoToNextPage and CanGoToLastPage are false; with a single page, all four are
        /// false.
        /// </summary>
        public bool CanGoToFirstPage
        {
            get
            {
                return currentPageNumber != 1;
            }
        }

        public bool CanGoToPreviousPage
        {
            get
            {
                return currentPageNumber != 1;
            }
        }

        public bool CanGoToNextPage
        {
            get
            {
                return currentPageNumber != totalPages;
            }
        }

        public bool CanGoToLastPage
        {
            get
            {
                return this.currentPageNumber != totalPages;
            }
        }

        /// <summary>
        /// Checks only the template model and its configuration.
        /// </summary>
        public bool IsChanged()
        {
            return templateHolder.Principal.IsChanged() || this.Template.Configuration.IsChanged();
        }

        /// <summary>
        /// Clears the template, the shared header and footer, every component on every page, and
        /// finally the template configuration.
        /// </summary>
        public void ResetIsChanged()
        {
            templateHolder.Principal.ResetIsChanged();

            this.header.ResetIsChanged();
            this.footer.ResetIsChanged();
            foreach (var page in Pages)
            {
                foreach (var templateComponent in page.TemplateComponents)
                {
                    templateComponent.ResetIsChanged();
                }
            }

            this.Template.Configuration.ResetIsChanged();
        }

        public void AddComponent(IReportComponentType componentType, Point componentLocation)
        {
            // A new page is offered when the current page uses FlowPageLayoutStrategy, or when it
            // already has an overflow component and the type uses overflow layout. The dialog is
            // told which case applies through addNewPage, and if it returns false nothing is
            // added.
            bool addNewPage = CurrentPage.Page.HasOverflowComponent && componentType.UseOverflowLayout;

            if (CurrentPage.Page.PageLayoutStrategy is Page.FlowPageLayoutStrategy || addNewPage)
            {
                if (this.templateDialogService.ShowAddComponentToNewPageDialog(addNewPage))
                {
                    // Suppresses PagesOnCollectionChanged while the model adds the page, because
                    // the view model is built here. The flag is cleared right after AddPage so
                    // that later model changes are mirrored again.
                    this.ignoreUpdates = true;
                    var newPage = templateHolder.Principal.AddPage();
                    this.ignoreUpdates = false;
                    var epvm = new PageViewModel(newPage, this.header, this.footer, configuration, designMode, dataProvider);
                    epvm.RequestSelection += this.PageViewModelOnRequestSelection;
                    epvm.AddComponent(componentType, Configuration, componentLocation);

                    this.pages.Add(epvm);
                    // Incremented after the page is appended, so the count matches the list.
                    // Selecting epvm then sets the number; two existing pages give number 3 of 3.
                    this.TotalPages++;
                    CurrentPage = epvm;
                }
            }
            else
            {
                // On a non-flow page with no overflow conflict, the component goes straight onto
                // the current page.
                CurrentPage.AddComponent(componentType, Configuration, componentLocation);
            }
        }

        public void AddComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            // The flow matches the other overload, but here a new page is offered when the current
            // page uses OverflowPageLayoutStrategy and the component's configuration uses overflow
            // layout. The existing component view model is placed as it is.
            var addNewPage = CurrentPage.Page.PageLayoutStrategy is Page.OverflowPageLayoutStrategy && templateComponentViewModel.TemplateComponent.Configuration.UseOverflowLayout;
            if (CurrentPage.Page.PageLayoutStrategy is Page.FlowPageLayoutStrategy || addNewPage)
            {
                
                if (this.templateDialogService.ShowAddComponentToNewPageDialog(addNewPage))
                {
                    this.ignoreUpdates = true;
                    var newPage = templateHolder.Principal.AddPage();
                    this.ignoreUpdates = false;
                    var epvm = new PageViewModel(newPage, this.header, this.footer, configuration, designMode, dataProvider);
                    epvm.RequestSelection += this.PageViewModelOnRequestSelection;
                    epvm.AddComponent(templateComponentViewModel);

                    this.pages.Add(epvm);
                    this.TotalPages++;
                    CurrentPage = epvm;
                }
            }
            else
            {
                CurrentPage.AddComponent(templateComponentViewModel);
            }
        }

        public TemplateComponent CopyComponent(string serializedComponent)
        {
            // A null string returns null without touching CurrentPage; otherwise the current page
            // does the copy.
            return serializedComponent == null ? null : CurrentPage.CopyComponent(serializedComponent);
        }

        public void RemoveComponent(TemplateComponentViewModel templateComponentViewModel)
        {
            CurrentPage.RemoveComponent(templateComponentViewModel);
        }

        public void AddPage()
        {
            // Adds only to the model. The new PageViewModel is created by
            // PagesOnCollectionChanged, because ignoreUpdates is false here.
            templateHolder.Principal.AddPage();
        }

        public void GoToLastPage()
        {
            // Selects the last view model, then sets the number explicitly.
            if (CanGoToLastPage)
            {
                this.CurrentPage = pages[TotalPages - 1];
                this.CurrentPageNumber = TotalPages;
            }
        }

        public void GoToNextPage()
        {
            if (CanGoToNextPage)
            {
                // The number is incremented first, and the new value minus one indexes pages. On
                // page 2 of 3 the number becomes 3 and pages[2] is selected; the CurrentPage
                // setter then sets the same number again.
                this.CurrentPage = pages[++CurrentPageNumber - 1];
            }
        }

        public void GoToPreviousPage()
        {
            if (CanGoToPreviousPage)
            {
                // Mirrors GoToNextPage: on page 3, the number becomes 2 and pages[1] is selected.
                this.CurrentPage = pages[--CurrentPageNumber - 1];
            }
        }

        public void GoToFirstPage()
        {
            if (CanGoToFirstPage)
            {
                this.CurrentPage = pages[0];
                this.CurrentPageNumber = 1;
            }
        }

        public void GoToPage(int page)
        {
            // Takes a 0-based index and ignores values outside 0 to totalPages minus one;
            // GoToPage(0) sets number 1.
            if (page >= 0 && page < totalPages)
            {
                this.CurrentPage = pages[page];
                this.CurrentPageNumber = page + 1;
            }
        }

        public void GoToPage(Page page)
        {
            // When no view model wraps the page, CurrentPage becomes null and the number becomes
            // 0, because IndexOf returns -1. SingleOrDefault throws if more than one view model
            // wraps it.
            var pageViewModel = Pages.SingleOrDefault(p => p.Page == page);
            this.CurrentPage = pageViewModel;
            this.CurrentPageNumber = Pages.IndexOf(pageViewModel) + 1;
        }

        private void PagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (ignoreUpdates)
            {
                return;
            }
            // Only Add, Remove and Move are mirrored; any other action changes nothing here.
            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                // Propogate additions in the underlying pages collection (in Model.Template) to the pages collection (in TemplateViewModel)
                foreach (var newItem in notifyCollectionChangedEventArgs.NewItems)
                {
                    // New view models are appended to the end of pages and counted one at a time
                    // through TotalPages.
                    var newPageViewModel = new PageViewModel(newItem as Page, this.Header, this.Footer, this.configuration, this.designMode, this.dataProvider);
                    newPageViewModel.RequestSelection += this.PageViewModelOnRequestSelection;
                    this.pages.Add(newPageViewModel);
                    this.TotalPages++;
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                // Propogate removals in the underlying pages collection (in Model.Template) to the pages collection (in TemplateViewModel)
                foreach (var oldItem in notifyCollectionChangedEventArgs.OldItems)
                {
                    var oldPage = oldItem as Page;
                    var oldPageViewModel = pages.SingleOrDefault(epvm => epvm.Page == oldPage);
                    // Moves CurrentPage off the page being removed first: to the previous page
                    // when not on page 1, otherwise to the next.
                    if (currentPage == oldPageViewModel)
                    {
                        // The current page is being removed so navigate away from it now
                        if (this.CanGoToPreviousPage)
                        {
                            this.GoToPreviousPage();
                        }
                        else
                        {
                            this.GoToNextPage();
                        }
                    }
                    // The view model is removed only while more than one remains, so with one page
                    // left its view model stays and TotalPages stays at 1.
                    if (TotalPages > 1)
                    {
                        pages.Remove(oldPageViewModel);
                        this.TotalPages--;
                    }
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Move)
            {
                // Propogate move events in the underlying pages collection (in Model.Template) to the pages collection (in TemplateViewModel)
                var item = notifyCollectionChangedEventArgs.NewItems[0];
                // Only the first moved item is handled. Its view model is moved to
                // NewStartingIndex and made current, which also updates the page number.
                var movedPage = item as Page;
                if (movedPage != null)
                {
                    var movedPageViewModel = this.pages.SingleOrDefault(epvm => epvm.Page == movedPage);
                    var oldIndex = this.Pages.IndexOf(movedPageViewModel);
                    var newIndex = notifyCollectionChangedEventArgs.NewStartingIndex;
                    this.Pages.Move(oldIndex, newIndex);
                    this.CurrentPage = movedPageViewModel;
                }
            }
        }

        public void EndDesignMode()
        {
            // Ends design mode on the shared header and footer, then on each page.
            this.header.EndDesignMode();
            this.footer.EndDesignMode();
            foreach (var page in pages)
            {
                page.EndDesignMode();
            }
        }

        public override void Dispose()
        {
            // base.Dispose runs first. Then the name property and the template holder are
            // released, the handler on the model's Pages is detached, the header and footer are
            // disposed, and finally every page view model is disposed and the list is emptied.
            base.Dispose();
            this.propertyFactory.Dispose();
            this.templateNameProperty.PropertyChanged -= this.OnPropertyChangedEvent;
            this.templateNameProperty.Dispose();
            this.templateHolder.Dispose();
            this.templateHolder.Principal.Pages.CollectionChanged -= this.PagesOnCollectionChanged;

            this.header.Dispose();
            this.footer.Dispose();

            // RequestSelection is removed from every page view model.
            foreach (var epvm in pages)
            {
                epvm.RequestSelection -= this.PageViewModelOnRequestSelection;
                epvm.Dispose();
            }
            pages.Clear();
        }

    }
}
