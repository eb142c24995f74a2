/*
 * Attaches free-text question entries, optionally tagged with a version string, to any kind of
 * target, and may be repeated on the same target.
 */
using System;

namespace Ixtador.Wpf.Attributes
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class QuestionAttribute : Attribute
    {
        public QuestionAttribute()
        {

        }


        public QuestionAttribute( string question )
        {
            Entry = question;
        }


        public QuestionAttribute( string version, string entry )
        {
            Version = version;
            Entry = entry;
        }


        public string Version { get; set; }


        public string Entry { get; set; }


        /// <summary>
        /// Builds "Version: Entry" and drops a part when it is null or empty: Version "2" with
        /// Entry "Why?" gives "2: Why?", an Entry alone gives just the entry, and neither gives an
        /// empty string.
        /// </summary>
        public override string ToString()
        {


            string summary = string.Empty;

            if ( !string.IsNullOrEmpty( Version ) )
            {
                summary = Version + ": ";
            }


            if ( !string.IsNullOrEmpty( Entry ) )
            {
                summary += Entry;
            }


            return summary;
        }
    }
}
