using System;
using System.Reflection;
using System.Reflection.Emit;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each): Mono has no PresentationFramework, yet IObjectSource names its
    /// System.Windows.HorizontalAlignment enum, so no object source can load there. When the
    /// runtime cannot find that assembly, this supplies one holding just that enum. Mono also
    /// resolves the type of every field before it lays a class out, so the WPF classes that domain
    /// fields name (a wide-band graph line's Style, Brush and DoubleCollection, a screening reflex's SolidColorBrush) are supplied as
    /// empty classes, PresentationCore's in an assembly of that name.
    /// </summary>
    internal static class MonoWpfEnums
    {
        private static Assembly presentationFramework;
        private static Assembly presentationCore;
        private static bool registered;

        public static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                return name == "PresentationFramework" ? PresentationFramework() : name == "PresentationCore" ? PresentationCore() : null;
            };
        }

        private static Assembly PresentationFramework()
        {
            if (presentationFramework == null)
            {
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                var module = assembly.DefineDynamicModule("PresentationFramework");
                var alignment = module.DefineEnum("System.Windows.HorizontalAlignment", TypeAttributes.Public, typeof(int));
                alignment.DefineLiteral("Left", 0);
                alignment.DefineLiteral("Center", 1);
                alignment.DefineLiteral("Right", 2);
                alignment.DefineLiteral("Stretch", 3);
                alignment.CreateTypeInfo();
                module.DefineType("System.Windows.Style", TypeAttributes.Public).CreateTypeInfo();
                presentationFramework = assembly;
            }
            return presentationFramework;
        }

        private static Assembly PresentationCore()
        {
            if (presentationCore == null)
            {
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                var module = assembly.DefineDynamicModule("PresentationCore");
                var brush = module.DefineType("System.Windows.Media.Brush", TypeAttributes.Public);
                brush.CreateTypeInfo();
                module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public, brush).CreateTypeInfo();
                module.DefineType("System.Windows.Media.DoubleCollection", TypeAttributes.Public).CreateTypeInfo();
                presentationCore = assembly;
            }
            return presentationCore;
        }
    }
}
