using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UsbCommunication.Tests")]
