using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("GalvoTor")]
[assembly: AssemblyProduct("IXTADOR Instrument Service")]
[assembly: AssemblyCopyright("Copyright © ValbeLia")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("GalvoTor.Tests")]
