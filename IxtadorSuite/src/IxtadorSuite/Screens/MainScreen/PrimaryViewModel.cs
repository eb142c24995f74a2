/*
 * Declares the state and commands behind the main screen's view model, with no method bodies.
 * Fixed integer positions identify the seven test tabs. Static routed commands cover patient,
 * session, transfer, template, counsel and otoscopy actions. Most state sits in Property and
 * Principal holder objects rather than plain fields, and public string constants carry the names
 * of the exposed properties. Each test area's child view model, and the information panel's, has
 * its own property, and commands are grouped in ArrayLists beside a few flags and firmware version
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Command;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Logging;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.BrisaLor;
using ValbeLia.BrisaLor.Services;
using ValbeLia.BrisaLor.Views;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
using ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz;
using ValbeLia.IxtadorSuite.Screens.MainScreen.OAE;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using Microsoft.Win32;
using Resources = ValbeLia.IxtadorSuite.Properties.Resources;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel : ViewModel
    {
        /// <summary>
        /// Positions 0 through 6, one per tab, in the order audiometry, tympanometry, reflex, wide
        /// band, multi-frequency, otoscope and OAE. Each value is distinct, so a selected index
        /// such as 3 matches exactly one constant, WideBandTabIndex.
        /// </summary>
        private const int AudiometryTabIndex = 0;
        private const int TympanometryTabIndex = 1;
        private const int ReflexTabIndex = 2;
        private const int WideBandTabIndex = 3;
        private const int MultiHzTabIndex = 4;
        private const int OtoscopeTabIndex = 5;
        private const int OaeTabIndex = 6;

        /// <summary>
        /// Static field initializers run in textual order, so this must stay above the commands. If
        /// it were moved below them, every CreateRoutedUICommand call would receive null as the
        /// owner type.
        /// </summary>
        private static readonly Type ClassType = typeof(PrimaryViewModel);

        /// <summary>
        /// Each command is created once per process with this class as owner type. Its second
        /// argument is a localized resource phrase, except where a literal string is passed.
        /// </summary>
        public static readonly RoutedUICommand AboutCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.AboutPhrase);
        public static readonly RoutedUICommand ConfigurationCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.ConfigurationPhrase);
        public static readonly RoutedUICommand ManageTemplatesCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.ManageTemplatesPhrase);
        /// <summary>
        /// This command and NewSession take literal strings rather than resource phrases, so that
        /// text does not change with the resource language.
        /// </summary>
        public static readonly RoutedUICommand CounselCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Counsel");
        public static readonly RoutedUICommand DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.DeletePhrase);
        public static readonly RoutedUICommand HelpCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.HelpLabel);
        public static readonly RoutedUICommand LeftRightGraphsSwapCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SwapPhrase);
        public static readonly RoutedUICommand NewPatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.NewPhrase);
        public static readonly RoutedUICommand NewSessionCommand = GuiUtil.CreateRoutedUICommand(ClassType, "NewSession");
        public static readonly RoutedUICommand NewOtoscopyTestCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.NewTestPhrase);
        public static readonly RoutedUICommand EditOtoscopyTestCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.EditTestPhrase);

        /// <summary>
        /// The transfer commands also take literal strings ("Device", "File"), so their text is
        /// fixed in code.
        /// </summary>
        public static readonly RoutedUICommand TransferCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Device");
        public static readonly RoutedUICommand SingleTransferCommand = GuiUtil.CreateRoutedUICommand(ClassType, "File");
        /// <summary>
        /// This has no initializer, so it holds null until assigned. Because it is static readonly,
        /// only a static constructor of this class can assign it.
        /// </summary>
        public static readonly RoutedUICommand BatchTransferCommand;
        public static readonly RoutedUICommand AssignTestsCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.AssignTestsPhrase);

        public static readonly RoutedUICommand SaveCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.LockSessionPhrase);
        public static readonly RoutedUICommand SaveDraftCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SaveSessionPhrase);
        public static readonly RoutedUICommand SelectPatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SelectPatientPhrase);
        public static readonly RoutedUICommand SelectSessionCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SelectSessionPhrase);
        public static readonly RoutedUICommand CreatePatientListCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.CreatePatientListPhrase);
        public static readonly RoutedUICommand ConfigureCounselCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.OverlayOptionsPhrase);

        public static readonly RoutedUICommand LocalCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Local");
        public static readonly RoutedUICommand ImportCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Import");
        public static readonly RoutedUICommand WirelessCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Wireless");

        /// <summary>
        /// This value differs from the field name: it reads "InformationPanelViewModel", without
        /// "al".
        /// </summary>
        public static readonly string InformationalPanelViewModelName = "InformationPanelViewModel";
        /// <summary>
        /// The holder and property pairs are typed on the object they relate to: device, session,
        /// patient and main office. For example, isEditableProperty and tests are both typed on
        /// Session.
        /// </summary>
        private readonly PrincipalHolder<IDevice> selectedDeviceHolder;
        private readonly PrincipalProperty<IDevice, bool> isSelectedDeviceEnabled;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PrincipalProperty<Session, bool> isEditableProperty;
        private readonly PrincipalProperty<Session, List<Test>> tests;
        private readonly PrincipalHolder<Patient> patientHolder;
        /// <summary>
        /// The child view models are held in Property wrappers rather than bare fields, one per
        /// test tab plus the information panel.
        /// </summary>
        private readonly Property<InformationPanelViewModel> informationPanelViewModelProperty;
        private readonly Property<TympanometryViewModel> tympanometryViewModelProperty;
        private readonly Property<MainWideBandTympanometryViewModel> mainWideBandTympViewModelProperty;
        private readonly Property<MainMultiHzViewModel> multiHzViewModelProperty;
        private readonly Property<AudiometryViewModel> audiometryViewModelProperty;
        private readonly Property<ReflexViewModel> reflexViewModelProperty;
        private readonly Property<OaeViewModel> oaeViewModelProperty;
        private readonly Property<OtoscopyViewModel> otoscopyViewModelProperty;
        private readonly PrincipalHolder<MainOffice> mainOfficeHolder;
        private readonly PrincipalProperty<MainOffice, bool> isCounselModeProperty;
        /// <summary>
        /// This is a bool property whose public name is DummyUiRefresh, matching
        /// DummyUiRefreshPropertyName below.
        /// </summary>
        private readonly Property<bool> uIRefreshProperty;
        private readonly Property<string> patientFullName;

        /// <summary>
        /// Each public string gives the name under which the matching property is exposed. Renaming
        /// a property requires changing its string as well, because the compiler does not check
        /// these values.
        /// </summary>
        public static readonly string AudiometryViewModelPropertyName = "AudiometryViewModel";

        public static readonly string TympanometryViewModelPropertyName = "TympanometryViewModel";

        public static readonly string WideBandTympViewModelPropertyName = "MainWideBandTympViewModel";

        public static readonly string MultiHzViewModelPropertyName = "MultiHzViewModel";

        public static readonly string ReflexViewModelPropertyName = "ReflexViewModel";

        public static readonly string OaeViewModelPropertyName = "OaeViewModel";

        public static readonly string OtoscopyViewModelPropertyName = "OtoscopyViewModel";

        /// <summary>
        /// This is readonly, so it can be set only here or in a constructor. mainOfficeHolder above
        /// is a separate holder typed on MainOffice.
        /// </summary>
        private readonly MainOffice mainOffice;

        /// <summary>
        /// A plain bool that starts false, separate from the isBusyHystereses object declared
        /// below.
        /// </summary>
        private bool isBusy;

        public static readonly string IsSelectedDeviceEnabledPropertyName = "IsSelectedDeviceEnabled";

        public static readonly string PatientFullNamePropertyName = "PatientFullName";

        public static readonly string DummyUiRefreshPropertyName = "DummyUiRefresh";

        public static readonly string AudiogramFormatSelectorPropertyName = "AudiogramFormatSelector";

        public static readonly string TympanometryProbeToneSelectorPropertyName = "TympanometryProbeToneSelector";

        public static readonly string ReflexProbeToneSelectorPropertyName = "ReflexProbeToneSelector";

        public static readonly string WBTympanometryProbeToneSelectorPropertyName = "WBTympanometryProbeToneSelector";

        /// <summary>
        /// There are two independent EventHystereses instances, one paired with busy state and one
        /// with IO activity. ioActivityProperty is the bool exposed as IoActivity.
        /// </summary>
        private readonly EventHystereses isBusyHystereses;

        private readonly EventHystereses ioActivityEventHystereses;

        /// <summary>
        /// These non-generic lists store items as object, so reading an entry requires a cast. They
        /// are created here and are readonly, so each reference is never null, though the contents
        /// can change.
        /// </summary>
        private readonly ArrayList aboutCommands = new ArrayList();

        private readonly ArrayList saveSessionCommands = new ArrayList();

        private readonly ArrayList counselCommands = new ArrayList();

        private readonly ArrayList configureCommands = new ArrayList();

        private readonly ArrayList patientLookupCommands = new ArrayList();
        private readonly ArrayList singleTransferCommands = new ArrayList();
        private readonly ArrayList batchTransferCommands = new ArrayList();
        private readonly ArrayList otoscopyCommands = new ArrayList();
        /// <summary>
        /// Readonly, so it is assigned once. By contrast, templateService and templateEditorWindow
        /// further down stay null until set.
        /// </summary>
        private readonly TemplateManagementViewModel templateManagementViewModel;
        /// <summary>
        /// Each selector is wrapped in a Property, so the whole selector object can be replaced.
        /// Tympanometry, wide band and reflex each keep their own ProbeTone selector.
        /// </summary>
        private readonly Property<EnabledItemSelector<AudiogramFormat>> audiogramFormatSelectorProperty;

        private readonly Property<EnabledItemSelector<ProbeTone>> tympanometryProbeToneSelectorProperty;

        private readonly Property<EnabledItemSelector<ProbeTone>> wbTympanometryProbeToneSelectorProperty;

        private readonly Property<EnabledItemSelector<ProbeTone>> reflexProbeToneSelectorProperty;

        /// <summary>
        /// An int matching the tab constants above. Its value, for example 0, can be compared with
        /// AudiometryTabIndex.
        /// </summary>
        private readonly Property<int> selectedTabItemIndexProperty;

        public static readonly string SelectedTabItemIndexPropertyName = "SelectedTabItemIndex";
        private readonly Property<bool> isAudiometryTabSelectedProperty;

        public static readonly string IsAudiometryTabSelectedPropertyName = "IsAudiometryTabSelected";
        private readonly Property<string> viewReportTooltipProperty;

        public static readonly string ViewReportTooltipPropertyName = "ViewReportTooltip";
        private readonly Property<string> printReportTooltipProperty;

        public static readonly string PrintReportTooltipPropertyName = "PrintReportTooltip";
        private readonly Property<string> saveReportTooltipProperty;

        public static readonly string SaveReportTooltipPropertyName = "SaveReportTooltip";
        private readonly Property<bool> ioActivityProperty;

        public static readonly string IoActivityPropertyName = "IoActivity";
        /// <summary>
        /// This is exposed under the name "IsMultiHzTabVisible", not a name starting with Display.
        /// </summary>
        private readonly Property<bool> displayMultiHzTabProperty;

        public static readonly string DisplayMultiHzTabPropertyName = "IsMultiHzTabVisible";

        private readonly Property<bool> displayWBTabProperty;

        /// <summary>
        /// Pair these by string value. DisplayReflexTabPropertyName ("IsReflexTabVisible") goes
        /// with displayReflexTabProperty just below it. DisplayWBTabPropertyName
        /// ("IsWideBandTabVisible") goes with displayWBTabProperty above it.
        /// </summary>
        public static readonly string DisplayReflexTabPropertyName = "IsReflexTabVisible";
        private readonly Property<bool> displayReflexTabProperty;

        public static readonly string DisplayWBTabPropertyName = "IsWideBandTabVisible";
        /// <summary>
        /// Typed as the WPF Visibility enum rather than bool, so it can hold Visible, Hidden or
        /// Collapsed. Enabling the same combobox is tracked separately as a bool.
        /// </summary>
        private readonly Property<Visibility> displayWideBandProbeToneComboboxProperty;

        public static readonly string DisplayWideBandProbeToneComboboxPropertyName = "DisplayWideBandProbeToneCombobox";
        private readonly Property<bool> isWideBandProbeToneComboboxEnabledProperty;

        public static readonly string IsWideBandProbeToneComboboxEnabledPropertyName = "IsWideBandProbeToneComboboxEnabled";

        /// <summary>
        /// Readonly, so it is set only at declaration or in a constructor. The same holds for
        /// settings further down.
        /// </summary>
        private readonly IConfiguration configuration;

        /// <summary>
        /// A plain flag that starts false. It is not wrapped in a Property, so changing it exposes
        /// nothing by name.
        /// </summary>
        private bool isSourceOfChange;

        private readonly Version otoscopyEnabledAudioStarPro2FirmwareVersion = new Version(8, 13, 0, 0);
        private readonly Version otoscopyEnabledPello2FirmwareVersion = new Version(4, 22, 0, 0);
        private readonly Version otoscopyEnabledTympStarPro2FirmwareVersion = new Version(3, 1, 0, 0);

        /// <summary>
        /// A plain flag that starts false.
        /// </summary>
        private bool sessionTestChanged;
        private readonly ITemplateSettings settings;
        /// <summary>
        /// Not readonly, so it can be reassigned after construction. It starts null, as does
        /// templateEditorWindow.
        /// </summary>
        private TemplateService templateService;
        private TemplateEditorWindow templateEditorWindow;
    }
}
