/*
 * Wraps one report template for the main screen. The template sits in a PrincipalHolder, and its
 * name, favourite and default flags are exposed through properties built from that holder, which
 * raise OnPropertyChangedEvent. Print and save go straight to the report manager for this template
 * and record the action. OnReportCompleted then turns the manager's completion event into a short
 * whisper. Update copies new values into the held template when the ids match, and Dispose removes
 * the constructor's handlers and disposes the holder.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Views;
using ValbeLia.IxtadorSuiteCore;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class ReportTemplateViewModel : ViewModel, IReportTemplateViewModel
    {
        #region Fields

        private readonly PrincipalHolder<TemplateInfo> templateHolder;
        private readonly PrincipalProperty<TemplateInfo, string> templateNameProperty;
        private readonly PrincipalProperty<TemplateInfo, bool> isFavoriteProperty;
        private readonly PrincipalProperty<TemplateInfo, bool> isDefaultProperty;
        private readonly IReportManagerPlugin reportManager;
        private ReportActionTypes reportActionType;
        private bool viewReportInProgress;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// reportManager must be non-null, because the constructor subscribes to its
        /// ReportCompleted event directly.
        /// </summary>
        public ReportTemplateViewModel(ITemplateInfo templateInfo, IReportManagerPlugin reportManager)
        {
            this.reportManager = reportManager;
            ViewReportCommand = new DelegateCommand(ViewReportExecuted);
            PrintReportCommand = new DelegateCommand(PrintReportExecuted);
            SaveReportCommand = new DelegateCommand(SaveReportExecuted);

            reportManager.ReportCompleted += OnReportCompleted;

            reportActionType = ReportActionTypes.None;

            // The 'as' cast gives a null principal when the argument is not a TemplateInfo.
            templateHolder = new PrincipalHolder<TemplateInfo>(templateInfo as TemplateInfo);

            // Each created property pairs a member of the held template (NameString, IsFavorite,
            // IsDefault) with a view model property and reports changes through
            // OnPropertyChangedEvent.
            var factory = new PropertyFactory<ReportTemplateViewModel, TemplateInfo>(templateHolder, OnPropertyChangedEvent);
            factory.CreateProperty(p => p.NameString, m => m.TemplateName, out templateNameProperty);
            factory.CreateProperty(p => p.IsFavorite, m => m.IsFavorite, out isFavoriteProperty);
            factory.CreateProperty(p => p.IsDefault, m => m.IsDefault, out isDefaultProperty);
        }

        #endregion Constructors

        #region Properties

        public ICommand ViewReportCommand { get; set; }

        public ICommand SaveReportCommand { get; set; }
        public ICommand PrintReportCommand { get; set; }

        public TemplateInfo TemplateInfo => templateHolder.Principal;

        public static readonly string TemplateNamePropertyName = TypeUtil.GetPropertyName<ReportTemplateViewModel>(x => x.TemplateName);
        public string TemplateName => templateNameProperty.Value;

        public bool IsFavorite => isFavoriteProperty.Value;

        public bool IsDefault => isDefaultProperty.Value;

        public static readonly string PriorityPropertyName = TypeUtil.GetPropertyName<ReportTemplateViewModel>(x => x.Priority);
        public int Priority { get; }
        #endregion Properties

	

		#region Public Methods

		/// <summary>
		/// Info for any other template, matched by EntityId, is ignored. Matching values are
		/// written onto the held template, which the bound properties read from.
		/// </summary>
		public void Update(ITemplateInfo templateInfo)
        {
            var target = templateHolder.Principal;
            if (target.EntityId != templateInfo.EntityId)
            {
                return;
            }

            target.IsDefault = templateInfo.IsDefault;
            target.IsFavorite = templateInfo.IsFavorite;
            target.Name = templateInfo.Name;
        }

        private void PrintReportExecuted(object obj)
		{
			Mouse.SetCursor(Cursors.Wait);
			if (ReportingFactory.Instance.DataProvider.IsDesignTime)
			{
				ReportingFactory.Instance.DataProvider.IsDesignTime = false;
			}

			reportManager?.PrintReport((ITemplateInfo)TemplateInfo, true);
            reportActionType = ReportActionTypes.Print;
            Mouse.SetCursor(Cursors.None);
        }

        private void SaveReportExecuted(object obj)
		{
			Mouse.SetCursor(Cursors.Wait);
			// A string command parameter is used as the report name. If it is null or empty a name
			// is generated, and if that is also empty nothing is saved and the action type stays
			// unchanged.
			var reportName = obj as string;
            if (string.IsNullOrEmpty(reportName))
            {
                reportName = TemplateManagementViewModel.CreateReportName();
            }

            if (!String.IsNullOrEmpty(reportName))
            {
                reportManager?.SaveReport((ITemplateInfo)TemplateInfo, reportName);
                reportActionType = ReportActionTypes.Save;
            }

            Mouse.SetCursor(Cursors.None);
        }

        /// <summary>
        /// A null or empty result returns early without resetting reportActionType, so the earlier
        /// action remains for the next completion.
        /// </summary>
        private void OnReportCompleted(string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                return;
            }

            if (reportActionType == ReportActionTypes.Print)
            {
                WhisperUtil.ShowWhisper(Properties.Resources.ReportPrintedPhrase, 2.5, 2d);
            }
            else if (reportActionType == ReportActionTypes.Save)
            {
                // Unlike the browse entry, this save whisper shows only the fixed message, without
                // the event's string.
                WhisperUtil.ShowWhisper(Properties.Resources.ReportSavingPhrase, 2.5, 2d);
			}
			reportActionType = ReportActionTypes.None;
		}

        /// <summary>
        /// Base disposal runs first. Then the manager subscription and the three property handlers
        /// are removed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            reportManager.ReportCompleted -= OnReportCompleted;
            templateHolder.Dispose();
            templateNameProperty.PropertyChanged -= OnPropertyChangedEvent;
            isFavoriteProperty.PropertyChanged -= OnPropertyChangedEvent;
            isDefaultProperty.PropertyChanged -= OnPropertyChangedEvent;
        }

        #endregion Public Methods
    }
}
