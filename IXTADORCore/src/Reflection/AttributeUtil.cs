using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValbeLia.IxtadorCore.Reflection
{
    /// <summary>
    /// Finds properties by attribute and reads the attributes' members by name.
    /// </summary>
    public static class AttributeUtil
    {
        /// <summary>
        /// The public properties of the type that carry the attribute.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(this Type type, Type attributeType)
        {
            return type.GetProperties().Where(p => p.HasAttribute(attributeType));
        }

        /// <summary>
        /// The named member of each attribute of the type on the member, defaultValue where it is null.
        /// </summary>
        public static IEnumerable<object> GetAttributeValue(this MemberInfo member, Type attributeType, string valueName, object defaultValue)
        {
            return member.GetCustomAttributes(attributeType, true).Select(a => ReadValue(a, valueName) ?? defaultValue).ToList();
        }

        /// <summary>
        /// The named member of the first attribute of the type on the member (null without one). The
        /// attribute's member defaultName, when unset, is given defaultValue first: e.g. a key that
        /// falls back to the property's name.
        /// </summary>
        public static object GetAttributeValue(this MemberInfo member, Type attributeType, string valueName, string defaultName, object defaultValue)
        {
            var attribute = member.GetCustomAttributes(attributeType, true).FirstOrDefault();
            if (attribute == null)
            {
                return null;
            }

            var defaultProperty = attribute.GetType().GetProperty(defaultName);
            if (defaultProperty != null && defaultProperty.GetValue(attribute) == null)
            {
                defaultProperty.SetValue(attribute, defaultValue);
            }
            return ReadValue(attribute, valueName);
        }

        private static object ReadValue(object attribute, string valueName)
        {
            return attribute.GetType().GetProperty(valueName)?.GetValue(attribute);
        }
    }
}
