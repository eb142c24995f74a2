/*
 * Runs a configuration dialog built from six child view models (general, audiometry, report,
 * tympanometry, device and user-configurable fields) and exposes each one as a property for
 * binding. The constructor registers the Cancel, Ok and Apply commands, builds the children,
 * creates the completion-status property and takes on the device child's command bindings. Ok and
 * Apply both save every child in a fixed order, and Ok and Cancel set CompletionStatus to true.
 * Dispose releases the property factory and all six children.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.ConfigurationScreen;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.General;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.UserConfigurable;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
   /// <summary>
   /// Configuration view model.
   /// Logic for configuration screen.
   /// </summary>
   public class ConfigurationViewModel : ViewModel
   {
      /// <summary>
      /// Each name is taken from a lambda expression rather than a string literal and is worked out
      /// once, when the type is initialised.
      /// </summary>
      public static readonly string GeneralViewModelPropertyName =
         GetPropertyName(x => x.GeneralViewModel);
      public static readonly string AudiometryViewModelPropertyName =
         GetPropertyName(x => x.AudiometryConfigurationViewModel);
      public static readonly string ReportViewModelPropertyName =
         GetPropertyName(x => x.ReportViewModel);
      public static readonly string CompletionStatusPropertyName =
         GetPropertyName(x => x.CompletionStatus);
      public static readonly string TympanometryViewModelPropertyName =
         GetPropertyName(x => x.TympanometryConfigurationViewModel);
      public static readonly string DevicesViewModelPropertyName =
         GetPropertyName(x => x.DeviceConfigurationViewModel);
      public static readonly string UserConfigureableFieldsViewModelPropertyName =
         GetPropertyName(x => x.UserConfigureableFieldsViewModel);

      /// <summary>
      /// Static initialisers run in the order they are written, so this must stay above the command
      /// fields; if it moved below them, they would be created with a null owner type.
      /// </summary>
      private static readonly Type ClassType = typeof(ConfigurationViewModel);

      public static readonly RoutedUICommand CancelCommand = 
         GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
      public static readonly RoutedUICommand OkCommand =
         GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
      public static readonly RoutedUICommand ApplyCommand =
         GuiUtil.CreateRoutedUICommand(ClassType, "Apply");

      /// <summary>
      /// Holds null until a command runs; the shown code only ever sets it to true.
      /// </summary>
      private readonly Property<bool?> completionStatusProperty;
      private readonly GeneralViewModel generalViewModel;
      private readonly AudiometryConfigurationViewModel audiometryConfigurationViewModel;
      private readonly ReportViewModel reportViewModel;
      private readonly TympanometryConfigurationViewModel tympanometryConfigurationViewModel;
      private readonly DeviceConfigurationViewModel deviceConfigurationViewModel;
      private readonly UserConfigureableFieldsViewModel userConfigureableFieldsViewModel;
      /// <summary>
      /// Both warn flags start true and are cleared after the first save, so only the first Apply
      /// or Ok in this instance's lifetime asks the general and device children to warn.
      /// </summary>
      private bool warnAboutLanguageChange;
      private bool warnAboutDeviceChange;
      private PropertyFactory<ConfigurationViewModel> propertyFactory;

      public ConfigurationViewModel(IReportManagerPlugin reportManager)
      {
         warnAboutLanguageChange = true;
         warnAboutDeviceChange = true;

         RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted, null);
         RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted, null);
         RegisterClassCommandBinding(ClassType, ApplyCommand, ApplyExecuted, null);

         generalViewModel = new GeneralViewModel(reportManager);
         audiometryConfigurationViewModel = new AudiometryConfigurationViewModel();
         reportViewModel = new ReportViewModel(reportManager);
         tympanometryConfigurationViewModel = new TympanometryConfigurationViewModel();
         deviceConfigurationViewModel = new DeviceConfigurationViewModel();
         userConfigureableFieldsViewModel = new UserConfigureableFieldsViewModel();

         // Change notifications for properties created here go through OnPropertyChangedEvent;
         // CreateProperty hands back the backing property through the out parameter.
         propertyFactory = new PropertyFactory<ConfigurationViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

         // Adds the device child's bindings to this view model's own, so commands handled by the
         // device screen also resolve here.
         CommandBindings.AddRange(deviceConfigurationViewModel.CommandBindings);
      }

      public bool? CompletionStatus
      {
         get { return completionStatusProperty.Value; }
      }

      public ViewModel GeneralViewModel
      {
         get { return generalViewModel; }
      }

      public ViewModel UserConfigureableFieldsViewModel
      {
         get { return userConfigureableFieldsViewModel; }
      }

      public ViewModel AudiometryConfigurationViewModel
      {
         get { return audiometryConfigurationViewModel; }
      }

      public ViewModel ReportViewModel
      {
         get { return reportViewModel; }
      }

      /// <summary>
      /// Write-only; the service is handed straight to the report child and is not stored here.
      /// </summary>
      public IFileNameDialogService OpenImageFileDialogService
      {
         set { reportViewModel.OpenImageFileDialogService = value; }
      }

      public ViewModel TympanometryConfigurationViewModel
      {
         get { return tympanometryConfigurationViewModel; }
      }

      public ViewModel DeviceConfigurationViewModel
      {
         get { return deviceConfigurationViewModel; }
      }

      private static string GetPropertyName(Expression<Func<ConfigurationViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         // Cancel signals completion without calling SaveChanges, so pending edits in the children
         // are not written.
         completionStatusProperty.Value = true;
      }

      private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         // Completion is set before saving, so any handler watching CompletionStatus may run
         // before the children have saved.
         completionStatusProperty.Value = true;
         SaveChanges();
      }

      private void ApplyExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         // Saves but leaves CompletionStatus unchanged.
         SaveChanges();
      }

      /// <summary>
      /// Saves in a fixed order: the device child's Allegro view model saves before tympanometry,
      /// and the device child itself saves after it. For example, a first Apply passes true to both
      /// the general and device saves, and a later Ok passes false to both.
      /// </summary>
      private void SaveChanges()
      {
         generalViewModel.SaveChanges(warnAboutLanguageChange);
         // Cleared right after the general save and before the device save, so if a later step
         // throws, the language warning is still not repeated on the next save.
         warnAboutLanguageChange = false;
         audiometryConfigurationViewModel.SaveChanges();
         reportViewModel.SaveChanges();
         deviceConfigurationViewModel.AllegroViewModel.SaveChanges();
         tympanometryConfigurationViewModel.SaveChanges();
         deviceConfigurationViewModel.SaveChanges(warnAboutDeviceChange);
         warnAboutDeviceChange = false;
         userConfigureableFieldsViewModel.SaveChanges();
      }

      public override void Dispose()
      {
         // The base is disposed first, then the property factory, then the children, in an order
         // unrelated to the save order.
         base.Dispose();

         propertyFactory.Dispose();
         generalViewModel.Dispose();
         tympanometryConfigurationViewModel.Dispose();
         audiometryConfigurationViewModel.Dispose();
         userConfigureableFieldsViewModel.Dispose();
         reportViewModel.Dispose();
         deviceConfigurationViewModel.Dispose();
      }
   }
}
