/*
 * Creates and configures WPF windows with a shared look: a title that falls back to a resource
 * default, an icon decoded from a pack URI, and a background taken from the application's
 * WindowBackgroundBrush resource, or a fixed colour when no application exists. CreateWindow and
 * CreateMainWindow build new windows through CreateWindowImpl, while BuildWindow applies similar
 * setup to an existing window. Two extension methods change an open window's native style bits and
 * its sizing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Framework
{
    public static class WindowBuilder
    {
        /// <summary>
        /// A pack URI for an icon inside this assembly, used whenever no icon path is given or null
        /// is passed.
        /// </summary>
        private const string DefaultIconPath = "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png";

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// The owner is the given window if there is one; otherwise it is the application's main
        /// window when that window is visible; otherwise no owner is set.
        /// </summary>
        public static Window CreateWindow(string title, object view, object viewModel, Window owner = null, string resourcePath = DefaultIconPath)
        {
            Window window = CreateWindowImpl(title, resourcePath);
            
            window.Content = view;
            window.DataContext = viewModel;

            // This overrides the CenterScreen set by CreateWindowImpl, so the new window centres
            // on its owner.
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (owner != null)
                window.Owner = owner;
            else if (System.Windows.Application.Current != null
                     && System.Windows.Application.Current.MainWindow.IsVisible)
            {
                window.Owner = System.Windows.Application.Current.MainWindow;
            }

            return window;
        }

        public static Window CreateMainWindow(string title, object view, string iconPath = DefaultIconPath)
        {
            Window window = CreateWindowImpl(title, iconPath);

            window.Content = view;
            // The DataContext is bound to the window itself, so bindings in the view resolve
            // against the window's own properties.
            window.SetBinding(FrameworkElement.DataContextProperty, new Binding {RelativeSource = RelativeSource.Self});

            return window;
        }

        private static Window CreateWindowImpl(string title, string iconPath = DefaultIconPath)
        {
            // Callers may pass null explicitly despite the parameter default, so both values fall
            // back here.
            if (title == null)
                title = Resources.DefaultTitle;
            if (iconPath == null)
                iconPath = DefaultIconPath;


            // The icon is decoded from the URI and its first frame becomes the window icon.
            BitmapDecoder bitmapDecoder =
                BitmapDecoder.Create(new Uri(iconPath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None,
                    BitmapCacheOption.Default);

            System.Windows.Application application = System.Windows.Application.Current;

            return new Window
            {
                Icon = bitmapDecoder.Frames[0],
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = application != null
                    ? application.TryFindResource("WindowBackgroundBrush") as Brush
                    : new BrushConverter().ConvertFromString("#FFE6E7E8") as Brush
            };

        }

        /// <summary>
        /// Sets the DataContext, an owner when an application exists, a default title, and the icon
        /// on a window created elsewhere.
        /// </summary>
        public static void BuildWindow(Window window, object viewModel, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner, string iconPath = DefaultIconPath)    
        {
            window.DataContext = viewModel;
            window.WindowStartupLocation = startupLocation;
            if (System.Windows.Application.Current != null)
                window.Owner = System.Windows.Application.Current.MainWindow;

            if (window.Title == null)
                window.Title = Resources.DefaultTitle;
            if (iconPath == null)
                iconPath = DefaultIconPath;

            BitmapDecoder bitmapDecoder =
                BitmapDecoder.Create(new Uri(iconPath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None,
                    BitmapCacheOption.Default);
            window.Icon = bitmapDecoder.Frames[0];

            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // A background already set, for example in XAML, is kept as it is.
            if (window.Background != null) 
                return;
            System.Windows.Application application = System.Windows.Application.Current;
            window.Background = application != null
                ? application.TryFindResource("WindowBackgroundBrush") as Brush
                : new BrushConverter().ConvertFromString("#FFE6E7E8") as Brush;
        }

        /// <summary>
        /// Reads the style value at index -16, clears bits 131072 and 65536, and writes it back.
        /// WindowInteropHelper.Handle is zero until the native window exists, so this must run
        /// after the window's handle has been created.
        /// </summary>
        public static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            long value = GetWindowLong(hwnd, -16);
            SetWindowLong(hwnd, -16, (int) (value & ~131072 & ~65536));
        }

        /// <summary>
        /// Sizes the window to its content, caps it at the primary screen's dimensions, and lets
        /// the user resize it afterwards.
        /// </summary>
        public static void FitWindowToScreen(this Window window)
        {
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.MaxHeight = SystemParameters.PrimaryScreenHeight;
            window.MaxWidth = SystemParameters.PrimaryScreenWidth;
            window.ResizeMode = ResizeMode.CanResize;
        }
    }
}
