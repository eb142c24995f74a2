/*
 * Specializes NullValueToValueConverter for bool output and adds no settings of its own.
 */
using System.Windows;

namespace Ixtador.Wpf
{
    public class NullToBoolConverter : NullValueToValueConverter<bool>
    {
        public NullToBoolConverter()
        {
        }
    }
}
