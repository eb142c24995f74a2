/*
 * Runs a WPF template designer around one ITemplate at a time. Loading builds two
 * TemplateViewModel instances over the same template. One edits the current page in GraphSource.
 * The other drives page navigation, and its page choice is forwarded to the first. Header and
 * footer container nodes are placed from the template's margin settings and paper size, in
 * 96-per-inch pixels, and the zoom text, value and fit-to-page mode stay in step with
 * TemplateComponentsFactory.ScalingFactor. Routed commands registered in the constructor cover
 * new, open, close, save, print and paging. Closing or replacing a changed template asks the user
 * first, through MessageBoxService, unless prompting has been turned off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.BrisaLor.Properties;
using NLog;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// Holds the open template's editing state and exposes it through change-notifying properties
    /// and class-level command bindings; one template is open at a time, and most commands check
    /// IsTemplateOpen before they act.
    /// </summary>
    public class TemplateEditorViewModel : ViewModel
    {
        private static readonly Type ClassType;
        private static readonly Logger Logger;
        /// <summary>
        /// Header and footer height used when a loaded template's footer height is not positive.
        /// </summary>
        private const double InitialHeaderFooterHeight = 60;
        /// <summary>
        /// Converts inches to WPF device-independent units, so a Letter page 11 inches tall is 11 *
        /// 96 = 1056 units.
        /// </summary>
        private const double PixelsPerInch = 96;

        /// <summary>
        /// Names are resolved from lambda expressions in the static constructor, so change
        /// notifications keep matching the properties if a property is renamed.
        /// </summary>
        public static readonly string TemplateScalingPropertyName;
        public static readonly string TemplateScalingTextPropertyName;
        public static readonly string TemplateScalingValuePropertyName;
        public static readonly string TemplateNamePropertyName;
        public static readonly string IsBusyPropertyName;
        public static readonly string MarginIndicatorWidthPropertyName;
        public static readonly string MarginIndicatorHeightPropertyName;
        public static readonly string MarginIndicatorHorizontalOffsetPropertyName;
        public static readonly string MarginIndicatorVerticalOffsetPropertyName;
        public static readonly string IsTemplateOpenPropertyName;
        public static readonly string CurrentPageNumberPropertyName;
        public static readonly string TemplateEditorTitlePropertyName;
        public static readonly string TemplateSaveCommandsPropertyName;

        /// <summary>
        /// Created once per class in the static constructor and bound to this class's handlers in
        /// the instance constructor.
        /// </summary>
        public static readonly RoutedUICommand NewTemplateCommand;
        public static readonly RoutedUICommand OpenTemplateCommand;
        public static readonly RoutedUICommand CloseTemplateCommand;
        public static readonly RoutedUICommand SaveTemplateCommand;
        public static readonly RoutedUICommand SaveTemplateAsCommand;
        public static readonly RoutedUICommand SetDefaultCommand;
        public static readonly RoutedUICommand SetFavoriteCommand;
        public static readonly RoutedUICommand ViewReportCommand;
        public static readonly RoutedUICommand PrintCommand;
        public static readonly RoutedUICommand PropertiesCommand;
        public static readonly RoutedUICommand FitPageCommand;
        public static readonly RoutedUICommand FirstPageCommand;
        public static readonly RoutedUICommand PreviousPageCommand;
        public static readonly RoutedUICommand NextPageCommand;
        public static readonly RoutedUICommand LastPageCommand;
        public static readonly RoutedUICommand NewPageCommand;

        /// <summary>
        /// Items for the save menu: SaveTemplateAs is removed while the template has no name and
        /// added back once it is named or saved.
        /// </summary>
        private Property<ObservableCollection<RoutedUICommand>> templateSaveCommands;
        /// <summary>
        /// Holds the editing view model; a change to its CurrentPage runs LoadCurrentPage, which
        /// rebuilds the design surface.
        /// </summary>
        private readonly PrincipalHolder<TemplateViewModel> templateViewModelHolder;
        /// <summary>
        /// Reads and writes TemplateName on whichever editing view model the holder currently has.
        /// </summary>
        private PrincipalProperty<TemplateViewModel, string> templateNameProperty;
        /// <summary>
        /// Holds a second TemplateViewModel over the same template, used only for paging; its
        /// CurrentPage changes are applied to the editing view model.
        /// </summary>
        private readonly PrincipalHolder<TemplateViewModel> pageNavigationTemplateViewModelHolder;
        // Allows us to detect changes to the template margins
        private readonly PrincipalHolder<MarginSettings> templateMarginsHolder;
        /// <summary>
        /// The margin indicator marks the printable area in pixels and is recomputed from the
        /// margin settings in OnTemplateMarginsPropertyChanged.
        /// </summary>
        private readonly Property<double> marginIndicatorWidthProperty;
        private readonly Property<double> marginIndicatorHeightProperty;
        private readonly Property<double> marginIndicatorHorizontalOffsetProperty;
        private readonly Property<double> marginIndicatorVerticalOffsetProperty;
        /// <summary>
        /// Holds the info record whose IsDefault and IsFavorite flags are exposed; NewTemplate,
        /// LoadTemplate and saving a new template replace it.
        /// </summary>
        private readonly PrincipalHolder<TemplateInfo> templateInfoHolder;
        private readonly PrincipalProperty<TemplateInfo, bool> isFavoriteProperty;
        private readonly PrincipalProperty<TemplateInfo, bool> isDefaultProperty;
        /// <summary>
        /// Its PaperSize chooses between A4 and the other page size for TemplateEditorHeight and
        /// TemplateEditorWidth.
        /// </summary>
        private readonly PrincipalHolder<IReportConfiguration> configurationHolder;
        /// <summary>
        /// Set only through the HeaderNode and FooterNode setters, which move the add/remove event
        /// subscriptions to the new node.
        /// </summary>
        private TemplateEditorContainerNodeViewModel headerNode;
        private TemplateEditorContainerNodeViewModel footerNode;
        /// <summary>
        /// The page whose TemplateComponents collection is observed so that added components get a
        /// node on the design surface.
        /// </summary>
        private PageViewModel currentPageViewModel;
        /// <summary>
        /// Maps the zoom labels in scalingFactors to factors, starting at 1.0.
        /// </summary>
        private MappedViewModelProperty<string, double> templateScalingProperty;
        private readonly Property<string> templateScalingTextProperty;
        private readonly Property<double> templateScalingValueProperty;
        /// <summary>
        /// While true, each new FitToPageScalingFactor is applied as the zoom; a manual zoom change
        /// sets it to false and FitPageExecuted sets it back.
        /// </summary>
        private bool fitToPage;
        private double fitToPageScalingFactor;
        private readonly Property<bool> isTemplateOpenProperty;
        private readonly Property<bool> isBusyProperty;
        /// <summary>
        /// OnEvent raises IsBusy at once, and Expire clears it only at ApplicationIdle priority, so
        /// the busy state lasts until the queued UI work has run.
        /// </summary>
        private readonly EventHystereses isBusyHystereses;
        private readonly Property<string> templateEditorTitle;
        /// <summary>
        /// When false, CloseTemplate discards changes without asking; the open methods set it for
        /// one call and put it back to true.
        /// </summary>
        private bool promptForChanges;
        private ViewModelPropertyFactory<TemplateEditorViewModel> propertyFactory;
        private PropertyFactory<TemplateEditorViewModel> templateEditorPropertyFactory;
        private PropertyFactory<TemplateEditorViewModel, TemplateViewModel> templateViewModelPropertyFactory;
        private PropertyFactory<TemplateEditorViewModel, TemplateInfo> infoPropertyFactory;
        /// <summary>
        /// Last template passed to LoadTemplate; the LoadedTemplate setter disposes it when a
        /// different one replaces it.
        /// </summary>
        private ITemplate loadedTemplate;
        /// <summary>
        /// Label and factor pairs for the zoom choices, ordered from largest to smallest.
        /// </summary>
        private static List<Tuple<string, double>> scalingFactors;
        private const string TwoHundredPercent = "200%";
        private const string HundredFiftyPercent = "150%";
        private const string HundredPercent = "100%";
        private const string SeventyFivePercent = "75%";
        private const string FiftyPercent = "50%";
        /// <summary>
        /// Template most recently loaded, opened from the toolbar or created blank by the
        /// constructor.
        /// </summary>
        private ITemplate template;
        private TemplateInfo templateInfo;


        public ITemplateService TemplateService { get; }
        public IMessageBoxService MessageBoxService { get; }

        /// <summary>
        /// ClassType has to be set before the commands are created, since each command is
        /// registered against it.
        /// </summary>
        static TemplateEditorViewModel()
        {
            ClassType = typeof(TemplateEditorViewModel);
            Logger = LogManager.GetCurrentClassLogger();

            TemplateScalingPropertyName = GetPropertyName(x => x.TemplateScaling);
            TemplateScalingTextPropertyName = GetPropertyName(x => x.TemplateScalingText);
            TemplateScalingValuePropertyName = GetPropertyName(x => x.TemplateScalingValue);
            TemplateNamePropertyName = GetPropertyName(x => x.TemplateName);
            IsBusyPropertyName = GetPropertyName(x => x.IsBusy);
            MarginIndicatorWidthPropertyName = GetPropertyName(x => x.MarginIndicatorWidth);
            MarginIndicatorHeightPropertyName = GetPropertyName(x => x.MarginIndicatorHeight);
            MarginIndicatorHorizontalOffsetPropertyName = GetPropertyName(x => x.MarginIndicatorHorizontalOffset);
            MarginIndicatorVerticalOffsetPropertyName = GetPropertyName(x => x.MarginIndicatorVerticalOffset);
            IsTemplateOpenPropertyName = GetPropertyName(x => x.IsTemplateOpen);
            CurrentPageNumberPropertyName = GetPropertyName(x => x.CurrentPageNumber);
            TemplateEditorTitlePropertyName = GetPropertyName(x => x.TemplateEditorTitle);
            TemplateSaveCommandsPropertyName = GetPropertyName(x => x.TemplateSaveCommands);

            NewTemplateCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.NewTemplatePhrase);
            OpenTemplateCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.OpenTemplatePhrase);
            CloseTemplateCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(CloseTemplateCommand));
            SaveTemplateCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SaveTemplatePhrase);
            SaveTemplateAsCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SaveTemplateAsPhrase);
            SetDefaultCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SetDefaultPhrase);
            SetFavoriteCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SetFavoritePhrase);
            ViewReportCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.ViewReportPhrase);
            PrintCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.PrintPhrase);
            PropertiesCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.PropertiesPhrase);
            FitPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(FitPageCommand));
            FirstPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(FirstPageCommand));
            PreviousPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(PreviousPageCommand));
            NextPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(NextPageCommand));
            LastPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(LastPageCommand));
            NewPageCommand = GuiUtil.CreateRoutedUICommand(ClassType, nameof(NewPageCommand));

            // Each label matches its factor, e.g. "75%" maps to 0.75; TemplateScalingText accepts
            // other percentages as well.
            scalingFactors = new List<Tuple<string, double>>
            {
                new Tuple<string, double>(TwoHundredPercent, 2),
                new Tuple<string, double>(HundredFiftyPercent, 1.5),
                new Tuple<string, double>(HundredPercent, 1),
                new Tuple<string, double>(SeventyFivePercent, 0.75),
                new Tuple<string, double>(FiftyPercent, 0.5)
            };
        }

        /// <summary>
        /// The order matters: every holder, property and factory is created before the final
        /// branch, because NewTemplate and LoadTemplate read and write them. With no template,
        /// NewTemplate goes through CloseTemplate, which queues the blank template's load on the
        /// dispatcher, so the load runs after the constructor returns.
        /// </summary>
        public TemplateEditorViewModel(ITemplateService templateService, IMessageBoxService messageBoxService, ITemplate template, bool promptChanges = true)
        {
            RegisterClassCommandBinding(ClassType, NewTemplateCommand, NewTemplateExecuted, NewTemplateCanExecute);
            RegisterClassCommandBinding(ClassType, OpenTemplateCommand, OpenTemplateExecuted, OpenTemplateCanExecute);
            RegisterClassCommandBinding(ClassType, CloseTemplateCommand, CloseTemplateExecuted, CloseTemplateCanExecute);
            RegisterClassCommandBinding(ClassType, SaveTemplateCommand, SaveTemplateExecuted, SaveTemplateCanExecute);
            RegisterClassCommandBinding(ClassType, SaveTemplateAsCommand, SaveTemplateAsExecuted, SaveTemplateAsCanExecute);
            RegisterClassCommandBinding(ClassType, SetDefaultCommand, SetDefaultExecuted, SetDefaultCanExecute);
            RegisterClassCommandBinding(ClassType, SetFavoriteCommand, SetFavoriteExecuted, SetFavoriteCanExecute);
            RegisterClassCommandBinding(ClassType, ViewReportCommand, ViewReportExecuted, ViewReportCanExecute);
            RegisterClassCommandBinding(ClassType, PrintCommand, PrintExecuted, PrintCanExecute);
            RegisterClassCommandBinding(ClassType, PropertiesCommand, PropertiesExecuted, PropertiesCanExecute);
            RegisterClassCommandBinding(ClassType, FitPageCommand, FitPageExecuted, FitPageCanExecute);
            RegisterClassCommandBinding(ClassType, FirstPageCommand, FirstPageExecuted, FirstPageCanExecute);
            RegisterClassCommandBinding(ClassType, PreviousPageCommand, PreviousPageExecuted, PreviousPageCanExecute);
            RegisterClassCommandBinding(ClassType, NextPageCommand, NextPageExecuted, NextPageCanExecute);
            RegisterClassCommandBinding(ClassType, LastPageCommand, LastPageExecuted, LastPageCanExecute);
            RegisterClassCommandBinding(ClassType, NewPageCommand, NewPageExecuted, NewPageCanExecute);

            // promptChanges affects only closes made through this instance's CloseTemplate.
            this.promptForChanges = promptChanges;

            TemplateService = templateService;
            MessageBoxService = messageBoxService;

            // Captures the shared reporting configuration once; its paper size fixes the editor
            // page dimensions.
            configurationHolder = new PrincipalHolder<IReportConfiguration>(ReportingFactory.Instance.Configuration);
            // Starts in fit-to-page mode, so the first FitToPageScalingFactor the view supplies
            // becomes the zoom.
            fitToPage = true;
            propertyFactory = new ViewModelPropertyFactory<TemplateEditorViewModel>(OnPropertyChangedEvent);
            // Initial value 1.0 matches the "100%" label given to TemplateScalingText below.
            propertyFactory.CreateProperty(TemplateScalingPropertyName, "", "", out templateScalingProperty, new Mapper<string, double>(scalingFactors), 1.0);
            propertyFactory.CreateProperty(TemplateScalingTextPropertyName, out templateScalingTextProperty, HundredPercent);
            propertyFactory.CreateProperty(TemplateScalingValuePropertyName, out templateScalingValueProperty, 1.0);
            propertyFactory.CreateProperty(IsBusyPropertyName, out isBusyProperty, false);
            propertyFactory.CreateProperty(TemplateSaveCommandsPropertyName, out templateSaveCommands);
            // Both save commands start in the list; LoadTemplate removes Save As again if the
            // loaded template has no name.
            templateSaveCommands.Value = new ObservableCollection<RoutedUICommand>{ SaveTemplateCommand, SaveTemplateAsCommand };

            TemplateComponentsViewModel = new TemplateComponentsViewModel();
            GraphSource = new TemplateEditorGraphSource(this);

            // The handler reruns LoadCurrentPage whenever the editing view model changes page,
            // which keeps GraphSource showing that page's components.
            templateViewModelHolder = new PrincipalHolder<TemplateViewModel>();
            templateViewModelHolder.Add(x => x.CurrentPage,
                (sender, args) =>
                {
                    LoadCurrentPage();
                } );
            templateViewModelPropertyFactory = new PropertyFactory<TemplateEditorViewModel, TemplateViewModel>(templateViewModelHolder, OnPropertyChangedEvent);
            // TemplateName is bound to the holder, so it follows each newly loaded editing view
            // model.
            templateViewModelPropertyFactory.CreateProperty(p => p.TemplateName, m => m.TemplateName, out templateNameProperty);

            // The cast with as gives null when the service's selection is not a TemplateInfo; the
            // holder then starts empty.
            templateInfo = TemplateService.SelectedTemplateInfo as TemplateInfo;
            templateInfoHolder = new PrincipalHolder<TemplateInfo>(templateInfo);
            infoPropertyFactory = new PropertyFactory<TemplateEditorViewModel, TemplateInfo>(templateInfoHolder, OnPropertyChangedEvent);
            infoPropertyFactory.CreateProperty(x => x.IsDefault, m => m.IsDefault, out isDefaultProperty);
            infoPropertyFactory.CreateProperty(x => x.IsFavorite, m => m.IsFavorite, out isFavoriteProperty);

            // CurrentPage changes go to OnSelectedPageChanged; the CanGoTo flags are passed to
            // OnPropertyChangedEvent so that listeners hear of them.
            pageNavigationTemplateViewModelHolder = new PrincipalHolder<TemplateViewModel>();
            pageNavigationTemplateViewModelHolder.Add(x => x.CurrentPage, OnSelectedPageChanged);
            pageNavigationTemplateViewModelHolder.Add(x => x.CanGoToFirstPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Add(x => x.CanGoToLastPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Add(x => x.CanGoToNextPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Add(x => x.CanGoToPreviousPage, OnPropertyChangedEvent);
            // Any property change on the held MarginSettings recomputes the margin indicator and
            // moves the header and footer nodes.
            templateMarginsHolder = new PrincipalHolder<MarginSettings>();
            templateMarginsHolder.PrincipalsPropertiesChanged += OnTemplateMarginsPropertyChanged;
            // These properties are created without initial values and get theirs from the margin
            // handler, LoadTemplate and UnloadTemplate.
            templateEditorPropertyFactory = new PropertyFactory<TemplateEditorViewModel>(OnPropertyChangedEvent);
            templateEditorPropertyFactory.CreateProperty(MarginIndicatorWidthPropertyName, out marginIndicatorWidthProperty);
            templateEditorPropertyFactory.CreateProperty(MarginIndicatorHeightPropertyName, out marginIndicatorHeightProperty);
            templateEditorPropertyFactory.CreateProperty(MarginIndicatorHorizontalOffsetPropertyName, out marginIndicatorHorizontalOffsetProperty);
            templateEditorPropertyFactory.CreateProperty(MarginIndicatorVerticalOffsetPropertyName, out marginIndicatorVerticalOffsetProperty);
            templateEditorPropertyFactory.CreateProperty(IsTemplateOpenPropertyName, out isTemplateOpenProperty);
            templateEditorPropertyFactory.CreateProperty(TemplateEditorTitlePropertyName, out templateEditorTitle);

            // The first action marks the view busy; the second queues the reset on the application
            // dispatcher instead of clearing the flag on the spot.
            isBusyHystereses = new EventHystereses(
                () =>
                {
                    isBusyProperty.Value = true;
                },
                () =>
                {
                    Application.Current.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        isBusyProperty.Value = false;
                    }));
                },
                100000);

            // A null template starts a blank one through NewTemplate; otherwise the given template
            // is marked as not new and loaded at once, on this call.
            if (template == null)
            {
                NewTemplate();
                this.template = templateService.BlankTemplate;
            }
            else
            {
                IsNewTemplate = false;
                this.template = template;
                LoadTemplate(template);
            }
        }

        public bool IsBusy => isBusyProperty.Value;

        public string TemplateEditorTitle
        {
            get => templateEditorTitle.Value;
            set => templateEditorTitle.Value = value;
        }

        /// <summary>
        /// The new model is stored and announced first; the old one leaves design mode and is
        /// disposed afterwards, and only when it is a different object.
        /// </summary>
        public TemplateViewModel PageNavigationTemplateViewModel
        {
            get => pageNavigationTemplateViewModelHolder.Principal;
            set
            {
                TemplateViewModel oldModel = pageNavigationTemplateViewModelHolder.Principal;
                pageNavigationTemplateViewModelHolder.Principal = value;
                RaisePropertyChangedEvent(nameof(PageNavigationTemplateViewModel));
                if (oldModel != null && !Equals(oldModel, value))
                {
                    oldModel.EndDesignMode();
                    oldModel.Dispose();
                }
            }
        }

        public TemplateComponentsViewModel TemplateComponentsViewModel { get; set; }
        public IViewModelProperty<string> TemplateScaling => templateScalingProperty;

        /// <summary>
        /// Writes go through TemplateScalingTextChanged, which parses the percentage instead of
        /// storing the raw text.
        /// </summary>
        public string TemplateScalingText
        {
            get => templateScalingTextProperty.Value;
            set => TemplateScalingTextChanged(value);
        }

        /// <summary>
        /// The setter also refreshes the text and the shared scaling factor; outside a fit-to-page
        /// update it turns fit mode off.
        /// </summary>
        public double TemplateScalingValue
        {
            get => templateScalingValueProperty.Value;
            set
            {
                templateScalingValueProperty.Value = value;
                TemplateScalingValueChanged();
            }
        }

        /// <summary>
        /// ignoreScalingChanges is raised around the update so that applying the fit factor does
        /// not turn fit mode off. Example: with fitToPage true, a factor of 0.8 sets the zoom to
        /// 0.8 and the text to "80%" and leaves fit mode on. After a manual zoom the factor is only
        /// stored until FitPageExecuted applies it.
        /// </summary>
        public double FitToPageScalingFactor
        {
            get => fitToPageScalingFactor;
            set
            {
                ignoreScalingChanges = true;
                fitToPageScalingFactor = value;
                if (fitToPage)
                {
                    TemplateScalingValue = fitToPageScalingFactor;
                }
                ignoreScalingChanges = false;
            }
        }

        public TemplateEditorGraphSource GraphSource { get; set; }

        /// <summary>
        /// Gives 0 while no editing view model is loaded.
        /// </summary>
        public int CurrentPageNumber => templateViewModelHolder.Principal?.CurrentPageNumber ?? 0;
        public ObservableCollection<RoutedUICommand> TemplateSaveCommands => templateSaveCommands.Value;

        public string TemplateName
        {
            get => templateNameProperty.Value;
            set => templateNameProperty.Value = value;
        }

        public bool IsFavorite
        {
            get => isFavoriteProperty.Value;
            set => isFavoriteProperty.Value = value;
        }

        public bool IsDefault
        {
            get => isDefaultProperty.Value;
            set => isDefaultProperty.Value = value;
        }
        /// <summary>
        /// False while no template is loaded; when true, SaveTemplateCanExecute and
        /// SaveTemplateAsCanExecute disable saving.
        /// </summary>
        public bool IsLocked => 
            templateViewModelHolder.Principal != null && templateViewModelHolder.Principal.Template.Type.Equals(TemplateType.Locked);

        /// <summary>
        /// A4 gives 11.7 * 96 = 1123.2 units; every other paper size gives 11 * 96 = 1056.
        /// </summary>
        public double TemplateEditorHeight
        {
            get
            {
                if (configurationHolder.Principal.PaperSize.Equals(PaperSize.A4))
                {
                    return 11.7 * PixelsPerInch;
                }
                return 11 * PixelsPerInch;
            }
        }

        /// <summary>
        /// A4 gives 8.3 * 96 = 796.8 units; every other paper size gives 8.5 * 96 = 816.
        /// </summary>
        public double TemplateEditorWidth
        {
            get
            {
                if (configurationHolder.Principal.PaperSize.Equals(PaperSize.A4))
                {
                    return 8.3 * PixelsPerInch;
                }
                return 8.5 * PixelsPerInch;
            }
        }

        public double MarginIndicatorHeight
        {
            get => marginIndicatorHeightProperty.Value;
            set => marginIndicatorHeightProperty.Value = value;
        }

        public double MarginIndicatorWidth
        {
            get => marginIndicatorWidthProperty.Value;
            set => marginIndicatorWidthProperty.Value = value;
        }

        public double MarginIndicatorVerticalOffset
        {
            get => marginIndicatorVerticalOffsetProperty.Value;
            set => marginIndicatorVerticalOffsetProperty.Value = value;
        }

        public double MarginIndicatorHorizontalOffset
        {
            get => marginIndicatorHorizontalOffsetProperty.Value;
            set => marginIndicatorHorizontalOffsetProperty.Value = value;
        }

        public bool IsTemplateOpen
        {
            get => isTemplateOpenProperty.Value;
            set => isTemplateOpenProperty.Value = value;
        }

        /// <summary>
        /// A null or empty name counts as new, which disables Save As, Set Default and Set Favorite
        /// and picks the new-template warning on close.
        /// </summary>
        public bool IsNew =>
            string.IsNullOrEmpty(templateNameProperty.Value);

        /// <summary>
        /// Assigning the template already held does nothing, so reloading the same instance does
        /// not dispose it; any other value disposes the previous one first.
        /// </summary>
        private ITemplate LoadedTemplate
        {
            set
            {
                if (Equals(loadedTemplate, value))
                {
                    return;
                }
                loadedTemplate?.Dispose();
                loadedTemplate = value;
            }
        }

        /// <summary>
        /// Swaps the editing view model without raising a change of its own; the holder's
        /// CurrentPage subscription moves to the new model, and the old model leaves design mode
        /// and is disposed.
        /// </summary>
        private TemplateViewModel TemplateViewModel
        {
            set
            {
                TemplateViewModel oldModel = templateViewModelHolder.Principal;
                templateViewModelHolder.Principal = value;
                if (oldModel != null && !Equals(oldModel, value))
                {
                    oldModel.EndDesignMode();
                    oldModel.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the outgoing header node and detaches its handlers, then subscribes the new
        /// node so components moved into or out of the header are mirrored on the page.
        /// </summary>
        private TemplateEditorContainerNodeViewModel HeaderNode
        {
            set
            {
                if (headerNode != null)
                {
                    headerNode.Dispose();
                    headerNode.TemplateNodeAdded -= ContainerNodeOnTemplateComponentAdded;
                    headerNode.TemplateNodeRemoved -= ContainerNodeOnTemplateComponentRemoved;
                }
                headerNode = value;
                if (value != null)
                {
                    headerNode.TemplateNodeAdded += ContainerNodeOnTemplateComponentAdded;
                    headerNode.TemplateNodeRemoved += ContainerNodeOnTemplateComponentRemoved;
                }
            }
        }

        /// <summary>
        /// Assigning the node already held returns early; otherwise the old footer is disposed and
        /// unsubscribed, and the new one takes over the handlers.
        /// </summary>
        private TemplateEditorContainerNodeViewModel FooterNode
        {
            set
            {
                if (Equals(footerNode, value))
                {
                    return;
                }
                if (footerNode != null)
                {
                    footerNode.Dispose();
                    footerNode.TemplateNodeAdded -= ContainerNodeOnTemplateComponentAdded;
                    footerNode.TemplateNodeRemoved -= ContainerNodeOnTemplateComponentRemoved;
                }
                footerNode = value;
                if (value != null)
                {
                    footerNode.TemplateNodeAdded += ContainerNodeOnTemplateComponentAdded;
                    footerNode.TemplateNodeRemoved += ContainerNodeOnTemplateComponentRemoved;
                }
            }
        }

        /// <summary>
        /// Height given to both header and footer when a template loads;
        /// OnTemplateMarginsPropertyChanged reuses it to place the footer.
        /// </summary>
        public double InitialCalculatedHeight { get; set; }
        public bool IsNewTemplate { get; set; }

        /// <summary>
        /// Needs a loaded editing view model, which places the new component at the given point.
        /// </summary>
        public void AddComponent(IReportComponentType componentType, Point componentLocation)
        {
            templateViewModelHolder.Principal.AddComponent(componentType, componentLocation);
        }

        /// <summary>
        /// Adds straight to the current page and needs LoadCurrentPage to have run; the collection
        /// handler then creates the node on the design surface.
        /// </summary>
        public void AddComponent(TemplateComponentViewModel componentViewModel)
        {
            currentPageViewModel.AddComponent(componentViewModel.TemplateComponent);
        }

        public void RemoveComponent(TemplateEditorNodeViewModel templateEditorNodeViewModel)
        {
            templateViewModelHolder.Principal.RemoveComponent(templateEditorNodeViewModel.TemplateComponentViewModel);
        }

        /// <summary>
        /// A null string gives null; otherwise the editing view model deserializes a copy, which is
        /// wrapped in a design-mode view model using design-time data.
        /// </summary>
        public TemplateComponentViewModel CopyComponent(string serializedComponent)
        {
            if (serializedComponent != null)
            {
                return new TemplateComponentViewModel(templateViewModelHolder.Principal.CopyComponent(serializedComponent),
                                                      true,
                                                      ReportingFactory.Instance.DesignTimeDataProvider);
            }
            return null;
        }

        /// <summary>
        /// Marks the view busy first and queues the load on the current thread's dispatcher, so the
        /// busy state can show before loading starts; LoadTemplate ends the busy period when it
        /// finishes.
        /// </summary>
        public void LoadTemplateAsync(ITemplate template)
        {
            isBusyHystereses.OnEvent();
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action( () => LoadTemplate(template) ));
        }

        /// <summary>
        /// Z-indices are normalised before any view model reads them. The template is stored and
        /// its change flag cleared, so loading alone does not count as an edit.
        /// </summary>
        public void LoadTemplate(ITemplate template)
        {
            if (template == null)
            {
                return;
            }
            Mouse.SetCursor(Cursors.Wait);
            MigrateLegacyTemplateZIndices(template);
            LoadedTemplate = template;
            this.template = template;
            (this.template as Template)?.ResetIsChanged();
            try
            {
                // The header and footer built below read the MarginIndicator values, which
                // OnTemplateMarginsPropertyChanged derives from these margin settings.
                templateMarginsHolder.Principal = template.Configuration.MarginSettings;
                TemplateViewModel loadedTemplateViewModel = new TemplateViewModel(template, 
                                                                                          true, 
                                                                                          ReportingFactory.Instance.DesignTimeDataProvider, 
                                                                                          configurationHolder.Principal, 
                                                                                          ReportingFactory.Instance.TemplateDialogService);
                // The footer's height is used when it is positive, otherwise 60: a footer of 90
                // gives 90 for header and footer, and a footer of 0 gives 60.
                InitialCalculatedHeight = loadedTemplateViewModel.Footer.Height > 0 || loadedTemplateViewModel.Footer.Height > TemplateEditorHeight / 2.0 ? loadedTemplateViewModel.Footer.Height : InitialHeaderFooterHeight;
                HeaderNode = new TemplateEditorContainerNodeViewModel(loadedTemplateViewModel.Header, 
                                                                      template.Configuration, 
                                                                      true, 
                                                                      MarginIndicatorHorizontalOffset, 
                                                                      MarginIndicatorVerticalOffset)
                             {
                                 Height = InitialCalculatedHeight, 
                                 Width = MarginIndicatorWidth, 
                                 Position = new Point(MarginIndicatorHorizontalOffset, MarginIndicatorVerticalOffset),
                                 Content = Resources.HeaderPhrase,
                                 CanResizeVerticallyDown = true,
                                 CanResizeVerticallyUp = false
                             };
                
                // The footer's top edge is the page height minus the vertical margin offset and
                // the footer height; e.g. a Letter page with a one-inch top margin gives 1056 - 96
                // - 60 = 900.
                double footerPosition = TemplateEditorHeight - MarginIndicatorVerticalOffset - InitialCalculatedHeight;
                FooterNode = new TemplateEditorContainerNodeViewModel(loadedTemplateViewModel.Footer,
                                                                      template.Configuration, 
                                                                      false, 
                                                                      MarginIndicatorHorizontalOffset, 
                                                                      footerPosition)
                             {
                                 Height = InitialCalculatedHeight, 
                                 Width = MarginIndicatorWidth,
                                 Position = new Point(MarginIndicatorHorizontalOffset, footerPosition),
                                 Content = Resources.FooterPhrase,
                                 CanResizeVerticallyDown = false,
                                 CanResizeVerticallyUp = true
                             };
                // A new template is never default or favourite; an existing one takes the
                // service's selected info, or false flags when nothing is selected.
                if (IsNewTemplate)
                {
                    IsDefault = false;
                    IsFavorite = false;
                }
                else
                {
                    ITemplateInfo ti = TemplateService.SelectedTemplateInfo;
                    if (ti != null)
                    {
                        templateInfoHolder.Principal = ti as TemplateInfo;
                        IsFavorite = ti.IsFavorite;
                        IsDefault = ti.IsDefault;
                    }
                    else
                    {
                        IsDefault = false;
                        IsFavorite = false;
                    }
                }
                // Assigned after both nodes exist, because LoadCurrentPage, which the holder runs
                // on page changes, adds headerNode and footerNode to GraphSource.
                TemplateViewModel = loadedTemplateViewModel;

                // A separate instance over the same template, so paging commands act on it and
                // OnSelectedPageChanged moves the editing model to match.
                PageNavigationTemplateViewModel = new TemplateViewModel(template,
                                                                        true,
                                                                        ReportingFactory.Instance.DesignTimeDataProvider,
                                                                        configurationHolder.Principal,
                                                                        ReportingFactory.Instance.TemplateDialogService);

                TemplateComponentsViewModel.Template = template;
                IsTemplateOpen = true;
                // IsTemplateOpen was set just above, so an unnamed template always gets the New
                // Template title, and Save As is taken out of the menu.
                if (TemplateName == null)
                {
                    if (templateSaveCommands.Value.Contains(SaveTemplateAsCommand))
                        templateSaveCommands.Value.Remove(SaveTemplateAsCommand);

                    templateEditorTitle.Value = IsTemplateOpen ? $"{Resources.TemplateEditorPhrase} - New Template" : Resources.TemplateEditorPhrase;
                }
                else
                {
                    if (!templateSaveCommands.Value.Contains(SaveTemplateAsCommand))
                        templateSaveCommands.Value.Add(SaveTemplateAsCommand);

                    templateEditorTitle.Value = Resources.TemplateEditorPhrase + " - " + TemplateName;
                }

                // Clears the change flags raised while the view models and nodes were being built,
                // so closing right after a load does not prompt.
                ResetAll();
            }
            catch (Exception e)
            {
                // A load failure is shown to the user, logged, and undone through UnloadTemplate,
                // so the editor returns to a closed state.
                System.Windows.MessageBox.Show("Unable to load template", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                Logger.Error(e);
                UnloadTemplate();
            }
            // Runs after both a successful and a failed load and ends the busy period that
            // LoadTemplateAsync began.
            isBusyHystereses.Expire();
        }

        /// <summary>
        /// Renumbers the z-indices of the header, the footer and each page; null or empty
        /// collections are skipped because Min and Max throw on an empty sequence.
        /// </summary>
        private static void MigrateLegacyTemplateZIndices(ITemplate template)
        {
            if (template == null)
            {
                return;
            }
            if (template.Header != null)
            {
                if (template.Header.TemplateComponents?.Count > 0)
                    UpdateTemplateContainerZIndices(template.Header);
            }
            if (template.Footer != null)
            {
                if (template.Footer.TemplateComponents?.Count > 0)
                    UpdateTemplateContainerZIndices(template.Footer);
            }
            foreach (Page page in template.Pages)
            {
                if (page.TemplateComponents?.Count > 0)
                    UpdateTemplatePage(page.TemplateComponents);
            }
        }

        /// <summary>
        /// Stacking after renumbering follows collection order, not the old values: indices 5, 2, 9
        /// become 1, 2, 3. Only the minimum and maximum are compared, so a set such as 1, 3, 2 or
        /// 1, 1, 3 is kept as it is.
        /// </summary>
        private static void UpdateTemplateContainerZIndices(TemplateContainer templateHeader)
        {
            short minZIndex = Convert.ToInt16(templateHeader.TemplateComponents.Min(c => c.ZIndex));
            short maxZIndex = Convert.ToInt16(templateHeader.TemplateComponents.Max(c => c.ZIndex));
            // The container is left untouched when the lowest index is MinimumZIndex and the
            // highest is the component count, so components numbered 1..n keep their stacking.
            if (minZIndex == MinimumZIndex && maxZIndex == MinimumZIndex + templateHeader.TemplateComponents.Count - 1)
                return;
            int i = MinimumZIndex;
            foreach (TemplateComponent templateComponent in templateHeader.TemplateComponents)
            {
                // Each loop moves the index one step at a time until it equals i, so the component
                // ends with exactly the value i.
                if (templateComponent.ZIndex < i)
                    while (templateComponent.ZIndex < i) templateComponent.ZIndex++;
                if (templateComponent.ZIndex > i)
                    while (templateComponent.ZIndex > i) templateComponent.ZIndex--;
                i++;
            }
        }

        /// <summary>
        /// Applies the same renumbering rule to one page's components: 1 to n in collection order,
        /// unless the minimum is already 1 and the maximum already n.
        /// </summary>
        private static void UpdateTemplatePage(ObservableCollection<TemplateComponent> pageTemplateComponents)
        {
            short minZIndex = Convert.ToInt16(pageTemplateComponents.Min(c => c.ZIndex));
            short maxZIndex = Convert.ToInt16(pageTemplateComponents.Max(c => c.ZIndex));
            if (minZIndex == MinimumZIndex && maxZIndex == MinimumZIndex + pageTemplateComponents.Count - 1)
                return;
            int i = MinimumZIndex;
            foreach (TemplateComponent templateComponent in pageTemplateComponents)
            {
                if (templateComponent.ZIndex < i)
                    while (templateComponent.ZIndex < i) templateComponent.ZIndex++;
                if (templateComponent.ZIndex > i)
                    while (templateComponent.ZIndex > i) templateComponent.ZIndex--;
                i++;
            }
        }

        /// <summary>
        /// Detaches the collection and container handlers, unloads the header, footer and graph,
        /// and disposes the page's component view models, both template view models, the loaded
        /// template and the margin settings. It then restores the bare title and marks nothing
        /// open.
        /// </summary>
        public void UnloadTemplate()
        {
            if (currentPageViewModel != null)
            {
                currentPageViewModel.TemplateComponents.CollectionChanged -= CurrentPageTemplateComponentsOnCollectionChanged;
            }
            if (headerNode != null)
            {
                headerNode.TemplateNodeAdded -= ContainerNodeOnTemplateComponentAdded;
                headerNode.TemplateNodeRemoved -= ContainerNodeOnTemplateComponentRemoved;
            }
            headerNode?.UnloadAll();
            if (footerNode != null)
            {
                footerNode.TemplateNodeAdded -= ContainerNodeOnTemplateComponentAdded;
                footerNode.TemplateNodeRemoved -= ContainerNodeOnTemplateComponentRemoved;
            }
            footerNode?.UnloadAll();
            GraphSource.Unload();
            if (templateViewModelHolder.Principal != null)
            {
                if (currentPageViewModel != null)
                {
                    currentPageViewModel.TemplateComponents.CollectionChanged -= CurrentPageTemplateComponentsOnCollectionChanged;
                    if (currentPageViewModel.TemplateComponents != null && currentPageViewModel.TemplateComponents.Count > 0)
                    {
                        // The component view models are disposed before the collection is cleared,
                        // so none is left behind undisposed once the list is empty.
                        foreach (TemplateComponentViewModel o in currentPageViewModel.TemplateComponents)
                        {
                            o.Dispose();
                        }
                        currentPageViewModel.TemplateComponents.Clear();
                    }
                }
            }
            templateViewModelHolder.Principal?.Dispose();

            pageNavigationTemplateViewModelHolder.Principal?.Dispose();

            loadedTemplate?.Dispose();
            (this.TemplateComponentsViewModel?.Template as Template)?.Dispose();
            templateMarginsHolder.Principal?.Dispose();
            templateEditorTitle.Value = Resources.TemplateEditorPhrase;
            IsTemplateOpen = false;
            IsNewTemplate = false;
        }

        /// <summary>
        /// Rebuilds the design surface for the editing view model's current page. The old nodes and
        /// the old page handler are removed, then the header and footer are added back with one
        /// node per component on the new page. Only then is the new page's collection watched.
        /// </summary>
        private void LoadCurrentPage()
        {
            headerNode?.Unload();
            footerNode?.Unload();
            GraphSource.Unload();
            if (currentPageViewModel != null)
            {
                currentPageViewModel.TemplateComponents.CollectionChanged -= CurrentPageTemplateComponentsOnCollectionChanged;
            }

            if (templateViewModelHolder.Principal != null)
            {
                GraphSource.AddNode(headerNode);
                GraphSource.AddNode(footerNode);
                headerNode?.Load();
                footerNode?.Load();
                currentPageViewModel = templateViewModelHolder.Principal.CurrentPage;
                if (currentPageViewModel.TemplateComponents != null)
                {
                    if (currentPageViewModel.TemplateComponents?.Count > 0)
                    {
                        foreach (TemplateComponentViewModel templateComponentViewModel in currentPageViewModel.TemplateComponents)
                        {
                            GraphSource.AddNode(new TemplateEditorNodeViewModel(templateComponentViewModel));
                        }
                    }
                }
            }

            if (currentPageViewModel != null && currentPageViewModel.TemplateComponents != null)
            {
                currentPageViewModel.TemplateComponents.CollectionChanged += CurrentPageTemplateComponentsOnCollectionChanged;
            }

            RaisePropertyChangedEvent(CurrentPageNumberPropertyName);
        }

        /// <summary>
        /// Handles only Add. An item already wrapped by a node in GraphSource is skipped, so a
        /// component that arrives both through the graph and through the collection gets just one
        /// node.
        /// </summary>
        private void CurrentPageTemplateComponentsOnCollectionChanged(object sender, 
                                                                      NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object newItem in notifyCollectionChangedEventArgs.NewItems)
                {
                    if (GraphSource.InternalItems.FirstOrDefault(i => i is TemplateEditorNodeViewModel 
                                                                      && (i as TemplateEditorNodeViewModel).TemplateComponentViewModel == (newItem as TemplateComponentViewModel) ) == null)
                    {
                        GraphSource.AddNode(new TemplateEditorNodeViewModel(newItem as TemplateComponentViewModel));
                    }
                }
            }
        }

        /// <summary>
        /// Dropping a component into the header or footer takes it off the page, so it is never
        /// held by both.
        /// </summary>
        private void ContainerNodeOnTemplateComponentAdded(TemplateEditorNodeViewModel templateEditorNodeViewModel)
        {
            templateViewModelHolder.Principal.RemoveComponent(templateEditorNodeViewModel.TemplateComponentViewModel);
        }

        /// <summary>
        /// Removing a component from the header or footer gives it back to the page, whose
        /// collection handler then puts its node back on the surface.
        /// </summary>
        private void ContainerNodeOnTemplateComponentRemoved(TemplateEditorNodeViewModel templateEditorNodeViewModel)
        {
            templateViewModelHolder.Principal.AddComponent(templateEditorNodeViewModel.TemplateComponentViewModel);
        }

        /// <summary>
        /// Sends the navigation model's chosen page to the editing model, whose CurrentPage change
        /// then runs LoadCurrentPage.
        /// </summary>
        private void OnSelectedPageChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (templateViewModelHolder.Principal != null && PageNavigationTemplateViewModel.CurrentPage != null)
                templateViewModelHolder.Principal.GoToPage(PageNavigationTemplateViewModel.CurrentPage.Page);
        }

        /// <summary>
        /// Returns true only when the No callback has run by the time CloseTemplate returns,
        /// meaning the user kept the template; otherwise it returns false.
        /// </summary>
        public bool Close()
        {
            bool cancelled = false;
            CloseTemplate(() =>
            {
                cancelled = false;
            }, 
            () =>
            {
                cancelled = true;
            });
            return cancelled;
        }

        /// <summary>
        /// Asks only when a template is open, something is changed and prompting is on. Yes unloads
        /// and then runs onClose; No runs onCloseRejected and leaves the template loaded. In every
        /// other case any open template is unloaded and onClose always runs.
        /// </summary>
        public void CloseTemplate(Action onClose, Action onCloseRejected)
        {
            if (IsTemplateOpen && IsChanged() && promptForChanges)
            {
                TemplateService.EnsureWindowVisible();
                MessageBoxService.Message = IsNew ? Resources.TemplateNewChangedWarning : Resources.TemplateChangedWarning;
                MessageBoxService.Yes = () =>
                {
                    UnloadTemplate();
                    onClose?.Invoke();
                };
                MessageBoxService.No = onCloseRejected;
                MessageBoxService.ShowDialog();
            }
            else
            {
                if (IsTemplateOpen)
                {
                    UnloadTemplate();
                    ResetAll();
                }
                onClose?.Invoke();
            }
        }

        /// <summary>
        /// Types are matched exactly, so a subclass of either node type keeps its change flag.
        /// Every template-level call is null-conditional, so this is harmless when no template is
        /// loaded.
        /// </summary>
        private void ResetAll()
        {
            foreach (object o in GraphSource.Items)
            {
                if (o.GetType() == typeof(TemplateEditorContainerNodeViewModel))
                {
                    TemplateEditorContainerNodeViewModel node = o as TemplateEditorContainerNodeViewModel;
                    if (node != null && node.IsChanged())
                    {
                        node.ResetIsChanged();
                    }
                }
                else if (o.GetType() == typeof(TemplateEditorNodeViewModel))
                {
                    TemplateEditorNodeViewModel node = o as TemplateEditorNodeViewModel;
                    if (node != null && node.IsChanged())
                    {
                        node.ResetIsChanged();
                    }
                }
            }

            // Clears the flags on the template and its footer, header, configuration and every
            // page, then on the editing view model itself.
            templateViewModelHolder?.Principal?.Template.ResetIsChanged();
            templateViewModelHolder?.Principal?.Template.Footer.ResetIsChanged();
            templateViewModelHolder?.Principal?.Template.Header.ResetIsChanged();
            templateViewModelHolder?.Principal?.Template.Configuration.ResetIsChanged();
            if (templateViewModelHolder?.Principal?.Template.Pages?.Count > 0)
            {
                foreach (Page page in templateViewModelHolder?.Principal?.Template.Pages)
                {
                    page?.ResetIsChanged();
                }
            }
            templateViewModelHolder?.Principal?.ResetIsChanged();
        }

        /// <summary>
        /// Graph nodes are checked first; with no editing view model the answer rests on them
        /// alone. Otherwise the footer, configuration, each page and the header are checked in
        /// turn, and the first change found returns true.
        /// </summary>
        private bool IsChanged()
        {
            bool changed = false;
            foreach (object o in GraphSource.Items)
            {
                if (o.GetType() == typeof(TemplateEditorContainerNodeViewModel))
                {
                    TemplateEditorContainerNodeViewModel node = o as TemplateEditorContainerNodeViewModel;
                    if (node != null && node.IsChanged())
                    {
                        changed = true;
                        break;
                    }
                }
                else if (o.GetType() == typeof(TemplateEditorNodeViewModel))
                {
                    TemplateEditorNodeViewModel node = o as TemplateEditorNodeViewModel;
                    if (node != null && node.IsChanged())
                    {
                        changed = true;
                        break;
                    }
                }
            }

            if (templateViewModelHolder.Principal == null)
                return changed;

            if (changed)
            {
                return true;
            }

            if (templateViewModelHolder.Principal.Template.Footer.IsChanged())
            {
                return true;
            }

            if (templateViewModelHolder.Principal.Template.Configuration.IsChanged())
            {
                return true;
            }

            foreach (Page page in templateViewModelHolder.Principal.Template.Pages)
            {
                if (page.IsChanged())
                {
                    return true;
                }
            }

            if (templateViewModelHolder.Principal.Template.Header.IsChanged())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example with a Letter page and one-inch margins: width 816 - 96 - 96 = 624, height 1056
        /// - 96 - 96 = 864, and both offsets 96. The header keeps its height and moves to the
        /// offsets. The footer is re-placed with the same formula LoadTemplate uses.
        /// </summary>
        private void OnTemplateMarginsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (templateMarginsHolder.Principal != null)
            {
                MarginIndicatorWidth = TemplateEditorWidth - 
                                       (templateMarginsHolder.Principal.LeftMargin * PixelsPerInch) - 
                                       (templateMarginsHolder.Principal.RightMargin * PixelsPerInch);
                MarginIndicatorHeight = TemplateEditorHeight -
                                        (templateMarginsHolder.Principal.TopMargin * PixelsPerInch) - 
                                        (templateMarginsHolder.Principal.BottomMargin * PixelsPerInch);
                MarginIndicatorHorizontalOffset = templateMarginsHolder.Principal.LeftMargin * PixelsPerInch;
                MarginIndicatorVerticalOffset = templateMarginsHolder.Principal.TopMargin * PixelsPerInch;

                if (headerNode != null)
                {
                    headerNode.Width = MarginIndicatorWidth;
                    headerNode.Position = new Point(MarginIndicatorHorizontalOffset, 
                                                    MarginIndicatorVerticalOffset);
                }
                if (footerNode != null)
                {
                    footerNode.Width = MarginIndicatorWidth;
                    double footerPosition = TemplateEditorHeight -
                                            MarginIndicatorVerticalOffset -
                                            InitialCalculatedHeight;
                    footerNode.Position = new Point(MarginIndicatorHorizontalOffset, 
                                                    footerPosition);
                }
            }
        }
        /// <summary>
        /// Raised only inside the FitToPageScalingFactor setter, so zoom changes made while
        /// applying the fit factor leave fit mode on.
        /// </summary>
        private bool ignoreScalingChanges;
        /// <summary>
        /// Lowest z-index given out when components are renumbered.
        /// </summary>
        private const int MinimumZIndex = 1;
        /// <summary>
        /// Formats the zoom with N0 in the current culture, so 1.5 shows as "150%" and 0.333 as
        /// "33%", and sends the factor to TemplateComponentsFactory.
        /// </summary>
        private void TemplateScalingValueChanged()
        {
            if (!ignoreScalingChanges)
            {
                fitToPage = false;
            }
            templateScalingTextProperty.Value = $"{TemplateScalingValue * 100:N0}%";
            TemplateComponentsFactory.ScalingFactor = TemplateScalingValue;
        }

        /// <summary>
        /// Strips "%" and parses the rest in the current culture: "125%" gives 1.25 and the text
        /// "125%". Unparsable text such as "abc" changes nothing, and the raised change makes
        /// bindings reread the stored text. The value is written to the property directly, so
        /// TemplateScalingValueChanged does not run here.
        /// </summary>
        private void TemplateScalingTextChanged(string newValue)
        {
            if (!ignoreScalingChanges)
            {
                fitToPage = false;
            }
            newValue = newValue.Replace("%", "");
            if (double.TryParse(newValue, out double result))
            {
                templateScalingValueProperty.Value = result / 100.0;
                templateScalingTextProperty.Value = $"{TemplateScalingValue * 100:N0}%";
                TemplateComponentsFactory.ScalingFactor = TemplateScalingValue;
            }
            RaisePropertyChangedEvent(TemplateScalingTextPropertyName);
        }

        /// <summary>
        /// Gives null unless a template is open with an editing view model; otherwise returns the
        /// service's current selection, not an info stored here.
        /// </summary>
        public ITemplateInfo GetOpenTemplate()
        {
            if (!IsTemplateOpen || templateViewModelHolder.Principal == null)
            {
                return null;
            }
            return TemplateService.SelectedTemplateInfo;
        }

        /// <summary>
        /// Queues the service's SelectedTemplate for loading and sets prompting back to true
        /// straight after queuing.
        /// </summary>
        public void OpenTemplate(ITemplateInfo info, bool promptChanges)
        {
            this.promptForChanges = promptChanges;
            LoadTemplateAsync(TemplateService.SelectedTemplate);
            this.promptForChanges = true;
        }

        /// <summary>
        /// Loads synchronously, and only when the service has both a selected template and a
        /// TemplateInfo for it; in every case prompting ends up back at true.
        /// </summary>
        public void OpenTemplateFromToolbarOpenCommand(bool promptChanges)
        {
            this.promptForChanges = promptChanges;
            this.template = TemplateService.SelectedTemplate;
            this.templateInfo = TemplateService.SelectedTemplateInfo as TemplateInfo;
            if (this.template == null || this.templateInfo == null)
            {
                this.promptForChanges = true;
                return;
            }
            LoadTemplate(this.template);
            this.promptForChanges = true;
        }

        private void NewTemplateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NewTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            NewTemplate();
        }

        /// <summary>
        /// The blank template and a TemplateInfo with its EntityId are created before asking to
        /// close the current template. If the close goes ahead the blank template is loaded
        /// asynchronously. If it is refused, the earlier new-template flag and info are restored,
        /// and the service keeps the new blank template.
        /// </summary>
        public void NewTemplate()
        {
            bool wasNewTemplate = IsNewTemplate;
            TemplateInfo previousInfo = templateInfoHolder.Principal;
            IsNewTemplate = true;
            TemplateService.BlankTemplate = new Template();
            IsNewTemplate = true;
            templateInfoHolder.Principal = new TemplateInfo();
            templateInfoHolder.Principal.EntityId = TemplateService.BlankTemplate.EntityId;
            CloseTemplate(() =>
            {
                LoadTemplateAsync(TemplateService.BlankTemplate);
            }, () =>
            {
                IsNewTemplate = wasNewTemplate;
                templateInfoHolder.Principal = previousInfo;
            });
        }

        private void OpenTemplateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The current template is closed first, prompting if needed, and the template browser
        /// opens only when the close is allowed; refusing leaves everything as it was.
        /// </summary>
        private void OpenTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CloseTemplate(() =>
                          {
                              BrowseTemplatesToOpen();
                          },
                          () =>
                          {
                          });
        }

        private void BrowseTemplatesToOpen()
        {
            TemplateService.BrowseTemplatesFromTemplateEditor(true, false, null);
        }

        /// <summary>
        /// Closes the current template, then asynchronously loads the template the service resolves
        /// from the given info.
        /// </summary>
        private void OpenTemplateAsync(ITemplateInfo templateInfo)
        {
            CloseTemplate(() => LoadTemplateAsync(TemplateService.GetTemplateFromInfo(templateInfo)),
                          () =>
                          {
                          });
        }

        private void CloseTemplateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        private void CloseTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Close returns true when the user refused, so the template stays marked open;
            // otherwise it is marked closed.
            IsTemplateOpen = Close();
            IsNewTemplate = false;
        }

        private void SaveTemplateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Locked templates cannot be saved here, nor can anything be saved with no template
            // open.
            e.CanExecute = IsTemplateOpen && !IsLocked;
        }

        /// <summary>
        /// Saves the editing view model's template. Save As becomes available once the template has
        /// been saved. A template that was new then takes the service's selected info, so the
        /// default and favourite commands act on the saved entry.
        /// </summary>
        private void SaveTemplateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            TemplateService.SaveTemplate(templateViewModelHolder.Principal.Template, true);
            if (!templateSaveCommands.Value.Contains(SaveTemplateAsCommand))
            {
                templateSaveCommands.Value.Add(SaveTemplateAsCommand);
                IsChanged();
            }
            if (IsNewTemplate)
            {
                IsNewTemplate = false;
                if (TemplateService.SelectedTemplateInfo is TemplateInfo newInfo)
                {
                    templateInfoHolder.Principal = newInfo;
                }
            }
            Mouse.SetCursor(Cursors.None);
        }

        private void SaveTemplateAsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save As also needs a named template, since IsNew is true while the name is empty.
            e.CanExecute = IsTemplateOpen && !IsLocked && !IsNew;
        }

        /// <summary>
        /// The save runs later on the dispatcher so the busy state can show first; the finally
        /// block ends the busy period even if saving throws.
        /// </summary>
        private void SaveTemplateAsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            isBusyHystereses.OnEvent();
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action( () =>
            {
                try
                {
                    SaveTemplateAs(templateViewModelHolder.Principal.Template);
                }
                finally
                {
                    isBusyHystereses.Expire();
                }
            }));
        }

        /// <summary>
        /// When the service reports failure, a warning is shown and the template is unloaded.
        /// </summary>
        private void SaveTemplateAs(ITemplate template)
        {
            if (!TemplateService.SaveTemplateAs(templateViewModelHolder.Principal.Template))
            {
                global::Ixtador.Wpf.Services.MessageBoxUtil.ShowWarning(Resources.InternalErrorOccurredSavingTemplatePhrase,
                                                                    null,
                                                                    Resources.UnableToSaveTemplateTitle);
                UnloadTemplate();
            }
        }

        private void SetDefaultCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen && !IsNew;
        }

        /// <summary>
        /// Sends the info record currently held, which after a first save is the one the service
        /// selected.
        /// </summary>
        private void SetDefaultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TemplateService.DefaultTemplateInfo = templateInfoHolder.Principal;
        }

        private void SetFavoriteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen && !IsNew;
        }

        /// <summary>
        /// Flips the favourite flag on the held info first, then sends the updated record to the
        /// service.
        /// </summary>
        private void SetFavoriteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            templateInfoHolder.Principal.IsFavorite = !templateInfoHolder.Principal.IsFavorite;
            TemplateService.SetFavorite(templateInfoHolder.Principal);
        }

        private void ViewReportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        /// <summary>
        /// The data provider is switched to design-time data before the template is viewed;
        /// printing does the same below.
        /// </summary>
        private void ViewReportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            ReportingFactory.Instance.DataProvider.IsDesignTime = true;
            TemplateService.ViewTemplate(templateViewModelHolder.Principal.Template);
            Mouse.SetCursor(Cursors.None);
        }

        private void PrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        private void PrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            ReportingFactory.Instance.DataProvider.IsDesignTime = true;
            TemplateService.PrintTemplate(templateViewModelHolder.Principal.Template);
            Mouse.SetCursor(Cursors.None);
        }

        private void PropertiesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        /// <summary>
        /// Opens the configuration editor on the editing view model's configuration.
        /// </summary>
        private void PropertiesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TemplateService.EditTemplateConfiguration(templateViewModelHolder.Principal.Configuration);
        }

        /// <summary>
        /// The paging commands act on the navigation model; the editing model follows through
        /// OnSelectedPageChanged.
        /// </summary>
        private void LastPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pageNavigationTemplateViewModelHolder.Principal != null &&
                           pageNavigationTemplateViewModelHolder.Principal.CanGoToLastPage;
        }

        private void LastPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            pageNavigationTemplateViewModelHolder.Principal.GoToLastPage();
        }

        private void NextPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pageNavigationTemplateViewModelHolder.Principal != null && 
                           pageNavigationTemplateViewModelHolder.Principal.CanGoToNextPage;
        }

        private void NextPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            pageNavigationTemplateViewModelHolder.Principal.GoToNextPage();
        }

        private void PreviousPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pageNavigationTemplateViewModelHolder.Principal != null && 
                           pageNavigationTemplateViewModelHolder.Principal.CanGoToPreviousPage;
        }

        private void PreviousPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            pageNavigationTemplateViewModelHolder.Principal.GoToPreviousPage();
        }

        private void FirstPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pageNavigationTemplateViewModelHolder.Principal != null && 
                           pageNavigationTemplateViewModelHolder.Principal.CanGoToFirstPage;
        }

        private void FirstPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            pageNavigationTemplateViewModelHolder.Principal.GoToFirstPage();
        }

        private void NewPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        /// <summary>
        /// Adds a page through the navigation model, then moves to its last page.
        /// </summary>
        private void NewPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            pageNavigationTemplateViewModelHolder.Principal.AddPage();
            pageNavigationTemplateViewModelHolder.Principal.GoToLastPage();
        }

        private void FitPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsTemplateOpen;
        }

        /// <summary>
        /// Turns fit mode back on and applies the stored fit factor directly, updating the text and
        /// the shared factor the same way TemplateScalingValueChanged does.
        /// </summary>
        private void FitPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            fitToPage = true;
            templateScalingValueProperty.Value = FitToPageScalingFactor;
            templateScalingTextProperty.Value = $"{TemplateScalingValue * 100:N0}%";
            TemplateComponentsFactory.ScalingFactor = TemplateScalingValue;
        }

        /// <summary>
        /// Gives the property name from a lambda such as x =&gt; x.IsBusy, for the static name
        /// fields.
        /// </summary>
        private static string GetPropertyName(Expression<Func<TemplateEditorViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        public void ResetIsChanged()
        {
            ResetAll();
        }

        /// <summary>
        /// Stores the name and rebuilds the title as the editor label, " - " and the name.
        /// </summary>
        public void SetDialogTitle(string templateName)
        {
            templateNameProperty.Value = templateName;
            templateEditorTitle.Value = Resources.TemplateEditorPhrase + " - " + TemplateName;
        }

        /// <summary>
        /// Detaches handlers first, then disposes holders, properties and factories, and then the
        /// base. The null assignments at the end go through the setters, which dispose the current
        /// editing and navigation view models, the header and footer nodes, and the loaded
        /// template.
        /// </summary>
        public override void Dispose()
        {
            if (currentPageViewModel != null)
            {
                currentPageViewModel.TemplateComponents.CollectionChanged -= CurrentPageTemplateComponentsOnCollectionChanged;
            }
            templateViewModelHolder.Remove(x => x.CurrentPage, (sender, args) =>
            {
                LoadCurrentPage();
            });
            pageNavigationTemplateViewModelHolder.Remove(x => x.CurrentPage, OnSelectedPageChanged);
            pageNavigationTemplateViewModelHolder.Remove(x => x.CanGoToFirstPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Remove(x => x.CanGoToLastPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Remove(x => x.CanGoToNextPage, OnPropertyChangedEvent);
            pageNavigationTemplateViewModelHolder.Remove(x => x.CanGoToPreviousPage, OnPropertyChangedEvent);
            templateMarginsHolder.PrincipalsPropertiesChanged -= OnTemplateMarginsPropertyChanged;
            templateNameProperty.PropertyChanged -= OnPropertyChangedEvent;
            isDefaultProperty.PropertyChanged -= OnPropertyChangedEvent;
            isFavoriteProperty.PropertyChanged -= OnPropertyChangedEvent;
            configurationHolder.Dispose();
            TemplateComponentsViewModel.Dispose();
            GraphSource.Dispose();
            templateViewModelHolder.Dispose();
            templateInfoHolder.Dispose();
            templateInfoHolder.Principal = null;
            pageNavigationTemplateViewModelHolder.Dispose();
            templateMarginsHolder.Dispose();
            templateMarginsHolder.Principal?.Dispose();
            templateEditorPropertyFactory.Dispose();
            TemplateScaling.Dispose();
            templateNameProperty.Dispose();
            templateViewModelPropertyFactory.Dispose();
            isDefaultProperty.Dispose();
            isFavoriteProperty.Dispose();
            infoPropertyFactory.Dispose();
            propertyFactory.Dispose();
            base.Dispose();

            TemplateViewModel = null;
            HeaderNode = null;
            FooterNode = null;
            PageNavigationTemplateViewModel = null;
            LoadedTemplate = null;
        }
    }
}
