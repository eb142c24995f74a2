using System;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Util
{
    /// <summary>
    /// The short forms the components use to build their value choosers: an initializer's values
    /// (<c>new Initializer { ... }.ToValueChooser()</c>), saved data
    /// (<c>objectSource.ToValueChooser&lt;ITextComponent&gt;()</c>), and a serializable value whose
    /// type is that of a getter (<c>chooser.ChooseSerializable(x =&gt; x.Configuration, () =&gt; Configuration)</c>).
    /// </summary>
    public static class ValueChooserUtil
    {
        public static IValueChooser<T> ToValueChooser<T>(this T initializer) where T : class
        {
            return new DelegateValueChooser<T>(initializer);
        }

        public static IValueChooser<T> ToValueChooser<T>(this IObjectSource objectSource)
        {
            return new DeserializerValueChooser<T>(objectSource);
        }

        public static Func<string, TResult> ChooseSerializable<T, TResult>(this IValueChooser<T> chooser, Func<T, TResult> f, Func<TResult> getter)
            where TResult : class
        {
            return chooser.ChooseSerializable(f, typeof(TResult));
        }
    }
}
