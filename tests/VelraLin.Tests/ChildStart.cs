using TestSupport;

namespace VelraLin.Tests
{
    /// <summary>
    /// The tests run this assembly as a program of its own: VelraLin's start, with the Mono WPF
    /// types registered first (VelraLin.exe alone cannot load its report types on Mono). Its
    /// options come from the command line, as TemplateUtil passes them.
    /// </summary>
    internal static class ChildStart
    {
        public static int Main()
        {
            MonoWpfTypes.Register();
            return Program.Main();
        }
    }
}
