using System;
using System.Windows.Markup;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Xaml
{
    /// <summary>
    /// A markup extension that converts an object to a string.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class ToString : MarkupExtension
    {
        private readonly string value;

        public ToString(object o)
        {
            // The conversion happens once, here. ProvideValue always returns this same string, and
            // later changes to the object are not reflected.
            value = ObjectUtil.ToString(o);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return value;
        }
    }
}
