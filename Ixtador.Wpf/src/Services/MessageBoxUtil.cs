/*
 * Shows modal message dialogs built from MessageBoxViewModel and MessageBoxView, plus one shared
 * non-modal window that gathers warnings. Each Show method returns None without showing anything
 * for a null exception or an empty message. Otherwise it puts the text, icon and buttons into a
 * view model, opens it through CreateWindow with ShowDialog, and reads the chosen MessageBoxResult
 * back from the view model. If building or showing the window throws, the exception is logged and
 * the same text goes to the standard WPF MessageBox, whose result is returned instead.
 * ShowCollectiveWarnings keeps its window and view model in static fields and reuses them across
 * calls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using Ixtador.Wpf.Controls;
using NLog;
using NProperties = Ixtador.Wpf.Properties;

namespace Ixtador.Wpf.Services {

	public static class MessageBoxUtil {

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Created on the first ShowCollectiveWarnings call and assigned only while the window
		/// field is null. Closing merely hides the window, so neither field is replaced afterwards.
		/// </summary>
		private static MessageBoxViewModel collectiveViewModel;
		private static Window collectiveViewWindow;

		public static MessageBoxResult ShowError(Exception exception, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;

			if (exception == null) {
				return result;
			}

			// The text is the resource error message, a blank line, then the exception message
			// with its stack trace appended directly after it.
			var message = NProperties.Resources.UnexpectedErrorMessage + "\n\n" + exception.Message + exception.StackTrace;
			try {
				// The view model is disposed when the using block ends, so its result is read
				// inside the block, after ShowDialog has returned.
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Error, MessageBoxButton.OK) { Message = message }) {
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle: title, viewModel, owner);
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, (string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title), MessageBoxButton.OK, MessageBoxImage.Error);
			}
			return result;
		}

		public static MessageBoxResult ShowError(Exception exception, string errorReportPath, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;

			if (exception == null) {
				return result;
			}

			// Only the exception message is formatted into the resource phrase; no stack trace is
			// shown here.
			var message = string.Format(NProperties.Resources.UnexpectedErrorPhrase, exception.Message);
			try {
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Error, MessageBoxButton.OK) { Message = message } ) {
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle: title, viewModel, owner);
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, (string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title), MessageBoxButton.OK, MessageBoxImage.Error);
			}
			return result;
		}

		public static MessageBoxResult ShowError(string message, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;

			if (string.IsNullOrEmpty(message)) {
				return result;
			}

			try {
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Error, MessageBoxButton.OK) { Message = message }) {
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title, viewModel, owner);
					// Topmost keeps the dialog above other windows; the two exception overloads
					// leave it unset.
					window.Topmost = true;
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			return result;
		}

		public static MessageBoxResult ShowQuestion(string message, MessageBoxButton messageBoxButton = MessageBoxButton.YesNo, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;
			
			if (string.IsNullOrEmpty(message)) {
				return result;
			}

			try {
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Question, messageBoxButton) { Message = message }) {
					// Without a title the dialog is captioned with the Question resource.
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.Question: title, viewModel, owner);
					window.Topmost = true;
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title, messageBoxButton, MessageBoxImage.Question);
			}
			return result;
		}

		public static MessageBoxResult ShowWarning(string message, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;

			if (string.IsNullOrEmpty(message)) {
				return result;
			}

			try {
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Warning, MessageBoxButton.OK) { Message = message }) {
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.Warning : title, viewModel, owner);
					window.Topmost = true;
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			return result;
		}

		public static void ShowCollectiveWarnings(string message) {

			if (string.IsNullOrEmpty(message)) {
				return;
			}

			if (collectiveViewWindow == null) {
				collectiveViewModel = new MessageBoxViewModel(MessageBoxImage.Warning, MessageBoxButton.OK);
				collectiveViewWindow = WindowBuilder.CreateWindow(NProperties.Resources.Warning, new CollectiveMessageBoxView(), collectiveViewModel);

				// Minimize and maximize buttons are removed once the native window handle exists,
				// which is when SourceInitialized fires.
				collectiveViewWindow.SourceInitialized += (x, y) => {
													   WindowBuilder.HideMinimizeAndMaximizeButtons(collectiveViewWindow);
												   };
				collectiveViewWindow.Closing += OnCollectiveViewWindowClosing;
			}
			
			// New text is added as a line after what the view model already holds, so successive
			// warnings pile up in one window.
			var stringBuilder = new StringBuilder(collectiveViewModel.Message);
			stringBuilder.AppendLine(message);
			collectiveViewModel.Message = stringBuilder.ToString();

			// While the window is open only its text changes. Size and position are set only when
			// it is shown again.
			if (collectiveViewWindow.IsVisible) {
				return;
			}

			collectiveViewWindow.Width = 500;
			collectiveViewWindow.Height = 200;
			var mainWindow = collectiveViewWindow.Owner;

			// Centers on the owner, clamped so the offset never goes left of or above the owner's
			// edge. Owner Width 1200 at Left 100 gives max(0, 600 − 250) + 100 = 450. An owner
			// only 400 wide gives max(0, 200 − 250) = 0, so the left edges line up.
			collectiveViewWindow.Left = Math.Max(0, mainWindow.Width / 2 - collectiveViewWindow.Width / 2) + mainWindow.Left;
			collectiveViewWindow.Top = Math.Max(0, mainWindow.Height / 2 - collectiveViewWindow.Height / 2) + mainWindow.Top;

			collectiveViewWindow.Show();
		}

		/// <summary>
		/// Canceling the close keeps the window and its handlers alive for reuse. Hiding it and
		/// calling Reset prepares the shared view model for the next batch of warnings.
		/// </summary>
		private static void OnCollectiveViewWindowClosing(object sender, CancelEventArgs e) {
			collectiveViewWindow.Hide();
			collectiveViewModel.Reset();
			e.Cancel = true;
		}

		public static MessageBoxResult ShowInformation(string message, Window owner = null, string title = "") {

			var result = MessageBoxResult.None;

			if (string.IsNullOrEmpty(message)) {
				return result;
			}

			try {
				using (var viewModel = new MessageBoxViewModel(MessageBoxImage.Information, MessageBoxButton.OK) { Message = message }) {
					var window = CreateWindow(string.IsNullOrEmpty(title) ? NProperties.Resources.Warning : title, viewModel, owner);
					window.Topmost = true;
					// Keeps a short message from sizing the window below 250 wide.
					window.MinWidth = 250;
					window.ResizeMode = ResizeMode.NoResize;
					window.ShowDialog();
					result = viewModel.MessageBoxResult;
				}
			}
			catch (Exception e) {
				Logger.Error(e);
				result = MessageBox.Show(message, string.IsNullOrEmpty(title) ? NProperties.Resources.UnexpectedErrorTitle : title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			return result;
		}

		/// <summary>
		/// Sizes the window to its content and hides minimize and maximize once the handle exists.
		/// The owner, when given, is passed on to WindowBuilder.
		/// </summary>
		private static Window CreateWindow(string title, MessageBoxViewModel viewModel, Window owner = null) {
			var window = WindowBuilder.CreateWindow(title, new MessageBoxView(), viewModel, owner);
			window.SizeToContent = SizeToContent.WidthAndHeight;
			window.SourceInitialized += (x, y) => {
												WindowBuilder.HideMinimizeAndMaximizeButtons(window);
											};
			window.ResizeMode = ResizeMode.NoResize;
			return window;
		}

	}
}
