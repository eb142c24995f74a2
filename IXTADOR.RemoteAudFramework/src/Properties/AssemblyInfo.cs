using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IXTADOR.RemoteAudFramework.Tests")]
