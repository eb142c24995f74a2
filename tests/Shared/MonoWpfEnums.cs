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
    /// fields name (a wide-band graph line's Style, Brush and DoubleCollection, a screening reflex's SolidColorBrush, the core
    /// string helpers' Color, a screening reflex's Brushes) are supplied as empty types, PresentationCore's in an assembly of that name.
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
                var solidColorBrush = module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public, brush);
                solidColorBrush.CreateTypeInfo();
                module.DefineType("System.Windows.Media.DoubleCollection", TypeAttributes.Public).CreateTypeInfo();
                // A screening reflex takes its colour from Brushes: here each brush is null.
                var brushes = module.DefineType("System.Windows.Media.Brushes", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                foreach (var name in new[] { "Black", "Blue", "Red" })
                {
                    var getter = brushes.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, solidColorBrush, Type.EmptyTypes).GetILGenerator();
                    getter.Emit(OpCodes.Ldnull);
                    getter.Emit(OpCodes.Ret);
                }
                brushes.CreateTypeInfo();
                // StringUtil keeps Colors.Black in a static field, so a Color value type and a
                // Colors.Black that gives the empty Color let the core's string helpers load.
                var color = module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
                color.CreateTypeInfo();
                var colors = module.DefineType("System.Windows.Media.Colors", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                var black = colors.DefineMethod("get_Black", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, color, Type.EmptyTypes).GetILGenerator();
                black.DeclareLocal(color);
                black.Emit(OpCodes.Ldloca_S, (byte) 0);
                black.Emit(OpCodes.Initobj, color);
                black.Emit(OpCodes.Ldloc_0);
                black.Emit(OpCodes.Ret);
                colors.CreateTypeInfo();
                presentationCore = assembly;
            }
            return presentationCore;
        }
    }
}
