/*
 * Carries a change's old and new values as T. It can be built, including implicitly, from WPF's
 * DependencyPropertyChangedEventArgs.
 */
using System;

namespace Ixtador.Wpf
{

    public class ChangedEventArgs<T> : EventArgs
    {
        public ChangedEventArgs(T oldVal, T newVal)
        {
            OldValue = oldVal;
            NewValue = newVal;
        }

        /// <summary>
        /// Both values are cast to T, so this throws if either is not a T. A null value only passes
        /// for reference or nullable T.
        /// </summary>
        public ChangedEventArgs(System.Windows.DependencyPropertyChangedEventArgs e)
            : this((T) e.OldValue, (T) e.NewValue)
        {
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }

        public static implicit operator ChangedEventArgs<T>(
            System.Windows.DependencyPropertyChangedEventArgs d)
            => new ChangedEventArgs<T>(d);
    }
}
