using System;
using System.Reflection;
using System.Reflection.Emit;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each): Mono has no PresentationFramework, yet IObjectSource names its
    /// System.Windows.HorizontalAlignment enum, so no object source can load there. When the
    /// runtime cannot find that assembly, this supplies one holding just that enum. Ixtador.Wpf's
    /// assembly carries ThemeInfo (so its resources need that attribute and its enum), and view models
    /// built on ViewModel hold a CommandBindingCollection, so PresentationCore is answered with that
    /// class (an empty constructor).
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
                new AssemblyName(args.Name).Name == "PresentationFramework" ? PresentationFramework()
                : new AssemblyName(args.Name).Name == "PresentationCore" ? PresentationCore() : null;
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
                var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
                location.DefineLiteral("None", 0);
                location.DefineLiteral("SourceAssembly", 1);
                location.DefineLiteral("ExternalAssembly", 2);
                var locationType = location.CreateTypeInfo().AsType();
                var themeInfo = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public, typeof(Attribute));
                EmptyConstructor(themeInfo, typeof(Attribute), locationType, locationType);
                themeInfo.CreateTypeInfo();
                presentationFramework = assembly;
            }
            return presentationFramework;
        }

        private static Assembly PresentationCore()
        {
            if (presentationCore == null)
            {
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                var bindings = assembly.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Input.CommandBindingCollection", TypeAttributes.Public);
                EmptyConstructor(bindings, typeof(object));
                bindings.CreateTypeInfo();
                presentationCore = assembly;
            }
            return presentationCore;
        }

        private static void EmptyConstructor(TypeBuilder type, Type baseType, params Type[] parameters)
        {
            var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, baseType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null));
            il.Emit(OpCodes.Ret);
        }
    }
}
