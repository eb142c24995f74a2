using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValbeLia.IxtadorCore.Reflection
{
    public static class ReflectionUtil
    {
        /// <summary>
        /// Whether the member carries any of the given attributes; false for no attribute types.
        /// </summary>
        public static bool HasAttribute(this MemberInfo member, IEnumerable<Type> attributeTypes)
        {
            return attributeTypes != null && attributeTypes.Any(attributeType => member.IsDefined(attributeType, true));
        }

        public static bool HasAttribute(this MemberInfo member, Type attributeType)
        {
            return member.IsDefined(attributeType, true);
        }
    }
}
