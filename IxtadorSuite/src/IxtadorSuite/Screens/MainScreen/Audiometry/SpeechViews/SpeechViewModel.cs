using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Framework.Command;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    /// <summary>
    /// SpeechViewModel.
    /// </summary>
    public class SpeechViewModel : ViewModel
    {
        /// <summary>
        /// The speech measure view model property name.
        /// </summary>
        public static readonly string SpeechMeasureViewModelPropertyName = GetPropertyName(x => x.SpeechMeasureViewModel);
        /// <summary>
        /// The quickSIN result table view model property name
        /// </summary>
        public static readonly string QuickSinResultsTableViewModellPropertyName = GetPropertyName(x => x.QuickSinResultsTableViewModel);
        /// <summary>
        /// The stenger view model property name.
        /// </summary>
        public static readonly string StengerViewModelPropertyName = GetPropertyName(x => x.StengerViewModel);

        /// <summary>
        /// Child panels are kept as concrete types so Refresh and SwapEars can be called, while
        /// some are exposed only as ViewModel for binding.
        /// </summary>
        private readonly SpeechMeasureViewModel speechMeasureViewModel;
        private readonly QuickSinResultsTableViewModel quickSinResultsTableViewModel;
        private readonly BkbTableViewModel bkbTableViewModel;
        private readonly ACTTestViewModel actTestViewModel;
        private readonly IMainOffice mainOffice;

        private readonly PrincipalHolder<Session> sessionHolder;
        private bool isStengerViewExpanded;
        private bool isACTViewExpanded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechViewModel" /> class.
        /// </summary>
        /// <param name="mainOffice">The main office.</param>
        public SpeechViewModel(IMainOffice mainOffice)
        {
            this.mainOffice = mainOffice;

            // The holder is shared with the quick SIN and ACT panels, so replacing its Principal
            // retargets them together.
            this.sessionHolder = new PrincipalHolder<Session> { Principal = (Session) mainOffice.Session };
            // One data provider is shared by the Stenger and BKB panels so both read the same data
            // source.
            var dataProvider = new DataProvider();
            speechMeasureViewModel = new SpeechMeasureViewModel(mainOffice);
            StengerViewModel = new StengerViewModel(dataProvider, TestType.Speech, false);
            // Ear-specific tables start on the primary ear and later follow changes in ear order
            // through SwapEars.
            quickSinResultsTableViewModel = new QuickSinResultsTableViewModel(mainOffice.PrimaryEar, sessionHolder);
            bkbTableViewModel = new BkbTableViewModel(mainOffice.PrimaryEar, dataProvider);
            actTestViewModel = new ACTTestViewModel(sessionHolder, TestType.ACT, false, HorizontalAlignment.Center);

            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

            // Both panels start expanded; the ACT field is set directly, so no change notification
            // is raised for it here.
            this.IsStengerViewExpanded = true;
            this.isACTViewExpanded = true;
        }

        /// <summary>
        /// Gets the speech measure view model.
        /// </summary>
        public ViewModel SpeechMeasureViewModel
        {
            get { return speechMeasureViewModel; }
        }

        /// <summary>
        /// Gets the Stenger ViewModel.
        /// </summary>
        public StengerViewModel StengerViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        public bool IsEditable
        {
            // Editability of the whole speech screen is read from the Stenger panel alone.
            get { return StengerViewModel.IsEditable; }
        }

        /// <summary>
        /// Gets the ViewModel of QuickSinResultsTableViewModel.
        /// </summary>
        public ViewModel QuickSinResultsTableViewModel
        {
            get { return quickSinResultsTableViewModel; }
        }

        /// <summary>
        /// Gets the ViewModel of BkbTableViewModel.
        /// </summary>
        public BkbTableViewModel BkbTableViewModel
        {
            get { return bkbTableViewModel; }
        }

        /// <summary>
        /// Gets the  ACT test view model.
        /// </summary>
        public ACTTestViewModel ACTTestViewModel
        {
            get { return actTestViewModel; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is stenger view expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is stenger view expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsStengerViewExpanded
        {
            get { return isStengerViewExpanded; }
            set { SetProperty(ref isStengerViewExpanded, value, () => IsStengerViewExpanded); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ACT view expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ACT view expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsACTViewExpanded
        {
            get { return isACTViewExpanded; }
            set { SetProperty(ref isACTViewExpanded, value, () => IsACTViewExpanded); }
        }

        /// <summary>
        /// Refreshes the data binding.
        /// </summary>
        public void Refresh()
        {
            // Refresh reaches every child panel; the ACT panel is brought up to date through
            // UpdateData.
            speechMeasureViewModel.Refresh();
            StengerViewModel.Refresh();
            quickSinResultsTableViewModel.Refresh();
            bkbTableViewModel.Refresh();
            actTestViewModel.UpdateData();
        }

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the shared session holder needs updating on a session change; the panels that
            // use it follow from the holder.
            if (e.PropertyName == MainOffice.SessionPropertyName)
            {
                sessionHolder.Principal = (Session)mainOffice.Session;
            }
            else if (e.PropertyName == MainOffice.IsPrimaryEarFirstPropertyName)
            {
                // Flipping which ear comes first swaps the column order in both ear-based tables,
                // and needs no data reload.
                quickSinResultsTableViewModel.SwapEars();
                bkbTableViewModel.SwapEars();
            }

            // Checked on its own, not as another else-if, so the ACT panel reloads whenever the
            // selected test changes, separate from the session and ear checks.
            if (e.PropertyName == MainOffice.CurrentSelectedTestPropertyName)
            {
                actTestViewModel.UpdateData();
            }    
        }

        /// <summary>
        /// Resolves property names from lambdas so the public name constants follow renames.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<SpeechViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
