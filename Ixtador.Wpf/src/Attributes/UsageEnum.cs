/*
 * Enumerates three usage kinds: Input, Output and File.
 */
namespace Ixtador.Wpf.Attributes
{
    public enum UsageEnum
    {
        Input,
        Output,
        File,
        
    }
}
