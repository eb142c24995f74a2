using System;
using System.Reflection;
using System.Reflection.Emit;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each): Mono has no WPF, yet the domain and
    /// view-model types name some of its types (IObjectSource names HorizontalAlignment, wide-band graph
    /// lines hold a Style, Brush and DoubleCollection, a screening reflex a SolidColorBrush from Brushes,
    /// the core's ViewModel a CommandBindingCollection and its StringUtil Colors.Black, Ixtador.Wpf carries
    /// ThemeInfo). Mono resolves the type of every
    /// field before it lays a class out, so when the runtime cannot find PresentationFramework or
    /// PresentationCore this supplies a generated assembly of that name holding just those types, empty.
    /// Code that needs real WPF still cannot run.
    /// </summary>
    internal static class MonoWpfEnums
    {
        private static readonly object Gate = new object();
        private static Assembly presentationFramework;
        private static Assembly presentationCore;
        private static bool registered;

        public static void Register()
        {
            lock (Gate)
            {
                if (registered)
                {
                    return;
                }
                registered = true;
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                {
                    var name = new AssemblyName(args.Name).Name;
                    lock (Gate)
                    {
                        return name == "PresentationFramework" ? PresentationFramework() : name == "PresentationCore" ? PresentationCore() : null;
                    }
                };
            }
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
                var module = assembly.DefineDynamicModule("PresentationCore");
                var brush = module.DefineType("System.Windows.Media.Brush", TypeAttributes.Public);
                brush.CreateTypeInfo();
                var solidColorBrush = module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public, brush).CreateTypeInfo().AsType();
                StaticClass(module, "System.Windows.Media.Brushes", solidColorBrush, "Black", "Blue", "Red");
                module.DefineType("System.Windows.Media.DoubleCollection", TypeAttributes.Public).CreateTypeInfo();
                var color = module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
                StaticClass(module, "System.Windows.Media.Colors", color.CreateTypeInfo().AsType(), "Black");
                var bindings = module.DefineType("System.Windows.Input.CommandBindingCollection", TypeAttributes.Public);
                EmptyConstructor(bindings, typeof(object));
                bindings.CreateTypeInfo();
                presentationCore = assembly;
            }
            return presentationCore;
        }

        /// <summary>
        /// A static class whose properties all give the empty value of their type.
        /// </summary>
        private static void StaticClass(ModuleBuilder module, string name, Type valueType, params string[] properties)
        {
            var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
            foreach (var property in properties)
            {
                var getter = type.DefineMethod("get_" + property, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, valueType, Type.EmptyTypes);
                var il = getter.GetILGenerator();
                il.DeclareLocal(valueType);
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Ret);
                type.DefineProperty(property, PropertyAttributes.None, valueType, null).SetGetMethod(getter);
            }
            type.CreateTypeInfo();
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
