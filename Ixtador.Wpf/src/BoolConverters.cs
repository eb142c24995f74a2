/*
 * Specializes BoolToValueConverter. One class swaps true and false. The other maps bools to
 * strings and sets no values in its constructor.
 */
using System;
using System.Windows;

namespace Ixtador.Wpf
{
    public class BoolInverterConverter : BoolToValueConverter<bool>
    {
        public BoolInverterConverter()
        {
            FalseValue = true;
            TrueValue = false;
        }
    }

    public class BoolToStringConverter : BoolToValueConverter<String>
    {
        public BoolToStringConverter()
        {
        }
    }
}
