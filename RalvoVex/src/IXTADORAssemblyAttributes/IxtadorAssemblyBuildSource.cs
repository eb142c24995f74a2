/*
 * Assembly-level attribute that carries one source string, set in this assembly's attributes to
 * "IXTADORSuite RalvoVex"; the parameterless constructor stores an empty string instead.
 */
using System;

namespace ValbeLia.IXTADORAssemblyAttributes
{
    /// <summary>
    /// Records the build that produced the assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class IxtadorAssemblyBuildSource : Attribute
    {
        public IxtadorAssemblyBuildSource() : this(string.Empty)
        {
        }

        public IxtadorAssemblyBuildSource(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }
    }
}
