using Ixtador.Wpf.Services;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.BrisaLor.Views;
using System.Windows;

namespace ValbeLia.BrisaLor.Services
{
   /// <summary>
   /// Show edit properties for a component.
   /// </summary>
   public class PropertiesService
   {
      /// <summary>
      /// Shows the properties.
      /// </summary>
      /// <param name="configurationViewModel">The configuration viewmodel.</param>
      /// <param name="owner">The owner.</param>
      public static void ShowProperties(IReportComponentConfigurationViewModel configurationViewModel, Window owner)
      {
         // The dialog gets no title or icon and sizes itself to the view.
         Window dialog = new Window
         {
            SizeToContent = SizeToContent.WidthAndHeight,
            Content = new ReportComponentConfigurationView
            {
               DataContext = configurationViewModel
            },
            Owner = owner
         };
         // Modal; returns only after the dialog closes.
         dialog.ShowDialog();
      }

      /// <summary>
      /// Opens a dialog to allow in-line editing of the template component
      /// </summary>
      /// <param name="templateComponent">The source TemplateComponent to edit.</param>
      /// <param name="owner">The owner.</param>
      public static void ShowProperties(TemplateComponent templateComponent, Window owner)
      {
         MessageBoxService messageBoxService = new MessageBoxService();
         using (TemplateComponentConfigurationViewModel viewModel = new TemplateComponentConfigurationViewModel(templateComponent, messageBoxService))
         {
            Window window = WindowBuilder.CreateWindow(viewModel.ConfigurationHeader, new TemplateComponentConfigurationView(), viewModel, owner, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            WindowBuilder.FitWindowToScreen(window);
            // Message boxes raised by the view model are owned by this dialog, not the caller's
            // window.
            messageBoxService.Owner = window;
            // Attached before showing so the view model can act while the window closes.
            window.Closing += viewModel.CloseExecuted;
            window.ShowDialog();
            // Detached before the view model is disposed at the end of the using block.
            window.Closing -= viewModel.CloseExecuted;
         }
      }     
   }
}
