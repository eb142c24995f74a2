using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each): Mono has no WPF, yet the domain and
    /// view-model types name some of its types (IObjectSource names HorizontalAlignment, wide-band graph
    /// lines hold a Style, Brush and DoubleCollection, a screening reflex a SolidColorBrush, the core's
    /// ViewModel a CommandBindingCollection, Ixtador.Wpf carries ThemeInfo, the core's StringUtil keeps a
    /// Color from Colors.Black, a screening reflex takes its colour from Brushes, the chart view models look
    /// their brushes up through Application.Current and build GridLength rows, dash patterns and Visibility values, a reflex
    /// row takes its colour from an IValueConverter, and MEF reads every type of the reporting plug-in, its windows and
    /// views among them). Mono
    /// resolves the type of every field before it lays a class out, so when the runtime cannot find
    /// PresentationFramework or PresentationCore this supplies a generated assembly of that name holding
    /// just those types, empty (colours, brushes and resources read as the empty Color and null).
    /// Code that needs real WPF still cannot run.
    /// </summary>
    internal static class MonoWpfTypes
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
                // The reporting core's component types hold a factory of FrameworkElement visuals.
                var frameworkElementBuilder = module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public);
                frameworkElementBuilder.DefineMethod("set_MinWidth", MethodAttributes.Public, typeof(void), new[] { typeof(double) }).GetILGenerator().Emit(OpCodes.Ret);
                var frameworkElement = frameworkElementBuilder.CreateTypeInfo();
                // A report plug-in's view is a UserControl, and MEF loads every type of the plug-in.
                module.DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public, frameworkElement).CreateTypeInfo();
                // ... and the types of its views' fields.
                module.DefineType("System.Windows.Controls.Grid", TypeAttributes.Public).CreateTypeInfo();
                module.DefineType("System.Windows.Controls.RichTextBox", TypeAttributes.Public).CreateTypeInfo();
                // A reflex table row takes its colour from the suite's ear colour converter.
                var converter = module.DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                foreach (var name in new[] { "Convert", "ConvertBack" })
                {
                    converter.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                        typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(System.Globalization.CultureInfo) });
                }
                converter.CreateTypeInfo();
                // The reporting plug-in's windows, views and diagram are listed when MEF reads its types.
                // Ixtador.Wpf's message boxes set their window up before they build it (which fails here, so
                // they fall back on MessageBox.Show).
                var window = module.DefineType("System.Windows.Window", TypeAttributes.Public, frameworkElement);
                var resizeMode = DefineEnum(module, "System.Windows.ResizeMode", "NoResize", 0, "CanMinimize", 1, "CanResize", 2, "CanResizeWithGrip", 3);
                foreach (var (name, parameter) in new[] { ("set_Topmost", typeof(bool)), ("set_ResizeMode", resizeMode) })
                {
                    window.DefineMethod(name, MethodAttributes.Public, typeof(void), new[] { parameter }).GetILGenerator().Emit(OpCodes.Ret);
                }
                window.DefineMethod("ShowDialog", MethodAttributes.Public, typeof(bool?), Type.EmptyTypes).GetILGenerator().ThrowException(typeof(NotSupportedException));
                window.CreateTypeInfo();
                foreach (var name in new[] { "System.Windows.SizeChangedEventArgs",
                    "System.Windows.Controls.ItemsControl", "System.Windows.Controls.ContentControl", "System.Windows.Controls.ListBox",
                    "System.Windows.Controls.SelectionChangedEventHandler", "System.Windows.Controls.SelectionChangedEventArgs",
                    "System.Windows.Controls.Button", "System.Windows.Controls.Slider", "System.Windows.Controls.Border",
                    "System.Windows.Controls.ScrollViewer", "System.Windows.Controls.TextBox" })
                {
                    module.DefineType(name, TypeAttributes.Public).CreateTypeInfo();
                }
                // The suite's application class overrides OnStartup, whose argument must resolve, and MEF
                // reads its handlers when it fills the report manager in.
                module.DefineType("System.Windows.StartupEventArgs", TypeAttributes.Public).CreateTypeInfo();
                module.DefineType("System.Windows.SessionEndingCancelEventArgs", TypeAttributes.Public).CreateTypeInfo();
                // The template editor's settings keep the window's last state.
                DefineEnum(module, "System.Windows.WindowState", "Normal", 0, "Minimized", 1, "Maximized", 2);
                // A behaviour's element must be a DependencyObject.
                module.DefineType("System.Windows.Controls.ContextMenu", TypeAttributes.Public, Type.GetType("System.Windows.DependencyObject, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true)).CreateTypeInfo();
                // The reporting core's template manager tells of a bad name or a failed save in a message
                // box: here it shows nothing and answers None.
                var button = DefineEnum(module, "System.Windows.MessageBoxButton", "OK", 0, "OKCancel", 1, "YesNoCancel", 3, "YesNo", 4);
                var image = DefineEnum(module, "System.Windows.MessageBoxImage", "None", 0, "Error", 16, "Question", 32, "Warning", 48, "Information", 64);
                var answer = DefineEnum(module, "System.Windows.MessageBoxResult", "None", 0, "OK", 1, "Cancel", 2, "Yes", 6, "No", 7);
                var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, answer, new[] { typeof(string), typeof(string), button, image }).GetILGenerator();
                show.Emit(OpCodes.Ldc_I4_0);
                show.Emit(OpCodes.Ret);
                messageBox.CreateTypeInfo();
                var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
                location.DefineLiteral("None", 0);
                location.DefineLiteral("SourceAssembly", 1);
                location.DefineLiteral("ExternalAssembly", 2);
                var locationType = location.CreateTypeInfo().AsType();
                var themeInfo = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public, typeof(Attribute));
                EmptyConstructor(themeInfo, typeof(Attribute), locationType, locationType);
                themeInfo.CreateTypeInfo();
                // The chart view models build GridLength rows and read their brushes with
                // Application.Current.FindResource: here a current application that finds nothing.
                var gridLength = module.DefineType("System.Windows.GridLength", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
                var gridLengthValue = gridLength.DefineField("value", typeof(double), FieldAttributes.Private);
                var gridLengthConstructor = gridLength.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(double) }).GetILGenerator();
                gridLengthConstructor.Emit(OpCodes.Ldarg_0);
                gridLengthConstructor.Emit(OpCodes.Ldarg_1);
                gridLengthConstructor.Emit(OpCodes.Stfld, gridLengthValue);
                gridLengthConstructor.Emit(OpCodes.Ret);
                gridLength.CreateTypeInfo();
                var application = module.DefineType("System.Windows.Application", TypeAttributes.Public);
                var current = application.DefineField("current", application, FieldAttributes.Private | FieldAttributes.Static);
                var applicationConstructor = application.DefineDefaultConstructor(MethodAttributes.Public);
                var initializer = application.DefineTypeInitializer().GetILGenerator();
                initializer.Emit(OpCodes.Newobj, applicationConstructor);
                initializer.Emit(OpCodes.Stsfld, current);
                initializer.Emit(OpCodes.Ret);
                var getCurrent = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, application, Type.EmptyTypes).GetILGenerator();
                getCurrent.Emit(OpCodes.Ldsfld, current);
                getCurrent.Emit(OpCodes.Ret);
                foreach (var name in new[] { "FindResource", "TryFindResource" })
                {
                    var find = application.DefineMethod(name, MethodAttributes.Public, typeof(object), new[] { typeof(object) }).GetILGenerator();
                    find.Emit(OpCodes.Ldnull);
                    find.Emit(OpCodes.Ret);
                }
                // The suite's office names the main window as the owner of its questions: here there is none.
                var mainWindow = application.DefineMethod("get_MainWindow", MethodAttributes.Public | MethodAttributes.SpecialName, module.GetType("System.Windows.Window"), Type.EmptyTypes).GetILGenerator();
                mainWindow.Emit(OpCodes.Ldnull);
                mainWindow.Emit(OpCodes.Ret);
                application.CreateTypeInfo();
                // The suite's reflex summary tables keep their borders as Thickness values.
                var thickness = module.DefineType("System.Windows.Thickness", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
                thickness.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(double), typeof(double), typeof(double), typeof(double) }).GetILGenerator().Emit(OpCodes.Ret);
                thickness.CreateTypeInfo();
                // The core turns plain comments into RTF over a flow document's text range: here the
                // range keeps nothing and writes nothing.
                var textPointer = module.DefineType("System.Windows.Documents.TextPointer", TypeAttributes.Public).CreateTypeInfo().AsType();
                var flowDocument = module.DefineType("System.Windows.Documents.FlowDocument", TypeAttributes.Public);
                flowDocument.DefineDefaultConstructor(MethodAttributes.Public);
                foreach (var name in new[] { "get_ContentStart", "get_ContentEnd" })
                {
                    var getter = flowDocument.DefineMethod(name, MethodAttributes.Public | MethodAttributes.SpecialName, textPointer, Type.EmptyTypes).GetILGenerator();
                    getter.Emit(OpCodes.Ldnull);
                    getter.Emit(OpCodes.Ret);
                }
                flowDocument.CreateTypeInfo();
                var dependencyProperty = Type.GetType("System.Windows.DependencyProperty, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true);
                var textElement = module.DefineType("System.Windows.Documents.TextElement", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                foreach (var name in new[] { "FontSizeProperty", "FontFamilyProperty", "ForegroundProperty" })
                {
                    textElement.DefineField(name, dependencyProperty, FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.InitOnly);
                }
                textElement.CreateTypeInfo();
                var textRange = module.DefineType("System.Windows.Documents.TextRange", TypeAttributes.Public);
                EmptyConstructor(textRange, typeof(object), textPointer, textPointer);
                foreach (var (name, first, second) in new[] { ("Load", typeof(Stream), typeof(string)), ("Save", typeof(Stream), typeof(string)), ("ApplyPropertyValue", dependencyProperty, typeof(object)) })
                {
                    textRange.DefineMethod(name, MethodAttributes.Public, typeof(void), new[] { first, second }).GetILGenerator().Emit(OpCodes.Ret);
                }
                textRange.CreateTypeInfo();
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
                var brushType = brush.CreateTypeInfo().AsType();
                // StringUtil keeps Colors.Black in a static field, so a Color value type and
                // Colors that give the empty Color let the core's string helpers load; the
                // multi-Hz delta chart makes a SolidColorBrush of Colors.Gray.
                var color = module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
                var colorType = color.CreateTypeInfo().AsType();
                var solidColorBrush = module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public, brush);
                EmptyConstructor(solidColorBrush, brushType);
                EmptyConstructor(solidColorBrush, brushType, colorType);
                solidColorBrush.CreateTypeInfo();
                // A dash pattern is written as a collection initializer: a list of doubles.
                module.DefineType("System.Windows.Media.DoubleCollection", TypeAttributes.Public, typeof(System.Collections.Generic.List<double>)).CreateTypeInfo();
                // A screening reflex and a reflex chart's border take their colours from Brushes: here each brush is null.
                DefineEmptyValues(module, "System.Windows.Media.Brushes", solidColorBrush, "Black", "Blue", "Red", "Gray", "Transparent", "Orange");
                DefineEmptyValues(module, "System.Windows.Media.Colors", colorType, "Black", "Gray");
                var visibility = module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(byte));
                visibility.DefineLiteral("Visible", (byte) 0);
                visibility.DefineLiteral("Hidden", (byte) 1);
                visibility.DefineLiteral("Collapsed", (byte) 2);
                visibility.CreateTypeInfo();
                // The suite's view models make routed commands and bind them to their handlers: the command
                // keeps nothing, a binding and the class bindings are dropped (no view routes them here).
                var routedCommand = module.DefineType("System.Windows.Input.RoutedCommand", TypeAttributes.Public);
                EmptyConstructor(routedCommand, typeof(object));
                EmptyConstructor(routedCommand, typeof(object), typeof(string), typeof(Type));
                var routedCommandType = routedCommand.CreateTypeInfo().AsType();
                var routedUiCommand = module.DefineType("System.Windows.Input.RoutedUICommand", TypeAttributes.Public, routedCommandType);
                EmptyConstructor(routedUiCommand, routedCommandType, typeof(string), typeof(string), typeof(Type));
                routedUiCommand.CreateTypeInfo();
                // A command's handler marks its event handled.
                var routedEventArgs = module.DefineType("System.Windows.RoutedEventArgs", TypeAttributes.Public);
                routedEventArgs.DefineMethod("set_Handled", MethodAttributes.Public | MethodAttributes.SpecialName, typeof(void), new[] { typeof(bool) }).GetILGenerator().Emit(OpCodes.Ret);
                var executedArgs = module.DefineType("System.Windows.Input.ExecutedRoutedEventArgs", TypeAttributes.Public, routedEventArgs.CreateTypeInfo().AsType()).CreateTypeInfo().AsType();
                var canExecuteArgs = module.DefineType("System.Windows.Input.CanExecuteRoutedEventArgs", TypeAttributes.Public).CreateTypeInfo().AsType();
                var executed = DefineDelegate(module, "System.Windows.Input.ExecutedRoutedEventHandler", executedArgs);
                var canExecute = DefineDelegate(module, "System.Windows.Input.CanExecuteRoutedEventHandler", canExecuteArgs);
                var command = Type.GetType("System.Windows.Input.ICommand, System", true);
                var commandBinding = module.DefineType("System.Windows.Input.CommandBinding", TypeAttributes.Public);
                EmptyConstructor(commandBinding, typeof(object), command, executed);
                EmptyConstructor(commandBinding, typeof(object), command, executed, canExecute);
                var commandBindingType = commandBinding.CreateTypeInfo().AsType();
                var commandManager = module.DefineType("System.Windows.Input.CommandManager", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                commandManager.DefineMethod("RegisterClassCommandBinding", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(Type), commandBindingType }).GetILGenerator().Emit(OpCodes.Ret);
                commandManager.DefineMethod("InvalidateRequerySuggested", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
                commandManager.CreateTypeInfo();
                var bindings = module.DefineType("System.Windows.Input.CommandBindingCollection", TypeAttributes.Public);
                EmptyConstructor(bindings, typeof(object));
                // A disposed view model clears its bindings.
                bindings.DefineMethod("Clear", MethodAttributes.Public, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
                var add = bindings.DefineMethod("Add", MethodAttributes.Public, typeof(int), new[] { commandBindingType }).GetILGenerator();
                add.Emit(OpCodes.Ldc_I4_0);
                add.Emit(OpCodes.Ret);
                bindings.DefineMethod("AddRange", MethodAttributes.Public, typeof(void), new[] { typeof(System.Collections.ICollection) }).GetILGenerator().Emit(OpCodes.Ret);
                bindings.CreateTypeInfo();
                // Report blocks keep their pictures as ImageSource and a text block's edit command is a RoutedUICommand.
                module.DefineType("System.Windows.Media.ImageSource", TypeAttributes.Public).CreateTypeInfo();
                // The suite's report page loads its logos (BeginInit, the source, EndInit): nothing is read here.
                var cacheOption = DefineEnum(module, "System.Windows.Media.Imaging.BitmapCacheOption", "Default", 0, "OnDemand", 0, "OnLoad", 1, "None", 2);
                var bitmapImage = module.DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public);
                foreach (var (name, parameter) in new[] { ("BeginInit", null), ("EndInit", null), ("set_CacheOption", cacheOption), ("set_UriSource", typeof(Uri)) })
                {
                    bitmapImage.DefineMethod(name, MethodAttributes.Public, typeof(void), parameter == null ? Type.EmptyTypes : new[] { parameter }).GetILGenerator().Emit(OpCodes.Ret);
                }
                bitmapImage.CreateTypeInfo();
                // The instrument service's windows take their icon from BitmapFrame.Create: here none.
                var bitmapFrame = module.DefineType("System.Windows.Media.Imaging.BitmapFrame", TypeAttributes.Public);
                var createFrame = bitmapFrame.DefineMethod("Create", MethodAttributes.Public | MethodAttributes.Static, bitmapFrame, new[] { typeof(Stream) }).GetILGenerator();
                createFrame.Emit(OpCodes.Ldnull);
                createFrame.Emit(OpCodes.Ret);
                bitmapFrame.CreateTypeInfo();
                // The suite's reflex summary tables name a font weight.
                var fontWeight = module.DefineType("System.Windows.FontWeight", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType)).CreateTypeInfo().AsType();
                DefineEmptyValues(module, "System.Windows.FontWeights", fontWeight, "Normal", "Bold");
                // The core's plain-text-to-RTF helper names the formats it loads and saves.
                var dataFormats = module.DefineType("System.Windows.DataFormats", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
                dataFormats.DefineField("Text", typeof(string), FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.InitOnly);
                dataFormats.DefineField("Rtf", typeof(string), FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.InitOnly);
                dataFormats.CreateTypeInfo();
                // A MEF catalog reads every member's signature, event handlers' among them.
                foreach (var name in new[] { "System.Windows.Input.MouseButtonEventArgs", "System.Windows.DataObject", "System.Windows.Media.Animation.Animatable" })
                {
                    module.DefineType(name, TypeAttributes.Public).CreateTypeInfo();
                }
                presentationCore = assembly;
            }
            return presentationCore;
        }

        private static Type DefineDelegate(ModuleBuilder module, string name, Type argsType)
        {
            var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed, typeof(MulticastDelegate));
            type.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName | MethodAttributes.SpecialName,
                CallingConventions.Standard, new[] { typeof(object), typeof(IntPtr) }).SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            type.DefineMethod("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.Virtual,
                typeof(void), new[] { typeof(object), argsType }).SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            return type.CreateTypeInfo().AsType();
        }

        private static Type DefineEnum(ModuleBuilder module, string name, params object[] members)
        {
            var type = module.DefineEnum(name, TypeAttributes.Public, typeof(int));
            for (var i = 0; i < members.Length; i += 2)
            {
                type.DefineLiteral((string)members[i], members[i + 1]);
            }
            return type.CreateTypeInfo().AsType();
        }

        /// <summary>
        /// A static class whose named getters each give the empty value of their type (null for a class).
        /// </summary>
        private static void DefineEmptyValues(ModuleBuilder module, string name, Type valueType, params string[] members)
        {
            var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
            foreach (var member in members)
            {
                var getter = type.DefineMethod("get_" + member, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, valueType, Type.EmptyTypes).GetILGenerator();
                getter.DeclareLocal(valueType);
                getter.Emit(OpCodes.Ldloca_S, (byte) 0);
                getter.Emit(OpCodes.Initobj, valueType);
                getter.Emit(OpCodes.Ldloc_0);
                getter.Emit(OpCodes.Ret);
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
