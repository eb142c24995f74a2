/*
 * Repeatable attribute for any kind of target that ties a Name, and optionally a Context and a
 * Description, to a Version string.
 */
using System;

namespace Ixtador.Wpf.Attributes
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class VersionMapAttribute : Attribute
    {
        public VersionMapAttribute()
        {

        }


        public VersionMapAttribute(string version, string name)
        {
            Version = version;
            Name = name;
        }


        /// <summary>
        /// The middle argument, host, is stored in Context.
        /// </summary>
        public VersionMapAttribute(string version, string host, string name)
        {
            Version = version;
            Name = name;
            Context = host;
        }


        public string Version { get; set; }


        public string Name { get; set; }


        public string Context { get; set; }


        public string Description { get; set; }


        public override string ToString()
        {
            // Version is printed even when it is empty, then Context followed by a dot only when
            // it is set, then Name: "3", "Db" and "Orders" give "3: Db.Orders"; Description is
            // never included.
            string summary = $"{Version}: ";
            if ( !string.IsNullOrEmpty( Context ) )
            {
                summary = summary + $"{Context}.";
            }

            summary += $"{Name}";

            return summary;

        }
    }
}
