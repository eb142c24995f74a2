/*
 * Holds an IsDefault flag that is true unless the bool constructor passes false; no AttributeUsage
 * restricts where it can be applied.
 */
using System;


namespace Ixtador.Wpf.Attributes
{
    public class IsDefaultAttribute : Attribute
    {
        public bool IsDefault { get; set; } = true;


        public IsDefaultAttribute()
        {

        }


        public IsDefaultAttribute( bool isDefault )
        {
            IsDefault = isDefault;
        }

    }


}
