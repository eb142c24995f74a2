/*
 * Records to-do entries on any kind of target, repeatable on the same target, each with an
 * optional version string and a completion flag.
 */
using System;

namespace Ixtador.Wpf.Attributes
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ToDoAttribute : Attribute
    {
        public ToDoAttribute()
        {

        }


        public ToDoAttribute(string entry )
        {
            Entry = entry;
        }


        /// <summary>
        /// The description argument is stored in Entry, the same property that the one-argument
        /// constructor sets.
        /// </summary>
        public ToDoAttribute(string version, string description )
        {
            Version = version;
            Entry = description;
            
        }


        public string Version { get; set; }


        public string Entry { get; set; }


        public bool IsComplete { get; set; }


        /// <summary>
        /// Concatenates the version, a completion marker and the entry: Version "1.2", IsComplete
        /// true and Entry "Tidy" give "1.2: (Completed) Tidy"; a null or empty version or entry is
        /// left out.
        /// </summary>
        public override string ToString()
        {
            
            
            string summary = string.Empty;

            if ( !string.IsNullOrEmpty( Version )  )
            {
                summary = Version + ": ";
            }

            if ( IsComplete )
            {
                summary = summary + "(Completed) ";
            }
            
            if ( !string.IsNullOrEmpty( Entry ) )
            {
                summary += Entry;
            }

            return summary;

        }
    }
}
