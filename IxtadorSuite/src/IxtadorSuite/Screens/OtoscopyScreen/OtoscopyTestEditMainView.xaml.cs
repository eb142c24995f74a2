/*
 * Asks for confirmation when the hosting window closes while the view model reports unassigned
 * snapshots. Once the view has loaded, it hooks its window's Closing event. The closing handler
 * casts DataContext to OtoscopyTestEditMainViewModel, so that must be the data context's type.
 */
namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
   using System.ComponentModel;
   using System.Windows;
   using ValbeLia.IxtadorCore.Util;
   using ValbeLia.IxtadorSuite.Domain.ModelEntities;
   using ValbeLia.IxtadorSuite.Properties;
   using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
   using ValbeLia.IxtadorSuiteCore.Util;

   public partial class OtoscopyTestEditMainView
   {
      #region construction and finalization

      public OtoscopyTestEditMainView()
      {
         InitializeComponent();
         Loaded += OtoscopyTestEditMainView_Loaded;
      }

      #endregion construction and finalization

      #region event handling methods

      private void OtoscopyTestEditMainView_Loaded(object sender, RoutedEventArgs e)
      {
         var window = Window.GetWindow(this);
         // GetWindow returns null when the view is not hosted in a window, and then there is no
         // Closing event to hook.
         if (window == null)
         {
            return;
         }

         window.Closing += Window_Closing;
      }

      private void Window_Closing(object sender, CancelEventArgs e)
      {
         var viewModel = (OtoscopyTestEditMainViewModel)DataContext;

         if (viewModel.MatchesUnassignedSnapshotRule())
         {
            // Of the two delegates, only the second changes anything: setting e.Cancel keeps the
            // window open, and WPF honours it only if it runs before this handler returns.
            MainOffice.Instance.AskBeforeDoing(
               () => { },
               Properties.Resources.ConfirmCloseWindowPhrase,
               string.Format(
                  Properties.Resources.DeletingUnassignedSnapshotsPhrase,
                  viewModel.OtoscopySnapshotsListViewModel.UnassignedSnapshotsCount),
               delegate
               {
                  e.Cancel = true;
               },
               false);
         }
      }

      #endregion event handling methods
   }
}
