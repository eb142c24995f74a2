/*
 * View model for a dialogue that offers four ways to handle tests available on a device: use
 * current, select different, use instrument, or cancel. Four static routed commands are bound to
 * instance handlers, and each handler writes CompletionStatus and then Result. Both values live in
 * Property objects made by a PropertyFactory, which reports changes through OnPropertyChangedEvent
 * under the names computed once in the static constructor.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    /// <summary>
    /// view model for dialogue used when user is asked
    /// how to deal with device having available tests
    /// </summary>
    public class PatientNewTestsOptionViewModel : ViewModel
    {
        // public
        public static readonly string Message;
        public static readonly string CompletionStatusPropertyName;
        public static readonly string ResultPropertyName;

        // private
        private readonly Property<bool?> completionStatusProperty;
        private readonly Property<PatientNewTestOptions> resultProperty;

        static PatientNewTestsOptionViewModel()
        {
            // The first resource line is followed by a blank line, then one phrase per line for
            // current, lookup, instrument and cancel, the same order as the commands.
            Message = String.Format("{0}\n\n{1}\n{2}\n{3}\n{4}", Resources.PatientIdsDontMatch
                                   , Resources.PatientNewTestCurrentPhrase, Resources.PatientNewTestLookupPhrase
                                   , Resources.PatientNewTestInstrumentPhrase, Resources.PatientNewTestCancelPhrase);
            // Property names are taken from lambda expressions, so registration and change
            // notifications use the exact names of the public getters.
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
            ResultPropertyName = GetPropertyName(x => x.Result);
        }

        public PatientNewTestsOptionViewModel()
        {
            // Each command is bound at class level to its handler; the final null argument passes
            // no can-execute handler.
            RegisterClassCommandBinding(ClassType, UseCurrentCommand, UseCurrentExecuted, null);
            RegisterClassCommandBinding(ClassType, SelectDifferentCommand, SelectDifferentExecuted, null);
            RegisterClassCommandBinding(ClassType, UseInstrumentCommand, UseAspExecuted, null);
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted, null);
            // Passing OnPropertyChangedEvent lets a write to a property's Value raise change
            // notification under the name it was registered with.
            propertyFactory = new PropertyFactory<PatientNewTestsOptionViewModel>(OnPropertyChangedEvent);
            // The out parameters assign the readonly fields, which the language allows only inside
            // a constructor.
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            propertyFactory.CreateProperty(ResultPropertyName, out resultProperty);
        }

        // enum

        public enum PatientNewTestOptions
        {
            /// <summary>
            /// CancelTransfer is the only choice paired with a false CompletionStatus.
            /// </summary>
            CancelTransfer, UseCurrent, SelectDifferent, UseInstrument
        };

        // properties

        public PatientNewTestOptions Result => resultProperty.Value;

        /// <summary>
        /// Set to true by the three choice handlers and to false by the cancel handler.
        /// </summary>
        public bool? CompletionStatus => completionStatusProperty.Value;


        // private methods
        private static string GetPropertyName(Expression<Func<PatientNewTestsOptionViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        // class commands

        private static readonly Type ClassType = typeof(PatientNewTestsOptionViewModel);

        /// <summary>
        /// These static initializers read ClassType, which is declared above them, so it is already
        /// set when they run in textual order.
        /// </summary>
        public static readonly RoutedUICommand UseCurrentCommand = GuiUtil.CreateRoutedUICommand(ClassType, "UseCurrent");

        public static readonly RoutedUICommand SelectDifferentCommand = GuiUtil.CreateRoutedUICommand(ClassType, "SelectDifferent");

        public static readonly RoutedUICommand UseInstrumentCommand = GuiUtil.CreateRoutedUICommand(ClassType, "UseIinstrument");

        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");

        // command handlers

        private void UseCurrentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // CompletionStatus is written before Result in every handler.
            completionStatusProperty.Value = true;
            resultProperty.Value = PatientNewTestOptions.UseCurrent;
        }

        private void SelectDifferentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatusProperty.Value = true;
            resultProperty.Value = PatientNewTestOptions.SelectDifferent;
        }

        private void UseAspExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatusProperty.Value = true;
            resultProperty.Value = PatientNewTestOptions.UseInstrument;
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel is the only handler that reports false.
            completionStatusProperty.Value = false;
            resultProperty.Value = PatientNewTestOptions.CancelTransfer;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The property factory is disposed after the base view model.
            propertyFactory.Dispose();
        }

        // private
        private PropertyFactory<PatientNewTestsOptionViewModel> propertyFactory;
    }
}
