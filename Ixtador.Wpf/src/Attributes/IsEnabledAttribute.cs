/*
 * Holds an IsEnabled flag that is true unless the bool constructor passes false; without
 * AttributeUsage, the default targeting rules apply.
 */
using System;


namespace Ixtador.Wpf.Attributes
{


    public class IsEnabledAttribute : Attribute
    {
        public bool IsEnabled { get; set; } = true;


        public IsEnabledAttribute()
        {

        }


        public IsEnabledAttribute( bool isEnabled )
        {
            IsEnabled = isEnabled;
        }

    }


}
