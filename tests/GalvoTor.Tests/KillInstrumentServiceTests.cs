using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using ValbeLia.GalvoTor.Settings;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// KillInstrumentService.exe sets the named event that the instrument service's start waits on,
    /// and the service's waiter then runs its shutdown, which first saves the configuration. Both
    /// programs run here in one process (named events are not shared between processes on Mono).
    /// The service's start class names its WPF windows, commands and icons, which Mono lacks: it
    /// runs in an application domain of its own, where those types are empty stand-ins.
    /// </summary>
    public class KillInstrumentServiceTests
    {
        private const BindingFlags Private = BindingFlags.Static | BindingFlags.NonPublic;

        [Fact]
        public void KillInstrumentServiceSetsTheEventAndTheServiceRunsItsShutdown()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var domain = AppDomain.CreateDomain("GalvoTor", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("path", path);
                domain.DoCallBack(StopTheServiceWithKillInstrumentService);

                Assert.False((bool)domain.GetData("savedBeforeKill"));
                Assert.True(File.Exists(path));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(path);
            }
        }

        private static void StopTheServiceWithKillInstrumentService()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => WpfStandIns.Resolve(new AssemblyName(args.Name).Name);
            var path = (string)AppDomain.CurrentDomain.GetData("path");
            var program = typeof(Configuration).Assembly.GetType("ValbeLia.GalvoTor.Program", true);
            program.GetField("configurationPath", Private).SetValue(null, path);

            // The shutdown ends with Application.Exit, which needs a display on Mono; what the
            // waiter throws after the configuration is saved stays in this context.
            SynchronizationContext.SetSynchronizationContext(new QuietContext());
            program.GetMethod("InitTerminateWaitHandle", Private).Invoke(null, null);
            SynchronizationContext.SetSynchronizationContext(null);
            AppDomain.CurrentDomain.SetData("savedBeforeKill", File.Exists(path));

            Assembly.Load("KillInstrumentService").GetType("KillInstrumentService.Program", true).GetMethod("Main", Private).Invoke(null, null);
            for (var i = 0; i < 100 && !File.Exists(path); i++)
            {
                Thread.Sleep(100);
            }
        }

        private sealed class QuietContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) =>
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception)
                    {
                    }
                });
        }

        /// <summary>
        /// PresentationFramework and PresentationCore holding, empty, the types that the service's
        /// start class and its view models name: the windows' base, the menu's visibility, routed
        /// commands and their bindings, and the window icon.
        /// </summary>
        private static class WpfStandIns
        {
            private static Assembly framework;
            private static Assembly core;

            public static Assembly Resolve(string name) =>
                name == "PresentationFramework" ? framework ?? (framework = Framework()) :
                name == "PresentationCore" ? core ?? (core = Core()) : null;

            private static Assembly Framework()
            {
                var module = Module("PresentationFramework", out var assembly);
                Class(module, "System.Windows.Window");
                return assembly;
            }

            private static Assembly Core()
            {
                var module = Module("PresentationCore", out var assembly);
                var visibility = module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int));
                visibility.DefineLiteral("Visible", 0);
                visibility.DefineLiteral("Hidden", 1);
                visibility.DefineLiteral("Collapsed", 2);
                visibility.CreateTypeInfo();
                var executed = Handler(module, "System.Windows.Input.ExecutedRoutedEventHandler", Class(module, "System.Windows.Input.ExecutedRoutedEventArgs"));
                var canExecute = Handler(module, "System.Windows.Input.CanExecuteRoutedEventHandler", Class(module, "System.Windows.Input.CanExecuteRoutedEventArgs"));
                Class(module, "System.Windows.Input.RoutedUICommand", typeof(string), typeof(string), typeof(Type));
                var binding = module.DefineType("System.Windows.Input.CommandBinding", TypeAttributes.Public);
                Constructor(binding, typeof(System.Windows.Input.ICommand), executed);
                Constructor(binding, typeof(System.Windows.Input.ICommand), executed, canExecute);
                var bindingType = binding.CreateTypeInfo().AsType();
                var bindings = module.DefineType("System.Windows.Input.CommandBindingCollection", TypeAttributes.Public);
                Constructor(bindings);
                Returns(bindings.DefineMethod("Add", MethodAttributes.Public, typeof(int), new[] { bindingType }), OpCodes.Ldc_I4_0);
                bindings.CreateTypeInfo();
                var manager = module.DefineType("System.Windows.Input.CommandManager", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                manager.DefineMethod("RegisterClassCommandBinding", MethodAttributes.Public | MethodAttributes.Static, null, new[] { typeof(Type), bindingType }).GetILGenerator().Emit(OpCodes.Ret);
                manager.CreateTypeInfo();
                var frame = module.DefineType("System.Windows.Media.Imaging.BitmapFrame", TypeAttributes.Public);
                Returns(frame.DefineMethod("Create", MethodAttributes.Public | MethodAttributes.Static, frame, new[] { typeof(Stream) }), OpCodes.Ldnull);
                frame.CreateTypeInfo();
                return assembly;
            }

            private static ModuleBuilder Module(string name, out Assembly assembly)
            {
                var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                assembly = builder;
                return builder.DefineDynamicModule(name);
            }

            private static Type Class(ModuleBuilder module, string name, params Type[] constructorParameters)
            {
                var type = module.DefineType(name, TypeAttributes.Public);
                Constructor(type, constructorParameters);
                return type.CreateTypeInfo().AsType();
            }

            private static Type Handler(ModuleBuilder module, string name, Type arguments)
            {
                var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed, typeof(MulticastDelegate));
                type.DefineConstructor(MethodAttributes.Public | MethodAttributes.RTSpecialName | MethodAttributes.SpecialName, CallingConventions.Standard, new[] { typeof(object), typeof(IntPtr) }).SetImplementationFlags(MethodImplAttributes.Runtime);
                type.DefineMethod("Invoke", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.NewSlot, null, new[] { typeof(object), arguments }).SetImplementationFlags(MethodImplAttributes.Runtime);
                return type.CreateTypeInfo().AsType();
            }

            private static void Constructor(TypeBuilder type, params Type[] parameters)
            {
                var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
                il.Emit(OpCodes.Ret);
            }

            private static void Returns(MethodBuilder method, OpCode value)
            {
                var il = method.GetILGenerator();
                il.Emit(value);
                il.Emit(OpCodes.Ret);
            }
        }
    }
}
