using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ValbeLia.Instruments.OAE.Corti.Tests")]
