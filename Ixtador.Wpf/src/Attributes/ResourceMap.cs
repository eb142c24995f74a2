/*
 * Maps properties to resource names per context: each attribute names a context plus a key that is
 * wrapped by an optional prefix and suffix, and the extensions gather the mapped values whose
 * context matches.
 */
using System;

using ValbeLia.IxtadorCore.Reflection;

using Ixtador.Wpf.Model;

using NLog;

namespace Ixtador.Wpf.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ResourceMapAttribute : Attribute
    {
        public ResourceMapAttribute()
        {

        }


        public ResourceMapAttribute(string context, string key = null, string prefix = null, string suffix = null )
        {
            Context = context;
            Key = key;
            Prefix = prefix;
            Suffix = suffix;
        }


        public string Context { get; set; }


        public string Key { get; set; }


        public string Prefix { get; set; }


        public string Suffix { get; set; }


        /// <summary>
        /// Null parts concatenate as empty, so Prefix "lbl_" with Key "Name" and no Suffix gives
        /// "lbl_Name", and an attribute with no key, prefix or suffix gives an empty string.
        /// </summary>
        public string Value { get { return Prefix + Key + Suffix; } }


        public override string ToString()
        {
            return Value;
        }
    }

    public static class ResourceMapExtensions
    {
        /// <summary>
        /// Walks the properties that the GetProperties overload returns for ResourceMapAttribute
        /// and adds one NameValuePair for each value that ResourceMapProperty returns, named after
        /// the property; a property whose context does not match adds nothing, so a type with no
        /// matches yields an empty list.
        /// </summary>
        public static NameValuePairList ResourceMapProperties( this Type type, string context )
        {
            NameValuePairList list = new NameValuePairList();

            foreach (  var p in type.GetProperties(typeof(ResourceMapAttribute)) )
            {
                foreach ( var v in p.ResourceMapProperty( context ) )
                {
                    list.Add(new NameValuePair() { Name = p.Name, Value = v});
                }
            }

            return list;
        }


        public static System.Collections.Generic.List<object> ResourceMapProperty( this System.Reflection.PropertyInfo  property, string context )
        {
            var results = new System.Collections.Generic.List<object>();
                       
            foreach (  string sqlTable in  property.GetAttributeValue( typeof(ResourceMapAttribute), "Context", null ) )
            {
                // Comparison ignores case because both sides are lowered, so "Orders" matches
                // "orders"; context must not be null, since ToLower is called on it for each value
                // checked.
                if ( sqlTable.ToLower() == context.ToLower() )
                {
                    // Each matching context adds one entry, read through GetAttributeValue with
                    // "Key" and the property name passed as further arguments.
                    results.Add( property.GetAttributeValue( typeof(ResourceMapAttribute), "Value", "Key", property.Name ));
                }
            }

            return results;
        }
    }



}
