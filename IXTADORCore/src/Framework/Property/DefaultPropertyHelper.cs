/*
 * Builds the serialization key for a property's use-default flag by prefixing its name, so "Width"
 * becomes "UseDefaultWidth".
 */
namespace ValbeLia.IxtadorCore.Framework.Property
{
    public static class DefaultPropertyHelper
    {
        private const string UseDefaultSerializationPrefix = "UseDefault";

        public static string GetUseDefaultValuePropertyName(string name)
        {
            return $"{UseDefaultSerializationPrefix}{name}";
        }
    }
}
