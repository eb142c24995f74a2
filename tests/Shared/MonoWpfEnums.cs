using System;
using System.Reflection;
using System.Reflection.Emit;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each): Mono has no PresentationFramework, yet IObjectSource names its
    /// System.Windows.HorizontalAlignment enum, so no object source can load there. When the
    /// runtime cannot find that assembly, this supplies one holding just that enum.
    /// </summary>
    internal static class MonoWpfEnums
    {
        private static Assembly presentationFramework;
        private static bool registered;

        public static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name == "PresentationFramework" ? PresentationFramework() : null;
        }

        private static Assembly PresentationFramework()
        {
            if (presentationFramework == null)
            {
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                var alignment = assembly.DefineDynamicModule("PresentationFramework").DefineEnum("System.Windows.HorizontalAlignment", TypeAttributes.Public, typeof(int));
                alignment.DefineLiteral("Left", 0);
                alignment.DefineLiteral("Center", 1);
                alignment.DefineLiteral("Right", 2);
                alignment.DefineLiteral("Stretch", 3);
                alignment.CreateTypeInfo();
                presentationFramework = assembly;
            }
            return presentationFramework;
        }
    }
}
