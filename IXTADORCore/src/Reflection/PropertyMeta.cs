/*
 * Carries reflection data and display flags for one property; ToString returns DisplayName, so
 * lists show the readable name.
 */
using System.Reflection;

namespace ValbeLia.IxtadorCore.Reflection
{
    public class PropertyMeta
    {
        /// <summary>
        /// Position of the property in the array from Type.GetProperties when PropertyMetaList
        /// builds it.
        /// </summary>
        public int Index { get; set; }

        public PropertyInfo PropertyInfo { get; set; }
        public string DisplayName { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsSkip { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }

    }
}
