using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SpiritHardware.Tests")]
