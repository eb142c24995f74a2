/*
 * Provides a report-template entry with no template of its own (TemplateInfo is null): its view,
 * save and print commands open the template browser over the main window and record the chosen
 * action in reportActionType. Saving takes two steps. The save command only opens the browser, and
 * the TemplateSelectedForMainScreenFileBrowse event later saves the selected template under a
 * generated name. When the report manager raises ReportCompleted, a short whisper reports a print
 * or a save, and the recorded action goes back to None. Dispose removes both event handlers the
 * constructor added.
 */
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Views;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public class BrowseReportTemplateViewModel : ViewModel, IReportTemplateViewModel
    {
        #region Fields

        /// <summary>
        /// Last action started from this entry. OnReportCompleted reads it to pick the whisper
        /// message and resets it to None after every completion.
        /// </summary>
        private ReportActionTypes reportActionType;
        private readonly IReportManagerPlugin reportManager;

        #endregion Fields

        #region Constructors

        public BrowseReportTemplateViewModel(IReportManagerPlugin reportManager)
        {
            this.reportManager = reportManager;

            ViewReportCommand = new DelegateCommand(ViewReportTemplateExecuted);
            SaveReportCommand = new DelegateCommand(SaveReportTemplateExecuted);
            PrintReportCommand = new DelegateCommand(PrintReportTemplateExecuted);

            reportActionType = ReportActionTypes.None;

            // Subscriptions are skipped when the manager or its template service is null, and
            // Dispose makes the same checks before unsubscribing.
            if (reportManager != null)
            {
                reportManager.ReportCompleted += OnReportCompleted;
                if (reportManager.TemplateService != null)
                {
                    reportManager.TemplateService.TemplateSelectedForMainScreenFileBrowse += TemplateService_TemplateSelectedForMainScreenFileBrowse;
                }
            }
        }

        #endregion Constructors

        #region Properties

        public ICommand ViewReportCommand { get; set; }

        public ICommand SaveReportCommand { get; set; }
        public ICommand PrintReportCommand { get; set; }

        /// <summary>
        /// There is no backing template, so Update has nothing to change and the favourite, default
        /// and priority values below are constants.
        /// </summary>
        public TemplateInfo TemplateInfo => null;

        public string TemplateName => Properties.Resources.BrowsePhrase;

        public bool IsFavorite => false;

        public bool IsDefault => false;

        public int Priority => 99;
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Does nothing, since there is no held template to refresh.
        /// </summary>
        public void Update(ITemplateInfo templateInfo)
        {

        }

        private void ViewReportTemplateExecuted(object obj)
		{
			Mouse.SetCursor(Cursors.Wait);
			// Design-time mode is switched off before any report is produced from the browser.
			if (ReportingFactory.Instance.DataProvider.IsDesignTime)
            {
				ReportingFactory.Instance.DataProvider.IsDesignTime = false;
            }
			// All three commands call the browser with the same first three arguments and differ
			// only in the last two: (false, false) here, (false, true) for save and (true, false)
			// for print.
			reportManager?.TemplateService?.BrowseTemplatesFromTemplateManagementViewModel(false, true, Application.Current.MainWindow, false, false);
            reportActionType = ReportActionTypes.View;
            Mouse.SetCursor(Cursors.None);
        }

        private void SaveReportTemplateExecuted(object obj)
		{
           // Only opens the browser. The save itself runs in
           // TemplateService_TemplateSelectedForMainScreenFileBrowse once a template is chosen, so
           // no cursor or action type is set here.
           reportManager?.TemplateService?.BrowseTemplatesFromTemplateManagementViewModel(false, true, Application.Current.MainWindow, false, true);
        }

        /// <summary>
        /// Acts only when a browser exists, the browse was started from the main screen and a
        /// template is selected. In every other case it returns before touching the cursor.
        /// </summary>
        private void TemplateService_TemplateSelectedForMainScreenFileBrowse()
        {
            if (reportManager?.TemplateService?.TemplateBrowser == null)
            {
                return;
            }

            if (!reportManager.TemplateService.TemplateBrowser.IsFromMainScreenFileBrowse)
            {
                return;
            }

            var templateInfo = reportManager?.TemplateService?.TemplateBrowser?.SelectedTemplate?.TemplateInfo;
            if (templateInfo == null)
            {
                return;
            }

            Mouse.SetCursor(Cursors.Wait);
            if (ReportingFactory.Instance.DataProvider.IsDesignTime)
            {
                ReportingFactory.Instance.DataProvider.IsDesignTime = false;
            }

            // A null name means nothing is saved and the action type stays unchanged.
            var defaultFileName = TemplateManagementViewModel.CreateReportName();
            if (defaultFileName != null)
            {
                reportManager?.SaveReport((ITemplateInfo)templateInfo, defaultFileName);
                reportActionType = ReportActionTypes.Save;
            }

            Mouse.SetCursor(Cursors.None);
        }

        private void PrintReportTemplateExecuted(object obj)
		{
			Mouse.SetCursor(Cursors.Wait);
			if (ReportingFactory.Instance.DataProvider.IsDesignTime)
			{
				ReportingFactory.Instance.DataProvider.IsDesignTime = false;
			}

			reportManager?.TemplateService?.BrowseTemplatesFromTemplateManagementViewModel(false, true, Application.Current.MainWindow, true, false);
            reportActionType = ReportActionTypes.Print;
            Mouse.SetCursor(Cursors.None);

        }

        /// <summary>
        /// A null argument shows nothing. A View action has no branch, so it also shows nothing.
        /// The finally block resets the action even if showing a whisper throws.
        /// </summary>
        private void OnReportCompleted(string obj)
        {
            try
            {
                if (obj != null)
                {
                    if (reportActionType == ReportActionTypes.Print)
                    {
                        WhisperUtil.ShowWhisper(Properties.Resources.ReportPrintedPhrase, 2.5, 2d);
                    }
                    else if (reportActionType == ReportActionTypes.Save)
                    {
                        // The save message is followed, on a new line, by the string passed with
                        // the completion event.
                        WhisperUtil.ShowWhisper(Properties.Resources.ReportSavingPhrase + "\n" + obj, 2.5, 2d);
                    }
                }
            }
            finally
            {
                reportActionType = ReportActionTypes.None;
            }
        }

        public override void Dispose()
		{
            if (reportManager != null)
            {
                reportManager.ReportCompleted -= OnReportCompleted;
                if (reportManager.TemplateService != null)
                {
                    reportManager.TemplateService.TemplateSelectedForMainScreenFileBrowse -= TemplateService_TemplateSelectedForMainScreenFileBrowse;
                }
            }
        }

        #endregion Public Methods
    }
}
