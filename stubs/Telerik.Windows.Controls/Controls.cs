// Stand-in for Telerik UI for WPF's base library (namespace Telerik.Windows.Controls, not served here):
// the commands, menus, view-model base and visual-tree helpers that the project's code uses, as plain
// WPF types.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.DragDrop")]

namespace Telerik.Windows.Controls
{
    /// <summary>A command that runs a delegate; CanExecute asks the predicate when there is one.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    /// <summary>Base of view models: raises PropertyChanged.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class RadExpander : Expander
    {
    }

    public class RadContextMenu : ContextMenu
    {
    }

    public class RadMenuItem : MenuItem
    {
    }

    public class RadMenuSeparatorItem : Separator
    {
    }

    /// <summary>Searches of the visual tree.</summary>
    public static class VisualTreeExtensions
    {
        /// <summary>The nearest visual ancestor of type <typeparamref name="T"/>, or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (T)parent;
        }

        /// <summary>Every visual descendant of type <typeparamref name="T"/>, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var count = element == null ? 0 : VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (var descendant in ChildrenOfType<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The first visual descendant of type <typeparamref name="T"/>, or null.</summary>
        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            foreach (var child in ChildrenOfType<T>(element))
            {
                return child;
            }
            return null;
        }
    }
}
