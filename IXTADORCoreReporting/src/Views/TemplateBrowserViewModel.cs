/*
 * Presents the stored report templates as a filterable list and turns the browser's routed
 * commands into template-manager and template-service calls: new, open, view, copy, rename,
 * delete, favorite and default. The constructor binds the commands, subscribes to template change
 * events and builds one item view model per template info held by the service. Category changes
 * and favorite toggles from those items come back through one handler, which refreshes the filter,
 * recomputes the edit-button state and re-raises the change. Add, remove and refresh events from
 * the template manager keep the collection in step with storage. CompletionStatus is how the view
 * is told to close: true after New or View, false after Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorCoreReporting.Services;
using Ixtador.Wpf.Services;
using NLog;
using Mouse = System.Windows.Input.Mouse;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateBrowserViewModel : ViewModel, IWeakEventListener
    {
        /// <summary>
        /// Type passed to the command factory and to each class command binding, so every command
        /// and handler is tied to this view model type.
        /// </summary>
        private static readonly Type ClassType = typeof(TemplateBrowserViewModel);

        /// <summary>
        /// Property names are taken from lambda expressions rather than literals. They serve both
        /// as keys when the properties are created and as the names compared against in change
        /// notifications.
        /// </summary>
        public static readonly string CategoryPropertyName = GetPropertyName(x => x.Category);
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
        public static readonly string SelectedIsFavoritePropertyName = GetPropertyName(x => x.SelectedIsFavorite);
        public static readonly string TemplatesPropertyName = GetPropertyName(x => x.Templates);
        public static readonly string BrowseAndEditModePropertyName = GetPropertyName(x => x.BrowseAndEditMode);
        public static readonly string ViewOnlyPropertyName = GetPropertyName(x => x.ViewOnly);
        public static readonly string IsEditButtonEnabledPropertyName = GetPropertyName(x => x.IsEditButtonEnabled);

        /// <summary>
        /// Routed commands, each made from this type and a short name. The constructor binds every
        /// one of them to an Executed and a CanExecute handler below.
        /// </summary>
        public static readonly RoutedUICommand NewCommand = GuiUtil.CreateRoutedUICommand(ClassType, "New");
        public static readonly RoutedUICommand OpenCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Open");
        public static readonly RoutedUICommand CloseCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Close");
        public static readonly RoutedUICommand CopyCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Copy");
        public static readonly RoutedUICommand RenameCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Rename");
        public static readonly RoutedUICommand DefaultCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Default");
        public static readonly RoutedUICommand FavoriteCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Favorite");
        public static readonly RoutedUICommand DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Delete");
        public static readonly RoutedUICommand ViewCommand = GuiUtil.CreateRoutedUICommand(ClassType, "View");

        #region Private Fields

        /// <summary>
        /// Created through the item factory, not the main one, so that a category change reaches
        /// PropertyChangedEventHandler and re-filters the list; its choices are every
        /// TemplateCategory value.
        /// </summary>
        private readonly ViewModelProperty<TemplateCategory> templateCategoryProperty;
        private readonly Property<TemplateBrowseViewModel> selectedTemplateProperty;
        private readonly Property<Boolean?> completionStatusProperty;
        private readonly Property<Boolean> selectedIsFavoriteProperty;
        private readonly Property<Boolean> isEditButtonEnabledProperty;
        /// <summary>
        /// Not readonly because the constructor assigns it after creation; the Templates setter
        /// also writes through it.
        /// </summary>
        private Property<FilteredObservableCollection<TemplateBrowseViewModel>> templatesProperty;
        private Property<Boolean> browseAndEditModeProperty;
        private Property<Boolean> viewOnlyProperty;
        private readonly ITemplateManager templateManager;
        private readonly ITemplateService templateService;
        private readonly ViewModelPropertyFactory<TemplateBrowseViewModel> templateBrowseViewModelPropertyFactory;
        /// <summary>
        /// Notifies through OnPropertyChangedEvent, unlike the item factory, so changes made
        /// through it skip the filter refresh in PropertyChangedEventHandler.
        /// </summary>
        private readonly PropertyFactory<TemplateBrowserViewModel> propertyFactory;

        #endregion

        #region Public methods

        /// <summary>
        /// Bindings are registered first, then the listener and properties are set up, and the
        /// template list is built last. The edit-button property is created only after the
        /// collection and the two flags exist, because SetupEditButtonState reads Category, both
        /// modes and SelectedTemplate.
        /// </summary>
        public TemplateBrowserViewModel(ITemplateBrowserSettings templateBrowserSettings, ITemplateService templateService, Boolean browseAndEdit, Boolean viewOnly = false, Boolean isFromMainScreenPrintBrowse = false, bool isFromMainScreenFileBrowse = false)
        {
            // Register class command bindings
            RegisterClassCommandBinding(ClassType, NewCommand, NewCommandExecuted, NewCommandCanExecute);
            RegisterClassCommandBinding(ClassType, OpenCommand, OpenCommandExecuted, OpenCommandCanExecute);
            RegisterClassCommandBinding(ClassType, CloseCommand, CloseCommandExecuted, CloseCommandCanExecute);
            RegisterClassCommandBinding(ClassType, CopyCommand, CopyCommandExecuted, CopyCommandCanExecute);
            RegisterClassCommandBinding(ClassType, RenameCommand, RenameCommandExecuted, RenameCommandCanExecute);
            RegisterClassCommandBinding(ClassType, DefaultCommand, DefaultCommandExecuted, DefaultCommandCanExecute);
            RegisterClassCommandBinding(ClassType, FavoriteCommand, FavoriteCommandExecuted, FavoriteCommandCanExecute);
            RegisterClassCommandBinding(ClassType, DeleteCommand, DeleteCommandExecuted, DeleteCommandCanExecute);
            RegisterClassCommandBinding(ClassType, ViewCommand, ViewCommandExecuted, ViewCommandCanExecute);

            var settings = templateBrowserSettings;


            templateManager = templateService.TemplateManager;
            // Registers for weak events so that template adds, removes and refreshes arrive in
            // ReceiveWeakEvent. Dispose unregisters it.
            templateManager.TemplateEventManager.AddListener(this);

            this.templateService = templateService;

            templateBrowseViewModelPropertyFactory = new ViewModelPropertyFactory<TemplateBrowseViewModel>(PropertyChangedEventHandler);
            // The category starts at the last browsed category from the settings rather than at a
            // fixed value.
            templateBrowseViewModelPropertyFactory.CreateProperty(CategoryPropertyName, "", "",
                out templateCategoryProperty, Enumeration<TemplateCategory>.Values, settings.LastBrowsedCategory);

            propertyFactory = new PropertyFactory<TemplateBrowserViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

            propertyFactory.CreateProperty(GetPropertyName(x => x.SelectedTemplate), out selectedTemplateProperty);

            propertyFactory.CreateProperty(SelectedIsFavoritePropertyName, out selectedIsFavoriteProperty);


            propertyFactory.CreateProperty(TemplatesPropertyName, out templatesProperty);

            // Both mode flags are fixed here from the constructor arguments; only the View command
            // changes ViewOnly later.
            propertyFactory.CreateProperty(BrowseAndEditModePropertyName, out browseAndEditModeProperty, browseAndEdit);
            propertyFactory.CreateProperty(ViewOnlyPropertyName, out viewOnlyProperty, viewOnly);

            // The template info list is cached on the service. The manager is queried only when
            // that cache is empty, so a second browser reuses the list loaded by the first.
            if (templateService.TemplateInfoList.Count == 0)
            {
                templateService.TemplateInfoList = templateManager.GetTemplateInfoList().ToList();
            }

            // Each info gets its own item view model, and each item is subscribed to the shared
            // handler. Dispose and the Remove event undo that subscription.
            templatesProperty.Value = new FilteredObservableCollection<
                TemplateBrowseViewModel>(templateService.TemplateInfoList.Select(t =>
            {
                var tbvm =
                    new TemplateBrowseViewModel(t, templateService);
                tbvm.PropertyChanged += PropertyChangedEventHandler;
                return tbvm;
            }));

            IsFromMainScreenPrintBrowse = isFromMainScreenPrintBrowse;
            IsFromMainScreenFileBrowse = isFromMainScreenFileBrowse;
           

            propertyFactory.CreateProperty(IsEditButtonEnabledPropertyName, out isEditButtonEnabledProperty);
            // Gives the edit button its first value from the starting category, the modes and the
            // still-empty selection.
            SetupEditButtonState();
        }

        /// <summary>
        /// Provides class handling for the ChangeTemplate event that occurs
        /// within the Template.
        /// </summary>
        /// <param name="managerType">The type of the event manager.</param>
        /// <param name="sender">The source of the template state changed.</param>
        /// <param name="e">The event data for the TemplateEventArgs.</param>
        /// <returns>True if registered for the TemplateChangedEvent; otherwise, false.</returns>
        public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            // Returning true for the template event manager tells the weak event system the event
            // was handled. Any other manager type returns false and is ignored.
            if (managerType == typeof(TemplateChangedEventManager))
            {
                // Add, remove or refresh the template in the templates collection.
                if (e is TemplateEventArgs args)
                {
                    TemplateBrowseViewModel tbvm = null;
                    // Add: wraps the new info, subscribes it and selects it, so a newly saved or
                    // copied template becomes the selection.
                    if (args.Action == CollectionChangeAction.Add)
                    {
                        tbvm = new TemplateBrowseViewModel(args.TemplateInfo, templateService);
                        tbvm.PropertyChanged += PropertyChangedEventHandler;
                        Templates.Add(tbvm);
                        SelectedTemplate = tbvm;
                    }
                    else if (args.Action == CollectionChangeAction.Remove)
                    {
                        // Remove: Single throws unless exactly one item has the entity id. The
                        // item is unsubscribed and disposed before it is taken out of the list.
                        tbvm = Templates.Single(tempTbvm => tempTbvm.TemplateInfo.EntityId.Equals(args.TemplateInfo.EntityId));
                        tbvm.PropertyChanged -= PropertyChangedEventHandler;
                        tbvm.Dispose();
                        Templates.Remove(tbvm);
                    }
                    else if (args.Action == CollectionChangeAction.Refresh)
                    {
                        var info = args.TemplateInfo;

                        // Refresh: SingleOrDefault lets an event for a template not in the list
                        // pass without effect.
                        tbvm = Templates.SingleOrDefault(tempTbvm => tempTbvm.TemplateInfo.EntityId.Equals(info.EntityId));

                        if (tbvm != null)
                        {
                            // Both the stored info and the item's bindable properties are updated.
                            // The info fields feed later manager calls such as SetFavorite and
                            // SetDefault, while the item properties feed the view.
                            tbvm.TemplateInfo.Name = info.Name;
                            tbvm.TemplateInfo.Type = info.Type;
                            tbvm.TemplateInfo.IsFavorite = info.IsFavorite;
                            tbvm.TemplateInfo.IsDefault = info.IsDefault;
                            tbvm.TemplateInfo.Thumbnail = info.Thumbnail;
                            tbvm.TemplateInfo.PageCount = info.PageCount;
                            tbvm.TemplateInfo.RepositoryId = info.RepositoryId;
                            tbvm.TemplateName = (string)info.Name;
                            tbvm.Type = info.Type;
                            tbvm.IsFavorite = info.IsFavorite;
                            tbvm.IsDefault = info.IsDefault;
                            tbvm.Thumbnail = info.Thumbnail;
                            tbvm.PageCount = info.PageCount;

                            SelectedTemplate = tbvm;

                            // Only one template may stay default: when the refreshed one is
                            // default, every other item flagged default is cleared. The loop runs
                            // over a ToList snapshot of the collection.
                            if (info.IsDefault)
                            {
                                foreach (var item in Templates.ToList())
                                {
                                    if (!item.TemplateInfo.EntityId.Equals(tbvm.TemplateInfo.EntityId))
                                    {
                                        if (item.IsDefault)
                                        {
                                            item.IsDefault = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }

            return false;
        }

        #endregion

        #region Private Event Methods

        /// <summary>
        /// Handles Category changes from this view model and every property change from the items.
        /// The edit-button state is recomputed on each call, and the same property name is then
        /// re-raised from the browser.
        /// </summary>
        private void PropertyChangedEventHandler(Object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var categoryPropChanged = propertyChangedEventArgs.PropertyName == CategoryPropertyName;
            // An IsFavorite change matters only in the Favorite category. There the filter is
            // refreshed so an unfavorited template leaves the visible list at once.
            var favoritePropChanged = propertyChangedEventArgs.PropertyName == TemplateBrowseViewModel.IsFavoritePropertyName && object.Equals(Category, TemplateCategory.Favorite);

            SetupEditButtonState();

            if (categoryPropChanged || favoritePropChanged)
            {
                templatesProperty.Value.RefreshFilter();
            }

            RaisePropertyChangedEvent(propertyChangedEventArgs.PropertyName);
        }
        #endregion
        /// <summary>
        /// Outside the Locked category, the edit button follows the selection. Inside it,
        /// browse-and-edit mode disables the button unless ViewOnly is also set. For example,
        /// Locked with BrowseAndEdit true and ViewOnly false gives false; Locked with BrowseAndEdit
        /// false and a selection gives true.
        /// </summary>
        public void SetupEditButtonState()
        {
            if (ViewModel.Equals(Category, TemplateCategory.Locked))
            {
                if (BrowseAndEditMode)
                {
                    IsEditButtonEnabled = false;
                }
                if (ViewOnly || !BrowseAndEditMode)
                {
                    IsEditButtonEnabled = SelectedTemplate != null;
                }
            }
            else
            {
                IsEditButtonEnabled = SelectedTemplate != null;
            }
        }

        #region Public Properties

        public Boolean? CompletionStatus => completionStatusProperty.Value;

        public IEnumerable<TemplateCategory> CategoryValueChoices => templateCategoryProperty.ValueChoices;

        public TemplateCategory Category
        {
            get => templateCategoryProperty.Value;
            set => templateCategoryProperty.Value = value;
        }

        public System.Collections.ObjectModel.ObservableCollection<TemplateBrowseViewModel> Templates
        {
            get => templatesProperty.Value;
            // The value is cast with as, so assigning a plain ObservableCollection stores null.
            set => templatesProperty.Value = value as FilteredObservableCollection<TemplateBrowseViewModel>;
        }

        public TemplateBrowseViewModel SelectedTemplate
        {
            get => selectedTemplateProperty.Value;
            // SelectedIsFavorite is derived from the selection, so it is refreshed on every
            // assignment, including null.
            set
            {
                selectedTemplateProperty.Value = value;
                RefreshSelectedIsFavoriteProperty();
            }
        }

        public Boolean BrowseAndEditMode
        {
            get => browseAndEditModeProperty.Value;
            set => browseAndEditModeProperty.Value = value;
        }
        public Boolean ViewOnly
        {
            get => viewOnlyProperty.Value;
            set => viewOnlyProperty.Value = value;
        }

        public Boolean IsFromMainScreenPrintBrowse { get; set; }
        public Boolean IsFromMainScreenFileBrowse { get; set; }

        public Boolean SelectedIsFavorite
        {
            get => selectedIsFavoriteProperty.Value;
            set => selectedIsFavoriteProperty.Value = value;
        }

        public Boolean IsEditButtonEnabled
        {
            get => isEditButtonEnabledProperty.Value;
            set => isEditButtonEnabledProperty.Value = value;
        }
        #endregion

        #region Delete Command

        void DeleteCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Locked-type templates cannot be deleted. Rename and, in browse-and-edit mode, Open
            // use the same rule.
            e.CanExecute = SelectedTemplate != null && !SelectedTemplate.Type.Equals(TemplateType.Locked);
        }
        void DeleteCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // A template that is currently open cannot be deleted; CanModifyTemplate shows the
            // warning in that case.
            if (!CanModifyTemplate()) return;

            // Answering No to the confirmation cancels the delete. The item leaves the list
            // through the Remove event rather than here.
            if (MessageBox.Show($"{Resources.AreYouSureDeleteTemplate} '{SelectedTemplate.TemplateName}'?", Resources.AreYouSureDeleteCaption,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            templateService?.DeleteTemplate(SelectedTemplate);
        }
        #endregion

        #region Favorite Command

        /// <summary>
        /// Returns false and shows an exclamation message when the service reports the selected
        /// template as open; returns true otherwise. Callers stop before making any change when it
        /// returns false.
        /// </summary>
        private Boolean CanModifyTemplate()
        {
            var opened = templateService.IsTemplateOpen(SelectedTemplate.TemplateInfo);
            if (opened)
            {
                MessageBox.Show(Resources.CantModifyOpenTemplatePhrase, Resources.CantModifyOpenTemplateCaption, MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }

        void FavoriteCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // An empty list disables the command even if a selection somehow remains.
            if (Templates.Count == 0)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = SelectedTemplate != null;
        }
        void FavoriteCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // Outside the Favorite category, favoriting is a plain toggle that is persisted at
            // once.
            if (!object.Equals(Category, TemplateCategory.Favorite))
            {
                SelectedTemplate.IsFavorite = !SelectedTemplate.IsFavorite;

                templateManager.SetFavorite(SelectedTemplate.TemplateInfo);
            }
            else
            {
                // In the Favorite category the current favorites are read fresh from the manager.
                // This list, not the filtered collection, decides which favorite the manager is
                // given next to the toggled one.
                var favorites = templateManager.GetTemplateInfoList().ToList().FindAll(t => t.IsFavorite);

                if (favorites.Count > 1)
                {
                    // Selected index before updating favorite property.
                    var templateIndex = Templates.IndexOf(SelectedTemplate);

                    // Selected index inside the unfiltered template info list.
                    var selectedIndex = favorites.IndexOf(SelectedTemplate.TemplateInfo);
                    var selectNext = 0;

                    if (selectedIndex != -1)
                    {
                        // Picks a neighbour of the selected favorite: with favorites [A, B, C],
                        // selecting A (index 0) gives B, and selecting B or C gives the one before
                        // it. If the selection is not among the favorites, index 0 is used.
                        selectNext = selectedIndex == 0 ? selectedIndex + 1 : selectedIndex - 1;
                    }

                    if (templateIndex != -1 && templateIndex >= 0 && templateIndex < Templates.Count)
                    {
                        Templates[templateIndex].IsFavorite = !Templates[templateIndex].IsFavorite;

                        templateManager.SetFavorite(Templates[templateIndex].TemplateInfo, favorites[selectNext]);
                    }
                }
                else if (favorites.Count == 1)
                {
                    var lastFavorite = favorites[0];

                    foreach (var t in Templates)
                    {
                        if (t == null) continue;

                        if (!t.TemplateInfo.EntityId.Equals(lastFavorite.EntityId)) continue;

                        if (!object.Equals(t.TemplateInfo.Name, lastFavorite.Name)) continue;

                        t.IsFavorite = !t.IsFavorite;

                        templateManager.SetFavorite(t.TemplateInfo, null, true);
                        break;
                    }
                }
            }

            // Runs in every branch, so the bound SelectedIsFavorite matches the selection after
            // the toggle.
            RefreshSelectedIsFavoriteProperty();
        }
        #endregion

        #region Default Command
        void DefaultCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate != null;
        }
        void DefaultCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            SetSelectedTemplateInfoAsDefault();
        }

        /// <summary>
        /// Public so callers can set the default without the routed command. The filter is
        /// refreshed afterwards because default status can change which items are shown.
        /// </summary>
        public void SetSelectedTemplateInfoAsDefault()
        {
            templateManager.SetDefault(SelectedTemplate.TemplateInfo);
            templatesProperty.Value.RefreshFilter();
        }
        #endregion

        #region Rename Command
        void RenameCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate != null && !SelectedTemplate.Type.Equals(TemplateType.Locked);
        }
        void RenameCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!CanModifyTemplate()) return;

            // Only switches the selected item into its renaming state. The new name is handled by
            // the item, not here.
            SelectedTemplate.IsRenaming = true;
        }
        #endregion

        #region Copy Command

        void CopyCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate != null;
        }

        void CopyCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);

            // The wait cursor is set before this check, so every path below runs with it showing.
            TemplateInfo templateInfo = SelectedTemplate.TemplateInfo;

            if (templateInfo == null)
            {
                MessageBoxUtil.ShowWarning($"Failed to copy Template [{SelectedTemplate.TemplateInfo}].");
                return;
            }

            var name = templateInfo.Name;
            // The copy gets a name the manager reports as unique, and its repository file is that
            // name plus ".xml". For example, a unique name of "Invoice 2" gives "Invoice 2.xml".
            var uniqueName = templateManager.GetUniqueTemplateName((string)name);
            var repositoryFileName = uniqueName + ".xml";

            var template = templateManager.GetTemplateFromInfo(templateInfo);
            if (template == null)
            {
                MessageBoxUtil.ShowWarning($"Failed to copy Template [{SelectedTemplate.TemplateInfo}].");
                return;
            }

            // The loaded template becomes a user-defined copy under a new GUID, so saving it
            // cannot overwrite the source entity.
            template.Name = uniqueName;
            template.Type = TemplateType.UserDefined;
            var guid = Guid.NewGuid();
            template.SetTemplateEntityId(guid);

            // When the loaded template has no thumbnail, the source repository entry's thumbnail
            // is regenerated, and the source info's thumbnail is then copied onto the template.
            if (template.Thumbnail == null)
            {
                if (!object.Equals(templateInfo.Type, TemplateType.Locked))
                {
                    var path = System.IO.Path.Combine(templateManager.ReportingConfiguration.TemplateRepositoryDirectoryPath, repositoryFileName);
                }
                else
                {
                    var path = System.IO.Path.Combine(templateManager.ReportingConfiguration.LockedTemplateRepositoryPath, repositoryFileName);
                }

                var templateUtil = new TemplateUtil(templateManager.ReportingConfiguration.TemplateRepositoryDirectoryPath,
                    templateManager.ReportingConfiguration.LockedTemplateRepositoryPath);
                templateUtil.UpdateThumbnail(templateInfo.RepositoryId);
                template.Thumbnail = templateInfo.Thumbnail;
            }

            // The new info starts as neither favorite nor default, whatever the source was, and
            // keeps the source page count and thumbnail.
            var newInfo = new TemplateInfo
            {
                EntityId = template.EntityId,
                Name = new ShortText(uniqueName),
                Type = TemplateType.UserDefined,
                IsFavorite = false,
                IsDefault = false,

                PageCount = templateInfo.PageCount,
                RepositoryId = repositoryFileName,
                Thumbnail = templateInfo.Thumbnail
            };

            // Switching to the user-defined category before saving keeps the copy inside the
            // active filter.
            Category = TemplateCategory.UserDefined;

            if (templateManager.Save(template, newInfo) == false)
            {
                MessageBoxUtil.ShowWarning($"Failed to copy Template [{SelectedTemplate.TemplateInfo}].");
                return;
            }

            // The copy is looked up by its new entity id; the result is null if no item with that
            // id is in the collection.
            SelectedTemplate = Templates.SingleOrDefault(t => t.TemplateInfo.EntityId.Equals(newInfo.EntityId));
            Mouse.SetCursor(Cursors.None);
        }
        #endregion

        #region Close Command

        void CloseCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        void CloseCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // False tells the view to close without a result. The event is raised explicitly after
            // the assignment.
            completionStatusProperty.Value = false;
            RaisePropertyChangedEvent(CompletionStatusPropertyName);
        }
        #endregion

        #region OpenCommand

        /// <summary>
        /// Guards OpenCommandExecuted against being re-entered while a call to OpenTemplate is
        /// still in progress.
        /// </summary>
        private bool OpenCommandInProgress;

        void OpenCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // In browse-and-edit mode Locked-type templates cannot be opened; in other modes any
            // selection can be opened.
            e.CanExecute = BrowseAndEditMode ? SelectedTemplate != null && !SelectedTemplate.Type.Equals(TemplateType.Locked) : SelectedTemplate != null;
        }
        void OpenCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            if (OpenCommandInProgress) return;

            OpenCommandInProgress = true;

            templateService.OpenTemplate();

            OpenCommandInProgress = false;
        }
        #endregion

        #region New Command
        void NewCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void NewCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the selection before completing, so whoever handles a true completion finds
            // no selected template.
            SelectedTemplate = null;

            // When the status is not yet true, the assignment alone is made. When it is already
            // true, the event is raised explicitly after the assignment, so listeners are notified
            // on every New.
            if (!object.Equals(completionStatusProperty.Value, true))
            {
                completionStatusProperty.Value = true;
                return;
            }

            completionStatusProperty.Value = true;
            RaisePropertyChangedEvent(CompletionStatusPropertyName);
        }
        #endregion

        #region View Command

        void ViewCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // ViewOnly is set before the template is shown, and it is not reset afterwards.
            ViewOnly = true;
            var template = templateManager.GetTemplateFromInfo(SelectedTemplate.TemplateInfo);
            templateService.ViewTemplate(template);

            // Completes with true the same way as New, raising the event again when the status is
            // already true.
            if (!object.Equals(completionStatusProperty.Value, true))
            {
                completionStatusProperty.Value = true;
            }
            else
            {
                completionStatusProperty.Value = true;
                RaisePropertyChangedEvent(CompletionStatusPropertyName);
            }

            // Only a template of the concrete Template type is disposed after viewing.
            if (template is Template t)
            {
                t.Dispose();
            }
        }

        void ViewCommandCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate != null;
        }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// Accepts only property expressions on this view model and passes them to TypeUtil to get
        /// the property name.
        /// </summary>
        private static String GetPropertyName(Expression<Func<TemplateBrowserViewModel, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// SelectedIsFavorite is true only when a template is selected and that template is a
        /// favorite; a null selection gives false.
        /// </summary>
        private void RefreshSelectedIsFavoriteProperty()
        {
            if (selectedTemplateProperty.Value != null && selectedTemplateProperty.Value.IsFavorite)
            {
                SelectedIsFavorite = true;
            }
            else
            {
                SelectedIsFavorite = false;
            }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Stops template events first, so no Add or Remove can change the collection while it is
        /// being torn down. After that come the two property factories, then the items.
        /// </summary>
        public override void Dispose()
        {
            // Call base Dispose()
            base.Dispose();

            // Remove this view model as subscribed event listener.
            templateManager.TemplateEventManager.RemoveListener(this);

            // Dispose of the UI property manager.
            templateBrowseViewModelPropertyFactory.Dispose();

            // Dispose of the property manager.
            propertyFactory.Dispose();

            // Dispose of the selected template (if not in Templates collection).
            if (SelectedTemplate != null && !Templates.Contains(SelectedTemplate))
            {
                // Catches a selected item that is not in the collection, which the loop below
                // would otherwise skip. Its handler is removed and it is disposed here.
                SelectedTemplate.PropertyChanged -= PropertyChangedEventHandler;
                SelectedTemplate.Dispose();
            }

            // Dispose of every template in the Templates collection.
            foreach (var tsOne in Templates)
            {
                // Each item is unsubscribed before it is disposed, so none of them can call back
                // into this view model afterwards.
                tsOne.PropertyChanged -= PropertyChangedEventHandler;
                tsOne.Dispose();
            }
            Templates.Clear();
        }
        #endregion
    }
    
}
