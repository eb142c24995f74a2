/*
 * Builds one PropertyMeta for each property that Type.GetProperties returns, optionally tied to an
 * object instance. The list can then set values by name or compare two instance-bound lists
 * property by property. Both constructors call Initialize. SetValue and Compare throw unless
 * Instance is set, and among the constructors only the object one sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Reflection
{
    public class PropertyMetaList : List<PropertyMeta>
    {

        /// <summary>
        /// A null instance fails at GetType before Initialize runs, and this path passes no skip
        /// attributes.
        /// </summary>
        public PropertyMetaList(object instance)
        {
            Instance = instance;
            Type = instance.GetType();
            // Initialize appends without clearing, so a second call adds a second set of entries.
            Initialize(null);
        }

        public PropertyMetaList(Type type, List<Type> skipAttributes = null)
        {
            Type = type;
            Initialize(skipAttributes);
        }

        public object Instance { get; set; }

        public Type Type { get; set; }

        public void Initialize(List<Type> skipAttributes)
        {
            var propertyInfos = Type.GetProperties();

            for (int i = 0; i < propertyInfos.Length; i++)
            {
                var propInfo = propertyInfos[i];
                Add(new PropertyMeta
                {
                    PropertyInfo = propInfo,
                    Index = i,
                    IsReadOnly = propInfo.SetMethod == null,
                    DisplayName = IxtadorCore.Util.StringUtil.ParseByCase(propInfo.Name, initialUpper: true),
                    IsSkip = propInfo.HasAttribute(skipAttributes)
                });
            }

        }

        /// <summary>
        /// The property is looked up by exact name on Type; an unknown name is silently ignored,
        /// while a null Instance throws.
        /// </summary>
        public void SetValue(string propertyName, object value)
        {
            if (Instance == null)
                throw new Exception("Instance is null");

            var prop = Type.GetProperty(propertyName);
            if (prop != null)
                prop.SetValue(Instance, value);
        }

        /// <summary>
        /// Maps changed property names to "Property Missing", "Value Change" or "Value Null
        /// Change"; properties that exist only in lst are not reported.
        /// </summary>
        public Dictionary<string, object> Compare(PropertyMetaList lst)
        {
            if (Instance == null || lst.Instance == null)
                throw new Exception("Missing Instance values");

            var dict = new Dictionary<string, object>();

            foreach (var p in this)
            {
                var value = p.PropertyInfo.GetValue(Instance);
                var otherProperty = lst.FirstOrDefault(x => x.PropertyInfo.Name == p.PropertyInfo.Name);
                if (otherProperty == null)
                    //The values don't exist in the other object.  This doesn't mean the properties don't exist.
                    dict.Add(p.PropertyInfo.Name, "Property Missing");
                else
                {
                    var otherValue = otherProperty.PropertyInfo.GetValue(lst.Instance);
                    // The != compares object references, so boxed values such as two equal ints
                    // still go on to the string check; when exactly one side is null, "Value Null
                    // Change" is recorded.
                    if (value != otherValue)
                        if (value != null && otherValue != null)
                        {
                            // Values differ when their strings differ. When ToString yields just
                            // the type name, as List<int> does, the contents decide instead: lists
                            // holding 1,2 and 1,3 print the same text but count as changed.
                            if (value.ToString() != otherValue.ToString()
                                || (value.ToString() == value.GetType().ToString() && !SameContents(value, otherValue)))
                                dict.Add(p.PropertyInfo.Name, "Value Change");
                        }
                        else
                            dict.Add(p.PropertyInfo.Name, "Value Null Change");
                }
            }

            return dict;
        }

        private static bool SameContents(object a, object b)
        {
            // Two enumerables are compared item by item in order with default equality; any other
            // pair falls back to Equals.
            if (a is System.Collections.IEnumerable ea && b is System.Collections.IEnumerable eb)
                return ea.Cast<object>().SequenceEqual(eb.Cast<object>());
            return a.Equals(b);
        }
    }
}
