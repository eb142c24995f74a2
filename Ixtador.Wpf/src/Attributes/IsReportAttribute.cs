/*
 * Property-only attribute that must be given a TargetProperty through its only constructor;
 * IsReport defaults to true, IsSelected to false, and ErrorMessage stays null unless set, and
 * ToString shows only the flag and the target.
 */
using System;

namespace Ixtador.Wpf.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]

    public class IsReportAttribute : Attribute
    {

        public bool IsReport { get; set; } = true;


        public IsReportAttribute( string targetProperty )
        {
            TargetProperty = targetProperty;
        }


        public bool IsSelected { get; set; }


        public string TargetProperty { get; set; }


        public string ErrorMessage { get; set; }


        public override string ToString()
        {
            return $"{IsReport} Target: {TargetProperty}";
        }
    }


}
