/*
 * Property-only attribute with a single IsIncluded flag, which is true unless the bool constructor
 * passes false; ToString shows just that flag, as "True" or "False".
 */
using System;

namespace Ixtador.Wpf.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IsCopyAttribute : Attribute
    {
        public bool IsIncluded { get; set; } = true;


        public IsCopyAttribute()
        {

        }


        public IsCopyAttribute( bool isIncluded )
        {
            IsIncluded = isIncluded;
        }


        
        public override string ToString()
        {
            return $"{IsIncluded}";
        }
    }

}
