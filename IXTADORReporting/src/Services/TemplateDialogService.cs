using System.Windows;
using Ixtador.Wpf.Services;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.BrisaLor.Views;

namespace ValbeLia.BrisaLor.Services
{
   /// <summary>
   /// Service used from shared view models for displaying dialogs related to reporting.
   /// </summary>
   public class TemplateDialogService : ITemplateDialogService
   {
      /// <summary>
      /// The template manager.
      /// </summary>
      private readonly ITemplateManager templateManager;

      /// <summary>
      /// Initializes a new instance of the <see cref="TemplateDialogService"/> class.
      /// </summary>
      /// <param name="templateManager">The template manager.</param>
      public TemplateDialogService(ITemplateManager templateManager)
      {
         this.templateManager = templateManager;
      }

      /// <summary>
      /// Shows the template name dialog.
      /// </summary>
      /// <param name="currentName">The currentName.</param>
      /// <param name="templateName">The user-provided template name.</param>
      /// <returns>True if the user inputted a name.</returns>
      public bool ShowTemplateNameDialog(string currentName, out string templateName)
      {
         bool result = false;

         // Set through the property setter, so the initial name is trimmed and null becomes empty.
         using (TemplateNameViewModel viewModel = new TemplateNameViewModel(templateManager) { TemplateName = currentName })
         {
            Window window = WindowBuilder.CreateWindow(ValbeLia.BrisaLor.Properties.Resources.EnterTemplateNamePhrase, new TemplateNameView(), viewModel, GetTemplateEditorWindow(), "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            // A null dialog result counts as cancelled.
            result = window.ShowDialog() ?? false;
            // Callers get an empty string, never null, when the dialog is cancelled.
            templateName = result ? viewModel.TemplateName : "";
         }

         return result;
      }

      /// <summary>
      /// Shows the template properties dialog.
      /// </summary>
      /// <param name="configuration">The configuration of the Template.</param>
      public void ShowTemplatePropertiesDialog(ITemplateConfiguration configuration)
      {
         using (TemplateConfigurationViewModel viewModel = new TemplateConfigurationViewModel(configuration))
         {
            // The owner is null when no template editor window is open.
            Window window = WindowBuilder.CreateWindow(ValbeLia.BrisaLor.Properties.Resources.TemplateProperties, new TemplateConfigurationView(), viewModel, GetTemplateEditorWindow(), "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            WindowBuilder.FitWindowToScreen(window);
            // Applied after fitting to the screen, so the width is capped at 500 whatever the fit
            // chose.
            window.MaxWidth = 500;
            window.ShowDialog();
         }
      }

      /// <summary>
      /// Shows dialog when user is interrogated whether they would like to add a new page.
      /// </summary>
      /// <param name="isOverflow">True if the component to be added uses overflow.</param>
      /// <returns>Whether or not the user responded with yes.</returns>
      public bool ShowAddComponentToNewPageDialog(bool isOverflow)
      {
         string dialogText = Resources.AddComponentToNewPagePhrase;
         if (isOverflow)
         {
            // Overflow components get a different question text under the same title.
            dialogText = Resources.CannotAddOverflowComponentToPagePhrase;
         }

         // Only Yes counts as agreement; No or closing the box returns false.
         return MessageBoxUtil.ShowQuestion(dialogText, MessageBoxButton.YesNo, null, Resources.AddComponentToNewPageTitlePhrase) == MessageBoxResult.Yes;
      }

      /// <summary>
      /// Shows the error message.
      /// </summary>
      /// <param name="errorMessage">Error message to display.</param>
      public void ShowTemplateError(string errorMessage)
      {
         Window owner = GetTemplateEditorWindow();
         if (owner == null)
         {
            MessageBox.Show(errorMessage, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
         }

         MessageBox.Show(
            owner,
            errorMessage,
            "",
            MessageBoxButton.OK,
            MessageBoxImage.Hand);
      }

      /// <summary>
      /// Gets the Template Editor window.
      /// </summary>
      /// <returns>The Template Editor window.</returns>
      private Window GetTemplateEditorWindow()
      {
         foreach (Window window in Application.Current.Windows)
         {
            // The exact type must match, so windows of derived types are skipped; the first match
            // wins.
            if (window.GetType() == typeof(TemplateEditorWindow))
            {
               return window;
            }
         }

         return null;
      }
   }
}
