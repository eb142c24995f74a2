/*
 * Holds a registry-style Path and Key, both null after the parameterless constructor, and ToString
 * joins them with one backslash.
 */
using System;


namespace Ixtador.Wpf.Attributes
{
    public class IsRegistryAttribute : Attribute
    {
        public IsRegistryAttribute()
        {

        }


        public IsRegistryAttribute( string path, string key )
        {
            Path = path;
            Key = key;
        }



        public string Key { get; set; }


        public string Path { get; set; }



        public override string ToString()
        {
            // Null parts concatenate as empty, so an attribute with neither part set yields a lone
            // backslash.
            return Path + "\\" + Key;
        }
    }
}
