/*
 * Holds an IsVisible flag that is true unless the bool constructor passes false; ToString shows
 * just that flag, and default targeting applies.
 */
using System;


namespace Ixtador.Wpf.Attributes
{


    public class IsVisibleAttribute : Attribute
    {
        public bool IsVisible { get; set; } = true;


        public IsVisibleAttribute()
        {

        }


        public IsVisibleAttribute( bool isVisible )
        {
            IsVisible = isVisible;
        }

        public override string ToString()
        {
            return $"{IsVisible}";
        }
    }


}
