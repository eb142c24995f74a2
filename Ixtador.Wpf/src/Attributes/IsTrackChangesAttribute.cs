/*
 * Property-only attribute with one IsTracked flag, which is true by default or set through the
 * bool constructor; ToString shows only that flag, as "True" or "False".
 */
using System;

namespace Ixtador.Wpf.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IsTrackChangesAttribute : Attribute
    {
        public bool IsTracked { get; set; } = true;


        public IsTrackChangesAttribute()
        {

        }


        public IsTrackChangesAttribute( bool isTracked )
        {
            IsTracked = isTracked;
        }



        public override string ToString()
        {
            return $"{IsTracked}";
        }
    }

}
