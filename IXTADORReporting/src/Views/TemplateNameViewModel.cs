using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.BrisaLor.Views
{
   /// <summary>
   /// View model containing fields used to get a new template name.
   /// </summary>
   public class TemplateNameViewModel : ViewModel
   {
      /// <summary>
      /// The class type.
      /// </summary>
      private static readonly Type ClassType;

      /// <summary>
      /// The name of the template property.
      /// </summary>
      public static readonly string TemplateNamePropertyName;

      /// <summary>
      /// The name of the CompletionStatus property.
      /// </summary>
      public static readonly string CompletionStatusPropertyName;

      /// <summary>
      /// The ok command.
      /// </summary>
      public static readonly RoutedUICommand OkCommand;

      /// <summary>
      /// The cancel command.
      /// </summary>
      public static readonly RoutedUICommand CancelCommand;

      /// <summary>
      /// The template name property.
      /// </summary>
      private readonly Property<string> templateNameProperty;

      /// <summary>
      /// The completion status property.
      /// </summary>
      private readonly Property<bool?> completionStatusProperty;

      /// <summary>
      /// The template manager.
      /// </summary>
      private readonly ITemplateManager templateManager;

      /// <summary>
      /// The property factory.
      /// </summary>
      private PropertyFactory<TemplateNameViewModel> propertyFactory;

      /// <summary>
      /// Initializes static members of the <see cref="TemplateNameViewModel"/> class.
      /// </summary>
      static TemplateNameViewModel()
      {
         // Set first because both commands below are created against this type.
         ClassType = typeof(TemplateNameViewModel);
         // Names come from the property expressions, so a property rename keeps these strings in
         // step.
         TemplateNamePropertyName = GetPropertyName(x => x.TemplateName);
         CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
         OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
         CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
      }

      /// <summary>
      /// gets the property name.
      /// </summary>
      /// <param name="propertyExpression">The expression.</param>
      /// <returns>The property name.</returns>
      private static string GetPropertyName(Expression<Func<TemplateNameViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName<TemplateNameViewModel>(propertyExpression);
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TemplateNameViewModel"/> class.
      /// </summary>
      /// <param name="manager">The template manager.</param>
      public TemplateNameViewModel(ITemplateManager manager)
      {
         // Mandatory because the OK command validates names through this manager.
         templateManager = ArgumentUtil.VerifyMandatoryArgument(manager, "manager");

         // The factory must exist before the properties it creates, and it reports their changes
         // through OnPropertyChangedEvent.
         propertyFactory = new PropertyFactory<TemplateNameViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(TemplateNamePropertyName, out templateNameProperty);
         propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

         RegisterClassCommandBinding(ClassType, OkCommand, OkCommandExecuted, OkCommandCanExecute);
         RegisterClassCommandBinding(ClassType, CancelCommand, CancelCommandExecuted, CancelCommandCanExecute);
      }

      /// <summary>
      /// Gets or sets the template name.
      /// </summary>
      /// <value>
      /// The template name.
      /// </value>
      public string TemplateName
      {
         get
         {
            return templateNameProperty.Value;
         }

         set
         {
            // Null and empty both store an empty string; other values are trimmed, so "  Sales "
            // stores "Sales" and "   " stores an empty string.
            templateNameProperty.Value = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
         }
      }

      /// <summary>
      /// Gets the completion status.
      /// </summary>
      /// <value>
      /// The completion status.
      /// </value>
      public bool? CompletionStatus
      {
         get
         {
            // Stays null until OK succeeds (true) or Cancel runs (false).
            return completionStatusProperty.Value;
         }
      }

      /// <summary>
      /// Determines whether the command can execute.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event args.</param>
      private void CancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = true;
      }

      /// <summary>
      /// Handles the command executed event.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event args.</param>
      private void CancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         // Cancel never checks the name.
         completionStatusProperty.Value = false;
      }

      /// <summary>
      /// Determines whether the command can execute.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event args.</param>
      private void OkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = true;
      }

      /// <summary>
      /// Handles the Ok command event.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event args.</param>
      private void OkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         // An invalid name leaves the status as it was, so no true is ever set for a name the
         // manager rejects.
         if (templateManager.IsValidTemplateName(templateNameProperty.Value))
         {
            completionStatusProperty.Value = true;
         }
      }

      /// <summary>
      /// The dispose method.
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();

         // Runs after base.Dispose.
         propertyFactory.Dispose();
      }
   }
}
