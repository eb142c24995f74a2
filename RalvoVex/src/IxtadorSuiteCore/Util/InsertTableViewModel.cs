/*
 * Holds the state of a dialog that picks the row and column counts of a table to insert. The
 * counts start at 2 rows and 5 columns, and each has a public setter. CompletionStatus stays unset
 * until the OK command stores true or the Cancel command stores false. A caller can read it to
 * learn how the dialog ended. Every value lives in a Property object that the factory creates, and
 * each is registered under a name taken from a lambda.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework.Command;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    /// <summary>
    /// View model for choosing the number of rows and columns of a table to insert.
    /// </summary>
    public class InsertTableViewModel : ViewModel
    {
        /// <summary>
        /// Taking the names from lambdas keeps these strings matched to the property identifiers if
        /// a property is renamed.
        /// </summary>
        public static readonly string RowCountPropertyName = GetPropertyName(x => x.RowCount);
        public static readonly string ColumnCountPropertyName = GetPropertyName(x => x.ColumnCount);
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

        private readonly Property<int> rowCountProperty;
        private readonly Property<int> columnCountProperty;
        private readonly Property<bool?> completionStatusProperty;
        private readonly ICommand cancelCommand;
        private readonly ICommand okCommand;

        public InsertTableViewModel()
        {
            okCommand = new DelegateCommand(OkExecuted);
            cancelCommand = new DelegateCommand(CancelExecuted);

            // The factory receives OnPropertyChangedEvent, and each CreateProperty call registers
            // a property under its static name.
            PropertyFactory<InsertTableViewModel> factory = new PropertyFactory<InsertTableViewModel>(OnPropertyChangedEvent);
            // Unlike the row and column counts, which are passed 2 and 5, completion status gets
            // no value argument.
            factory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            factory.CreateProperty(RowCountPropertyName, out rowCountProperty, 2);
            factory.CreateProperty(ColumnCountPropertyName, out columnCountProperty, 5);
        }

        /// <summary>
        /// There is no setter, so only OkExecuted and CancelExecuted change this value.
        /// </summary>
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        public int RowCount
        {
            get { return rowCountProperty.Value; }
            set { rowCountProperty.Value = value; }
        }

        public int ColumnCount
        {
            get { return columnCountProperty.Value; }
            set { columnCountProperty.Value = value; }
        }

        /// <summary>
        /// The bounds 1 and 8 are only exposed as constants, and the RowCount and ColumnCount
        /// setters do not check them.
        /// </summary>
        public int RowColumnMin
        {
            get { return 1; }
        }

        public int RowColumnMax
        {
            get { return 8; }
        }

        public ICommand OkCommand
        {
            get { return okCommand; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        /// <summary>
        /// The parameter is typed to this class, so the static initializers can write x =&gt;
        /// x.RowCount.
        /// </summary>
        private static string GetPropertyName(Expression<Func<InsertTableViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void OkExecuted()
        {
            completionStatusProperty.Value = true;
        }

        private void CancelExecuted()
        {
            completionStatusProperty.Value = false;
        }
    }
}
