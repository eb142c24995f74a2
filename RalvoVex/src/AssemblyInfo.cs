#region Using directives

using ValbeLia.IXTADORAssemblyAttributes;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Markup;

#endregion Using directives

#region Assembly attributes

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to this project.

[assembly: AssemblyTitle( "" )]
[assembly: AssemblyDescription( "" )]
[assembly: AssemblyProduct( "IXTADOR Suite" )]
[assembly: AssemblyCopyright( "2010-2016 © Example Hearing Co." )]
[assembly: ComVisible( false )]

[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/IxtadorCore/Views/", "ValbeLia.IxtadorCore.Views")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/IxtadorCore/Controls/", "ValbeLia.IxtadorCore.Controls")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/IxtadorCore/Converters/", "ValbeLia.IxtadorCore.Converters")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Controls/", "ValbeLia.IxtadorSuiteCore.Controls")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Views/", "ValbeLia.IxtadorSuiteCore.Views")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Views/Audiometry/", "ValbeLia.IxtadorSuiteCore.Views.Audiometry")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Converters/", "ValbeLia.IxtadorSuiteCore.Converters")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Views/Reflex/", "ValbeLia.IxtadorSuiteCore.Views.Reflex")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Views/Tympanometry/", "ValbeLia.IxtadorSuiteCore.Views.Tympanometry")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Views/OAE/", "ValbeLia.IxtadorSuiteCore.Views.OAE")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Converters/", "ValbeLia.IxtadorSuiteCore.Converters")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/ViewModels/Reflex/", "ValbeLia.IxtadorSuiteCore.Views.Reflex")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/ViewModel.Dictionaries.Reflex/", "ValbeLia.IxtadorSuiteCore.ViewModel.Dictionaries.Reflex")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Configuration.Reflex/", "ValbeLia.IxtadorSuiteCore.Configuration.Reflex")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Configurations/", "ValbeLia.IxtadorSuiteCore.Configurations")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/Configuration/", "ValbeLia.IxtadorSuiteCore.Configuration")]
[assembly: XmlnsDefinition("http://schemas.vendor.example/ValbeLia/RalvoVex/ViewModels/Tympanometry/", "ValbeLia.IxtadorSuiteCore.ViewModels.Tympanometry")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/WPF/2010/layout", "Telerik.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.telerik.com/WPF/2010/layout", "telerik")]
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version
//      Build Number
//      Revision
//
[assembly: AssemblyVersion( "2.10.0.407" )]
[assembly: AssemblyFileVersion( "2.10.0.407" )]
[assembly: IxtadorAssemblyBuildSource("IXTADORSuite RalvoVex")]
[assembly: NeutralResourcesLanguage( "en-US" )]
[assembly: SecurityTransparent] //https://msdn.microsoft.com/en-us/library/8we1fatc%28v=vs.110%29.aspx

#endregion Assembly attributes
