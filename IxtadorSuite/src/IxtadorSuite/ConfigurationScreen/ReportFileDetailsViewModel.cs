#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Reports.Model;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

#endregion

namespace ValbeLia.IxtadorSuite.ConfigurationScreen
{
    /// <summary>
    /// View model for Report File Details
    /// </summary>
    public class ReportFileDetailsViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Command identities and class bindings are keyed on this type, so every instance of the
        /// screen shares the same handlers.
        /// </summary>
        private static readonly Type ClassType = typeof(ReportFileDetailsViewModel);

        #region Property Names
        /// <summary>
        /// Names come from property expressions, so renaming a property keeps these strings in step
        /// with it.
        /// </summary>
        public static readonly string ReportPathPropertyName = GetPropertyName(x => x.ReportPath);
        public static readonly string ReportFileFormatPropertyName = GetPropertyName(x => x.ReportFileFormat);
        public static readonly string ReportFileNameDelimiterPropertyName = GetPropertyName(x => x.ReportFileNameDelimiter);
        public static readonly string ReportDefaultFolderPropertyName = GetPropertyName(x => x.ReportDefaultFolderOption);
        #endregion

        private readonly Property<bool?> completionStatusProperty;

        private readonly ViewModelProperty<string>  reportPathProperty;
        private readonly ViewModelProperty<ReportFileFormats> reportFileFormatProperty;
        private readonly ViewModelProperty<ReportFileFormats> viewPrintReportFileFormatProperty;
        private readonly ViewModelProperty<ReportFileNameDelimiters> reportFileNameDelimiterProperty;
        private readonly ViewModelProperty<ReportFolderOptions> reportDefaultFolderOptionProperty;

        /// <summary>
        /// Together these two lists hold each file name option exactly once: the ordered parts
        /// already chosen here, and the ones still offered for adding in fileNameOptions.
        /// </summary>
        private ObservableCollection<ReportFileNameOptions> selectedList = new ObservableCollection<ReportFileNameOptions>();
        private ObservableCollection<ReportFileNameOptions> fileNameOptions = new ObservableCollection<ReportFileNameOptions>();

        #region ViewModelProperty Name Members

        /// <summary>
        /// Completion status property name
        /// </summary>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

        #endregion

        #region Commands

        #region Dialog Commands
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
        public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
        #endregion

        public static readonly RoutedUICommand MoveItemUpCommand = GuiUtil.CreateRoutedUICommand(ClassType, "MoveItemUp");
        public static readonly RoutedUICommand MoveItemDownCommand = GuiUtil.CreateRoutedUICommand(ClassType, "MoveItemDown");
        public static readonly RoutedUICommand AddItemCommand = GuiUtil.CreateRoutedUICommand(ClassType, "AddItem");
        public static readonly RoutedUICommand RemoveItemCommand = GuiUtil.CreateRoutedUICommand(ClassType, "RemoveItem");
        public static readonly RoutedUICommand ReportPathBrowseCommand = GuiUtil.CreateRoutedUICommand(ClassType, "ReportPathBrowse");
        #endregion
        /// <summary>
        /// A value of -1 means no row of SelectedList is selected; the move and remove commands
        /// stay disabled until a row is.
        /// </summary>
        private int selectedIndex = -1;
        private ReportFileNameOptions selectedItemAdd;
        private List<ReportFileFormats> viewPrintReportFileFormatValues;

        /// <summary>
        /// Open folder browse dialog
        /// </summary>
        IFolderBrowseDialogService openFolderBrowseDialogService;

        /// <summary>
        /// Property factory
        /// </summary>
        private ViewModelPropertyFactory<ReportFileDetailsViewModel> propertyFactory;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ReportFileDetailsViewModel()
        {
            const string ReportFile = "Report File";
            Name = ReportFile;

            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);

            RegisterClassCommandBinding(ClassType, MoveItemUpCommand, MoveItemUpExecuted, MoveItemUpCanExecute);
            RegisterClassCommandBinding(ClassType, MoveItemDownCommand, MoveItemDownExecuted, MoveItemDownCanExecute);
            RegisterClassCommandBinding(ClassType, AddItemCommand, AddItemExecuted, AddItemCanExecute);
            RegisterClassCommandBinding(ClassType, RemoveItemCommand, RemoveItemExecuted, RemoveItemCanExecute);
            RegisterClassCommandBinding(ClassType, ReportPathBrowseCommand, ReportPathBrowseExecuted, ReportPathBrowseCanExecuted);


            // Browsing is enabled only while this dialog service is non-null, so it is created
            // here before any command can run.
            OpenFoldererBrowseDialogService = FileNameDialogBuilder.CreateFolderBrowseDialog("", "");

            // Create Property Factory
            propertyFactory = new ViewModelPropertyFactory<ReportFileDetailsViewModel>(OnPropertyChangedEvent);

            // Start with every option on offer; the loop further down moves the saved ones out,
            // which keeps the two lists disjoint.
            foreach (ReportFileNameOptions val in ValbeLia.IxtadorCore.Framework.Enumeration<ReportFileNameOptions>.Values)
            {
                FileNameOptions.Add(val);
            }

            Configuration config = Configuration.Instance;

            // Note ViewPrint Report File Format Values does not have Jpg and Tiff available as enum values
            viewPrintReportFileFormatValues = new List<ReportFileFormats>(  );
            // These are the only choices offered for view/print reports, in this order.
            viewPrintReportFileFormatValues.Add( ReportFileFormats.Pdf );
            viewPrintReportFileFormatValues.Add( ReportFileFormats.Xps );
            

            // Default View ViewModelProperties with values
            propertyFactory.CreateProperty( ReportFileFormatPropertyName,
                                            Resources.ReportFileFormatPhrase,
                                            Resources.ReportFileFormatToolTip,
                                            out reportFileFormatProperty,
                                            ReportFileFormats.Values,
                                            config.ReportConfiguration.ReportFileFormat );

            // The allowed values here are the Pdf/Xps list rather than all formats, while the
            // saved value is still passed in as is.
            propertyFactory.CreateProperty( ReportFileFormatPropertyName,
                                            Resources.ViewPrintReportFileFormatPhrase,
                                            Resources.ViewPrintReportFileFormatToolTip,
                                            out viewPrintReportFileFormatProperty,
                                            viewPrintReportFileFormatValues,
                                            config.ReportConfiguration.ViewPrintReportFileFormat );

            // If the user saved the setting of Jpg or Tiff, unsupported file types for view print, default to pdf if not supported
            if ( (Equals( this.viewPrintReportFileFormatProperty.Value, ReportFileFormats.Jpg ) ||
                 (Equals( this.viewPrintReportFileFormatProperty.Value, ReportFileFormats.Tiff ) ) ) )
            {
                // This runs after the property exists so the override replaces a saved Jpg or
                // Tiff, which the Pdf/Xps list cannot show; any other saved value is kept.
                this.viewPrintReportFileFormatProperty.Value = ReportFileFormats.Pdf;
            }

            propertyFactory.CreateProperty( ReportFileNameDelimiterPropertyName,
                                            Resources.ReportFileNameDelimiterPhrase,
                                            Resources.ReportFileNameDelimiterToolTip,
                                            out reportFileNameDelimiterProperty,
                                            ReportFileNameDelimiters.Values,
                                            config.ReportConfiguration.ReportFileNameDelimiter );

            propertyFactory.CreateProperty(ReportDefaultFolderPropertyName,
                                            Resources.ReportLocationPhrase,
                                            Resources.ReportLocationToolTip,
                                            out reportDefaultFolderOptionProperty,
                                            ReportFolderOptions.Values,
                                            config.ReportConfiguration.ReportDefaultFolderOption);

            propertyFactory.CreateProperty(ReportPathPropertyName,
                                            Resources.ReportLocationPhrase,
                                            Resources.ReportLocationToolTip,
                                            out reportPathProperty,
                                            config.ReportConfiguration.ReportPath);

            // Went through list and updates visibility properties for the selected column/items and the ones that show up in the combo box

            foreach (ReportFileNameOptions selVal in config.ReportConfiguration.ReportFileNameFormat)
            {
                // Null entries in the saved name format are skipped, so they neither appear as
                // parts nor remove anything from the offered options.
                if (selVal != null)
                {
                    // Parts are appended in their saved order, which is the order they appear in
                    // the file name.
                    SelectedList.Add(selVal);
                    FileNameOptions.Remove(selVal);
                }
            }

            // Ok sets true and Cancel sets false, so whoever observes this value can tell a
            // confirmed screen from a cancelled one.
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
        }
        #endregion 

        #region Properties

        /// <summary>
        /// Index of selected item
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }


        /// <summary>
        /// Selected list of report file name options
        /// </summary>
        public ObservableCollection<ReportFileNameOptions> SelectedList
        {
            get { return selectedList; }
            set { selectedList = value; }
        }

        /// <summary>
        /// Add items from selected list
        /// </summary>
        public ReportFileNameOptions SelectedItemAdd
        {
            get { return selectedItemAdd; }
            set { selectedItemAdd = value; }
        }

        /// <summary>
        /// File name options
        /// </summary>
        public ObservableCollection<ReportFileNameOptions> FileNameOptions
        {
            get { return fileNameOptions; }
            set { fileNameOptions = value; }
        }


        /// <summary>
        /// Remove items from selected list
        /// </summary>
        public ReportFileNameOptions SelectedItemRemove { get; set; }

        /// <summary>
        /// Set Folderer browse dialog
        /// </summary>
        public IFolderBrowseDialogService OpenFoldererBrowseDialogService
        {
            set { this.openFolderBrowseDialogService = value; }
        }

        /// <summary>
        /// Report Path 
        /// </summary>
        public ViewModelProperty<string> ReportPath
        {
            get { return reportPathProperty; }
        }

        /// <summary>
        /// Report file format
        /// </summary>
        public ViewModelProperty<ReportFileFormats> ReportFileFormat
        {
            get { return reportFileFormatProperty; }
        }

        /// <summary>
        /// Report file format for view print related reports
        /// </summary>
        public ViewModelProperty<ReportFileFormats> ViewPrintReportFileFormat
        {
            get { return viewPrintReportFileFormatProperty; }
        }

        /// <summary>
        /// Report Completion Status
        /// </summary>
        public bool? CompletionStatus
        {
            get
            {
                return completionStatusProperty.Value;
            }
        }

        /// <summary>
        /// Report File Name Concatenation Character
        /// </summary>
        public ViewModelProperty<ReportFileNameDelimiters> ReportFileNameDelimiter
        {
            get { return reportFileNameDelimiterProperty; }
        }

        /// <summary>
        /// Report Folder Option
        /// </summary>
        public ViewModelProperty<ReportFolderOptions> ReportDefaultFolderOption {
            get { return reportDefaultFolderOptionProperty; }
        }


        #endregion

        #region Member Methods

        /// <summary>
        /// Move selected items - changes in selected indices, then move ensures list matches selected indices
        /// </summary>
        /// <param name="newIndex">New index</param>
        /// <param name="currentIndex">Original index</param>
        public void MoveItem(int newIndex, int currentIndex)
        {
            // ObservableCollection.Move takes the old index first, then the new one. For the
            // adjacent pair that the up and down commands pass, either order swaps the same two
            // items: (1, 2) and (2, 1) both exchange positions 1 and 2.
            selectedList.Move(newIndex, currentIndex);
        }

        /// <summary>
        /// Move item up
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void MoveItemUpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MoveItem(selectedIndex - 1, selectedIndex);
        }

        /// <summary>
        /// Move item up can execute
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void MoveItemUpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The first row cannot move up, so this needs index 1 or more.
            e.CanExecute = selectedIndex > 0 ;
        }



        /// <summary>
        /// Move item down
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void MoveItemDownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MoveItem(selectedIndex + 1, selectedIndex);
        }

        /// <summary>
        /// Move item down can execute
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void MoveItemDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
                // The last row cannot move down. With 3 parts, only indices 0 and 1 qualify, and
                // no index qualifies when nothing is selected.
                e.CanExecute = selectedIndex >= 0 && selectedIndex < selectedList.Count - 1;
        }

        /// <summary>
        /// Add item to selected list, remove them from fileNameOptions so they don't show up in the combobox anymore
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void AddItemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This guard prevents a part from appearing twice in the file name.
            if (!selectedList.Contains(selectedItemAdd))
            {
                selectedList.Add(selectedItemAdd);
                // Taking the part out of the offered options keeps it from being picked again
                // until it is removed.
                fileNameOptions.Remove(selectedItemAdd);
            }
        }

        /// <summary>
        /// Remove item from selected list, add them to fileNameOptions so they show up as items in the combobox
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void RemoveItemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The command is enabled by selectedIndex, but this handler acts on
            // SelectedItemRemove, so the check stops it from acting on an item that is not in the
            // list.
            if (selectedList.Contains(SelectedItemRemove))
            {
                // A removed part goes back to the end of the offered options, so after add/remove
                // cycles their order no longer follows the enumeration order.
                fileNameOptions.Add(SelectedItemRemove);
                selectedList.Remove(SelectedItemRemove);
            }
        }

        /// <summary>
        /// Add item can execute
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void AddItemCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Nothing can be added until a part is picked in the combo box.
            e.CanExecute = selectedItemAdd != null;
        }

        /// <summary>
        /// Remove item can execute
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void RemoveItemCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This only requires a row to be selected; the Contains check in the handler covers a
            // mismatch with SelectedItemRemove.
            e.CanExecute = selectedIndex >= 0 ;
        }



        /// <summary>
        /// Browse report path
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void ReportPathBrowseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog opens on the path currently entered.
            openFolderBrowseDialogService.FolderPath = reportPathProperty.Value;
            if (this.openFolderBrowseDialogService != null && this.openFolderBrowseDialogService.ShowDialog())
            {
                // The path changes only when the dialog returns true; cancelling it leaves the
                // current value in place.
                this.reportPathProperty.Value = this.openFolderBrowseDialogService.FolderPath;
            }
        }

        /// <summary>
        /// Can browse report path
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void ReportPathBrowseCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // This stays false until a dialog service is set through
            // OpenFoldererBrowseDialogService.
            e.CanExecute = this.openFolderBrowseDialogService != null;
        }

        /// <summary>
        /// Get property name for specified property expression.
        /// </summary>
        /// <param name="propertyExpression">Property expression (e.g. x => x.Prop).</param>
        /// <returns>Property name.</returns>
        static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReportFileDetailsViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Cancel Executed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel only records the outcome; the edited values stay in the properties for the
            // observer to ignore.
            this.completionStatusProperty.Value = false;
        }

        /// <summary>
        /// Ok Executed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.completionStatusProperty.Value = true;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // After Dispose both lists are empty, so nothing should read the chosen parts from
            // this instance afterwards.
            propertyFactory.Dispose();
            selectedList.Clear();
            fileNameOptions.Clear();
        }
        #endregion
    }
}
