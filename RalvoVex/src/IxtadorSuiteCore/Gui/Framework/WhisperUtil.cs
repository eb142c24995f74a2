using ValbeLia.IxtadorCore.Framework;
using System.Windows;
using System.Windows.Media.Animation;

namespace ValbeLia.IxtadorSuiteCore.Gui.Framework
{
    public class WhisperUtil
    {
        /// <summary>
        /// Show the Whisper
        /// </summary>
        /// <param name="message">Message to be wispered</param>
        /// <param name="duration">Duration of animation in seconds, must be positive</param>
        /// <param name="start">Begin time of animation in seconds, must be less than or equal to duration. Begin time zero or negative resets to half a second before the end</param>
        public static void ShowWhisper(string message, double duration = 2.5, double start = 2)
        {
            // This flag is set before the null check and before CreateWindow reads it, because
            // both kinds of whisper share it.
            autoReverse = false;
            if (message == null)
            {
                return;
            }

            using (var viewmodel = new WhisperViewModel(message))
            {
                // A zero or negative duration falls back to 2.5 seconds.
                var d = duration <= 0 ? 2.5 : duration;
                // For example, duration 3 with start 5 starts the fade at 2.5 seconds.
                var s = start <= 0 || start > d ? d - 0.5 : start;
                var window = CreateWindow(viewmodel, d, s);
                window.Show();
            }
        }
        /// <summary>
        /// Show the Work Whisper
        /// </summary>
        /// <param name="message">Message to be wispered</param>
        /// <param name="duration">Duration of animation in seconds, must be positive</param>
        /// <param name="start">Begin time of animation in seconds, must be less than or equal to duration. Begin time zero or negative resets to half a second before the end</param>
        public static void ShowWorkWhisper(string message, double duration = 2.5, double start = 2)
        {
            // With auto-reverse the opacity fades back to 1, so the work whisper stays visible
            // until CloseWorkWhisper is called.
            autoReverse = true;
            if (message == null)
            {
                return;
            }
            using (var viewmodel = new WhisperViewModel(message))
            {
                var d = duration <= 0 ? 2.5 : duration;
                var s = start <= 0 || start > d ? d - 0.5 : start;
                // Each call closes the stored window before replacing it, so at most one work
                // whisper is open and CloseWorkWhisper closes it.
                workWindow.Close();
                workWindow = CreateWorkWindow(viewmodel, d, s);
                workWindow.Show();
            }
        }
        public static void CloseWorkWhisper()
        {
            // Before any work whisper is shown, this closes the unshown window from the field
            // initializer.
            workWindow.Close();
        }


        private static Window CreateWindow(WhisperViewModel viewModel, double duration, double start)
        {
            Window window = WindowBuilder.CreateWindow(string.Empty, new WhisperView(), viewModel);
            window.Height = 100;
            window.Width = 200;
            window.Name = "Whisper";
            window.SourceInitialized += (x, y) => WindowBuilder.HideMinimizeAndMaximizeButtons(window);
            // WPF allows transparency only with WindowStyle None, so both are set before Show.
            window.AllowsTransparency = true;
            window.WindowStyle = WindowStyle.None;
            

            // The window gets its own name scope so the storyboard can resolve the name registered
            // here.
            NameScope.SetNameScope(window, new NameScope());
            window.RegisterName(window.Name, window);

            DoubleAnimation opacityAnimation = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(System.TimeSpan.FromSeconds(duration)),
                BeginTime = System.TimeSpan.FromSeconds(start),
                AutoReverse = autoReverse
            };
            // Clearing the captured variable makes the later dismiss handlers see null and do
            // nothing.
            opacityAnimation.Completed += (sender, e) => { window?.Close(); window = null; };

            Storyboard.SetTargetName(opacityAnimation, window.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(opacityAnimation);

            // The fade starts only once the window has loaded, and BeginTime then delays it
            // further.
            window.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                story.Begin(window);
            };

            // Clicking or switching away closes the whisper early, but only while it is still
            // active.
            window.LostFocus += delegate (object sender, RoutedEventArgs e)
            {
                DismissWhisper(window);
            };

            window.Deactivated += delegate (object sender, System.EventArgs e)
            {
                DismissWhisper(window);
            };
            
            window.MouseDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                DismissWhisper(window);
            };

            return window;
        }

        private static void DismissWhisper(Window window)
        {
            if (window?.IsActive == true)
            {
                window.Close();
            }
        }
        /// <summary>
        /// No Completed or dismiss handlers are attached, so this window closes only through
        /// CloseWorkWhisper or the next ShowWorkWhisper.
        /// </summary>
        private static Window CreateWorkWindow(WhisperViewModel viewModel, double duration, double start)
        {
            Window window = WindowBuilder.CreateWindow(string.Empty, new WhisperView(), viewModel);
            window.Height = 100;
            window.Width = 200;
            window.Name = "Whisper";
            window.SourceInitialized += (x, y) => WindowBuilder.HideMinimizeAndMaximizeButtons(window);
            window.AllowsTransparency = true;
            window.WindowStyle = WindowStyle.None;

            NameScope.SetNameScope(window, new NameScope());
            window.RegisterName(window.Name, window);

            DoubleAnimation opacityAnimation = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(System.TimeSpan.FromSeconds(duration)),
                BeginTime = System.TimeSpan.FromSeconds(start),
                AutoReverse = autoReverse
            };

            Storyboard.SetTargetName(opacityAnimation, window.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(opacityAnimation);

            window.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                story.Begin(window);
            };
            
            return window;
        }

        private static Window workWindow = new Window();
        private static bool autoReverse;
    }
}
