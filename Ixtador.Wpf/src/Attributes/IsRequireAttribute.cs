/*
 * Property-only attribute that must be given a TargetProperty through its only constructor;
 * IsRequire defaults to true, IsSelected to false, and ErrorMessage stays null unless set, and
 * ToString prints the flag and the target.
 */
using System;

namespace Ixtador.Wpf.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]

    public class IsRequireAttribute : Attribute
    {

        public bool IsRequire { get; set; } = true;


        public IsRequireAttribute( string targetProperty )
        {
            TargetProperty = targetProperty;
        }


        public bool IsSelected { get; set; }


        public string TargetProperty { get; set; }


        public string ErrorMessage { get; set; }


        public override string ToString()
        {
            return $"{IsRequire}  Target: {TargetProperty}";
        }
    }


}
