/*
 * Wraps another ICommand, stored in the attached Command property, and gates it with the attached
 * PreCanExecute flag. CanExecute is true only when a wrapped command exists, that command reports
 * true, and the flag (default true) is set. Execute passes straight through to the wrapped
 * command. Changes on either side reach listeners through this object's own CanExecuteChanged: the
 * wrapped command's event is forwarded, and changing the flag raises it directly.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ValbeLia.BrisaLor.Commands
{
  public class CommandWrapper : DependencyObject, ICommand
  {
    public static readonly DependencyProperty CommandProperty =
      DependencyProperty.RegisterAttached(
        "Command",
        typeof(ICommand),
        typeof(CommandWrapper), new PropertyMetadata(null, OnCommandChanged));

    public static ICommand GetCommand(DependencyObject obj)
    {
      return (ICommand)obj.GetValue(CommandProperty);
    }

    public static void SetCommand(DependencyObject obj, ICommand value)
    {
      obj.SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Subscribes to the new wrapped command's CanExecuteChanged so that the wrapper re-raises it
    /// to its own listeners.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var newCommand = e.NewValue as ICommand;
      var commandWrapper = d as CommandWrapper;

      // Assumes d is a CommandWrapper; a null value is not subscribed. The old
      // command's handler is never removed, so rebinding keeps both subscribed.
      if (newCommand != null)
      {
        newCommand.CanExecuteChanged += commandWrapper.CommandCanExecuteChanged;
      }
    }

    private void CommandCanExecuteChanged(object sender, EventArgs e)
    {
      RaiseCanExecuteChanged();
    }

    public event EventHandler CanExecuteChanged;

    public static readonly DependencyProperty PreCanExecuteProperty =
      DependencyProperty.RegisterAttached(
        "PreCanExecute",
        typeof(bool),
        typeof(CommandWrapper),
        new PropertyMetadata(true, OnPreCanExecuteChanged));

    public static bool GetPreCanExecute(DependencyObject obj)
    {
      return (bool)obj.GetValue(PreCanExecuteProperty);
    }

    public static void SetPreCanExecute(DependencyObject obj, bool value)
    {
      obj.SetValue(PreCanExecuteProperty, value);
    }

    /// <summary>
    /// Flipping the flag changes what CanExecute returns, so bound controls are told to query it
    /// again.
    /// </summary>
    private static void OnPreCanExecuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var commandWrapper = d as CommandWrapper;
      commandWrapper.RaiseCanExecuteChanged();
    }

    public void RaiseCanExecuteChanged()
    {
      if (CanExecuteChanged != null)
      {
        CanExecuteChanged(this, new EventArgs());
      }
    }

    public void Execute(object parameter)
    {
      var command = GetCommand(this);
      command.Execute(parameter);
    }

    /// <summary>
    /// For example, flag false with a wrapped command returning true gives false, and no wrapped
    /// command gives false whatever the flag.
    /// </summary>
    public bool CanExecute(object parameter)
    {
      var preCanExecute = GetPreCanExecute(this);
      var command = GetCommand(this);

      if (command != null)
      {
        var canExecute = command.CanExecute(parameter);

        return preCanExecute && canExecute;
      }
      else
      {
        return false;
      };
    }
  }
}
