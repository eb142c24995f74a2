/*
 * Exposes a settable Result, a settable RequestClose callback and a CloseCommand for modal use.
 */
using System;
using System.Windows.Input;

namespace Ixtador.Wpf.Model
{
    public interface IModalAware
    {
        object Result { get; set; }

        Action RequestClose { get; set; }

        ICommand CloseCommand { get; }
    }
}
