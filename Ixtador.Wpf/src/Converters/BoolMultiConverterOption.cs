/*
 * Two options, And and Or, for how boolean values are combined.
 */
namespace Ixtador.Wpf.Converters
{


    public enum BoolMultiConverterOption
    {
        And,
        Or
    }
}
