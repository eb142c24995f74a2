/*
 * Starts the single-instance WPF suite and manages it from launch to exit. Main first checks that
 * the per-user configuration can be opened, then builds the application, stores the command-line
 * arguments and runs it. OnStartup lets startup go on only in the process that owns the named
 * mutex. Startup then logs environment and version details, shows a splash screen, and either
 * waits for Noah registration before building the main window or builds it at once. The static
 * argument list is shared by every option check. Closing asks about unsaved work, then runs
 * cleanup and shuts the application down.
 */
namespace ValbeLia.IxtadorSuite
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.ComponentModel.Composition.Hosting;
	using System.Configuration;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using ValbeLia.IXTADORAssemblyAttributes;
	using ValbeLia.IxtadorCore.Domain.ModelEntities;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCore.Interfaces;
	using ValbeLia.IxtadorCore.Logging;
	using ValbeLia.IxtadorCore.Util;
	using ValbeLia.IxtadorCoreReporting.Interfaces;
	using ValbeLia.IxtadorSuite.Automation;
	using ValbeLia.IxtadorSuite.Domain.ModelEntities;
	using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation;
	using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
	using ValbeLia.IxtadorSuite.Reports;
	using ValbeLia.IxtadorSuite.Screens.MainScreen;
	using ValbeLia.IxtadorSuite.Services;
	using ValbeLia.IxtadorSuite.Source.Automation.OtoAccess;
	using ValbeLia.IxtadorSuite.Source.Domain.ModelEntities;
	using ValbeLia.IxtadorSuite.Source.Services;
	using ValbeLia.IxtadorSuite.Util;
	using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
	using ValbeLia.IxtadorSuiteCore.Util;
	using ValbeLia.IxtadorSuiteCore.Views;
	using NLog;

	/// <summary>
	///   GUI Application class.
	/// </summary>
	public partial class IxtadorSuiteApp
	{
		/// <summary>
		/// Option names looked up in commandLineArguments through CommandLineUtil.FindOption. They
		/// pick the startup path, the window title and the view model's public-data-only flag.
		/// </summary>
		private const string NoahOptionMoniker = "noah";
		public const string OtoAccessOptionMoniker = "otoAccess";
		private const string PublicDataOnlyOptionMoniker = "publicDataOnly";

		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Created with initiallyOwned true, so the first process to create this named mutex owns
		/// it at once. In a later process the constructor does not get ownership, and the
		/// zero-timeout WaitOne in OnStartup returns false.
		/// </summary>
		private readonly Mutex mutex = new Mutex(true, "{8053C6DD-F7FA-43F9-9076-1C5E5439FA23}");

		/// <summary>
		/// Static, so the instance property and the static helpers read the same list; it starts
		/// empty, so option checks made before Main assigns it find nothing.
		/// </summary>
		private static List<string> commandLineArguments = new List<string>();
		/// <summary>
		/// Counts out-of-memory reports so that only the first shows a dialog; later ones are only
		/// logged with the running count.
		/// </summary>
		private static int OutOfMemoryDisplayCount = 0;

		/// <summary>
		/// Filled by MEF in LoadReportPlugin and left null when composition throws;
		/// PrimaryViewModel and ConfigurationService both receive it as it stands.
		/// </summary>
		[Import(typeof(IReportManagerPlugin))]
		private IReportManagerPlugin reportManager;

		[STAThread]
		public static void Main(string[] args)
		{
			var path = String.Empty;
			try
			{
				// Opening the roaming-and-local user configuration forces it to be parsed here;
				// the path is kept only for the log line written after Run returns.
				var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
				path = configuration.FilePath;
			}
			catch (ConfigurationErrorsException e)
			{
				// When a broken user configuration file is named, it is deleted so the next launch
				// does not read it again. The process is killed whether or not a file name was
				// given, so no window is ever built from a bad configuration.
				var filename = e.Filename;
				if (filename != null)
				{
					File.Delete(filename);
					Ixtador.Wpf.Services.MessageBoxUtil.ShowError("User configuration file in " + filename + " is empty. IXTADOR Suite will be shut down. Please restart IXTADOR Suite.");
				}

				// User config file failed to parse....just kill everything....
				Process.GetCurrentProcess().Kill();
			}

			var gui = new IxtadorSuiteApp();
			gui.InitializeComponent();
			// Arguments are stored before Run because the startup and title logic read them. Run
			// blocks until shutdown, so the path is logged at exit.
			gui.CommandLineArguments = new List<string>(args);
			gui.Run();

			if (!string.IsNullOrEmpty(path))
			{
				Logger.Info("File path for user configuration : " + path + ".");
			}
		}

		public List<string> CommandLineArguments
		{
			get
			{
				return commandLineArguments;
			}

			set
			{
				commandLineArguments = value;
			}
		}

		public void OnAppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// The exception is sorted in three ways: framework exceptions are logged and shown as
			// a warning, out-of-memory gets at most one dialog, and anything else is logged as an
			// error and shown.
			Exception exception = e.Exception;
			FrameworkException frameworkException = exception as FrameworkException;
			OutOfMemoryException outOfMemoryException = exception as OutOfMemoryException;

			if (frameworkException != null)
			{
				frameworkException.LogException(LogManager.GetCurrentClassLogger());
				MessageBox.Show(frameworkException.Message, IxtadorSuiteCore.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			else if (outOfMemoryException != null)
			{
				if (OutOfMemoryDisplayCount == 0)
				{
					MessageBox.Show(IxtadorSuiteCore.Properties.Resources.OutOfMemoryErrorMessage, IxtadorSuiteCore.Properties.Resources.OutOfMemoryErrorTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
				}

				Logger.Info($"OnAppDispatcherUnhandledException: catch out of memory exception. Count:{OutOfMemoryDisplayCount}.");
				MemoryUtil.LogSystemMemory();
				OutOfMemoryDisplayCount++;
			}
			else
			{
				Logger.Error($"Captured unhandled exception: {exception}.");
				MessageBox.Show(exception.Message, IxtadorSuiteCore.Properties.Resources.UnexpectedErrorTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
			}

			// Marking every dispatcher exception handled keeps the application running instead of
			// ending the process.
			e.Handled = true;
		}

		private void OnAppStartup(object sender, StartupEventArgs e)
		{
			// Logging is configured before the first log call so that every later message reaches
			// the suite log file.
			ConfigureLogging();
			Logger.Info("In OnAppStartup.");

			try
			{
				// The result is discarded and any exception is only logged, so startup goes on
				// even if this call fails.
				FileUtil.GetTempDirectoryPath();
			}
			catch (Exception exp)
			{
				Logger.Error(exp);
			}

			Logger.Info(Environment.OSVersion.ToString());
			Logger.Info("System language: " + Thread.CurrentThread.CurrentCulture.EnglishName);

			var executingAssembly = Assembly.GetExecutingAssembly();
			var buildSource = this.GetBuildSourceValue(executingAssembly);
			var suiteVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

			Logger.Info("Suite Version: " + suiteVersionInfo.FileVersion + " (" + buildSource + ")");
			Logger.Info("Suite language: " + IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.SelectedCulture.EnglishName);

			// Removing the executable name leaves its folder with the trailing separator, so DLL
			// names can be appended directly, e.g. "C:\App\IxtadorSuite.exe" becomes "C:\App\".
			var assemblyLocation = executingAssembly.Location.Replace("IxtadorSuite.exe", string.Empty);
			try
			{
				// A missing file throws FileNotFoundException, which skips logging for that file
				// and every one after it but does not stop startup.
				var evnoVikVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation + "EvnoVik.dll");
				var configDataVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation + "ShelbyConfigData.dll");
				var audiogramVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation + "Ixtador.Audiogram.dll");
				var datConverterVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation + "Ixtador.Shelby.SuiteDataConverter.dll");

				Logger.Info(evnoVikVersionInfo.OriginalFilename + " Assembly Version: " + evnoVikVersionInfo.FileVersion);
				Logger.Info(configDataVersionInfo.OriginalFilename + " Assembly Version: " + configDataVersionInfo.FileVersion);
				Logger.Info(audiogramVersionInfo.OriginalFilename + " Assembly Version: " + audiogramVersionInfo.FileVersion);
				Logger.Info(datConverterVersionInfo.OriginalFilename + " Assembly Version: " + datConverterVersionInfo.FileVersion);
			}
			catch (FileNotFoundException)
			{
				Logger.Warn("Nuget Package Assembly versions not found");
			}

			MemoryUtil.LogSystemMemory();

			var splashScreen = new SplashScreen("Resources/IXTADOR_Logo_4C_Rev.jpg");
			// With autoClose true, the splash screen closes by itself once startup work has
			// finished on the dispatcher.
			splashScreen.Show(true);

			if (CommandLineUtil.FindOption(NoahOptionMoniker, commandLineArguments))
			{
				// The handler is subscribed before the service is activated, so a registration
				// raised during activation is still seen. The window is built later by
				// OnNoahServiceRegisterEvent, and the return skips the instrument service and the
				// assembly logging.
				RegisterNoahService.RegisterEvent += this.OnNoahServiceRegisterEvent;
				IxtadorSuiteApplication.Automation.IpcServer.Activate();
				RegisterNoahService.Activate();
				return;
			}
			else
			{
				if (CommandLineUtil.FindOption(OtoAccessOptionMoniker, commandLineArguments))
				{
					// The patient is loaded before the window is built, so CreateAndShowWindow
					// already sees it in MainOffice.
					InitializePatientFromOtoAccessRepository();
				}

				// The result is ignored; the main window opens whether or not the instrument
				// service started.
				this.TryStartInstrumentService();

				this.CreateAndShowWindow();
			}

			// Referenced assemblies are logged in ascending version order, only on the non-Noah
			// path.
			foreach (var assemblyName in Assembly.GetExecutingAssembly().GetReferencedAssemblies().OrderBy(x => x.Version))
			{
				Logger.Info(assemblyName);
			}
		}

		public bool TryStartInstrumentService()
		{
			var instumentServiceProcess = new InstrumentServiceProcess();
			return instumentServiceProcess.TryStart();
		}

		private static void InitializePatientFromOtoAccessRepository()
		{
			var patientId = string.Empty;
			try
			{
				var repository = MainOffice.Instance.ConfigurationRepository as OtoAccessRepository;
				var patient = repository?.Find(patientId);
				// A session selected in the repository comes first; otherwise the patient's last
				// session is used.
				var session = repository?.GetSelectedSession() ?? patient?.Sessions?.LastOrDefault();
				// A session with tests selects its last test, a session without tests selects just
				// the session, and a patient without a session is set alone; with no patient
				// nothing is set.
				if (patient != null && session != null && session.Tests.Any())
				{
					MainOffice.Instance.SetPatientAndSessionAndTest(patient, session.EntityId, session.Tests.Last().EntityId);
				}
				else if (patient != null && session != null && !session.Tests.Any())
				{
					MainOffice.Instance.SetPatientAndSessionAndTest(patient, session.EntityId);
				}
				else if (patient != null)
				{
					MainOffice.Instance.SetPatient(patient);
				}
			}
			catch (ArgumentNullException e)
			{
				LogArgumentNullExceptionFromOtoAccessRepository(e);
				var errorMessage = "Failed to load patient with ID " + patientId;
				Logger.Error(errorMessage);
				Ixtador.Wpf.Services.MessageBoxUtil.ShowWarning(errorMessage);
			}
		}

		private static void LogArgumentNullExceptionFromOtoAccessRepository(ArgumentException exception)
		{
			// Builds e.g. "Namespace.Type.Find threw ArgumentNullException for argument: id"; the
			// type prefix is dropped when TargetSite has no declaring type.
			var message = (exception.TargetSite.DeclaringType != null ?
			exception.TargetSite.DeclaringType.FullName + "." :
				string.Empty) +
			exception.TargetSite.Name + " threw " +
			"ArgumentNullException for argument: " + exception.ParamName;
			Logger.Error(message);
		}

		/// <summary>
		/// Logs go to CommonApplicationData\ValbeLia\IXTADOR Suite\Logs\SuiteLog.txt.
		/// </summary>
		private void ConfigureLogging() =>
			LogService.ConfigureLogging(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"ValbeLia",
				"IXTADOR Suite",
				"Logs"),
				"SuiteLog.txt");

		/// <summary>
		/// Returns the Source of the first IxtadorAssemblyBuildSource attribute on the assembly, or
		/// "unknown" when it has none.
		/// </summary>
		private string GetBuildSourceValue(Assembly assembly)
		{
			var buildSourceApplied = assembly.GetCustomAttributes(typeof(IxtadorAssemblyBuildSource), false);

			IxtadorAssemblyBuildSource buildSource = null;
			if (buildSourceApplied.Any())
			{
				buildSource = buildSourceApplied.Cast<IxtadorAssemblyBuildSource>().FirstOrDefault();
			}

			return buildSource != null ? buildSource.Source : "unknown";
		}

		private void OnNoahServiceRegisterEvent()
		{
			// Unsubscribing first keeps a repeated registration from building a second window.
			// BeginInvoke queues window creation on the application's dispatcher, whatever thread
			// raises the event.
			RegisterNoahService.RegisterEvent -= this.OnNoahServiceRegisterEvent;
			this.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)this.CreateAndShowWindow);
		}

		private void CreateAndShowWindow()
		{
			// The window is shown before the change flag is reset, so a preloaded patient does not
			// start out marked as unsaved.
			this.CreateMainWindow().Show();

			if (MainOffice.Instance.Patient != null)
			{
				MainOffice.Instance.Patient.ResetIsChanged();
			}

			if (MainOffice.Instance.ConfiguredDeviceRequiresInstrumentService())
			{
				// The version check runs only for devices that need the instrument service; its
				// result is not used here.
				MainOffice.Instance.IsInstrumentServiceVersionValid();
			}
		}

		private void OnAppSessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			// When the callback runs, it cancels the Windows session ending so unsaved work is not
			// lost.
			MainOffice.Instance.IfUnsavedWorkAskBeforeDoing(() =>
			{
				e.Cancel = true;
			});
		}

		private Window CreateMainWindow()
		{
			// Must run before the view model is built, because reportManager is passed into it and
			// into ConfigurationService.
			LoadReportPlugin();

			var dataContext = new PrimaryViewModel(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance, reportManager)
			{
				ConfigurationDialogService = new ConfigurationService(this.reportManager),
				PatientSelectionService = new PatientSelectionService(),
				CreatePatientListService = new PatientListService(),
				AboutService = new AboutService(),
				CounselConfigurationDialogService = new CounselConfigurationDialogService(),
				NewOtoscopyTestService = new NewOtoscopyTestService(),
				EditOtoscopyTestService = new EditOtoscopyTestService(),
				IsNoahPublicDataOnlyMode = this.FoundPublicDataOnlyOption()
			};

			var mainView = new PrimaryView()
			{
				DataContext = dataContext
			};

			var window = WindowBuilder.CreateMainWindow(
				this.GetMainWindowTitle(),
				mainView,
				"pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");

			// Bindings restore and save the size, position and state through the application
			// settings; the visible-area check runs afterwards so that it corrects the restored
			// values.
			this.SetMainWindowBindings(window);
			this.SetMainWindowInVisibleArea(window);

			// Closing can be cancelled in OnWindowClosing, which also triggers shutdown.
			window.Closing += OnWindowClosing;

			return window;
		}

		/// <summary>
		/// MEF fills reportManager from IXTADORReporting.dll in the base directory. A failure leaves it
		/// null, and the finally block still logs the outcome and only calls Initialize when a
		/// plugin was loaded.
		/// </summary>
		private void LoadReportPlugin()
		{
			try
			{
				var directoryCatalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "IXTADORReporting.dll");
				var compositionContainer = new CompositionContainer(directoryCatalog);
				// Fills this instance's Import fields, here reportManager, from the catalog.
				compositionContainer.SatisfyImportsOnce(this);
			}
			catch (Exception exception)
			{
				Logger.Error("Load report plugin failed: " + exception.Message);
			}
			finally
			{
				Logger.Info(reportManager == null ? "Unable to load report plugin" : "Report plugin loaded");
				ITemplateSettings templateSettings = SuiteReportSettings.Instance.TemplateSettings;
				var designTimeDataProvider = new SuiteReportDesignTimeDataProvider(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance);
				var dataProvider = new SuiteReportDataProvider()
				{
					AudiometrySetup = new AudiometryReportSetup()
				};

				reportManager?.Initialize(new IxtadorCore.Reporting.Configurations.ReportingConfiguration(), templateSettings, new SuiteTemplateConfiguration(), designTimeDataProvider, dataProvider);
			}
		}

		private string GetMainWindowTitle()
		{
			// otoAccess is checked first, so it wins when both options are given. The local title
			// always appends the internal test title; the Noah title does so only with
			// publicDataOnly, after marking the suite as a Noah module.
			if (CommandLineUtil.FindOption(OtoAccessOptionMoniker, commandLineArguments))
			{
				return IxtadorSuite.Properties.Resources.IXTADORSuiteTitleOtoAccess;
			}
			else if (CommandLineUtil.FindOption(NoahOptionMoniker, commandLineArguments))
			{
				var winTitle = IxtadorSuite.Properties.Resources.IXTADORSuiteTitleNoah;
				if (this.FoundPublicDataOnlyOption())
				{
					InternalTestModeUtil.SuiteRunningAsNoahModule(true);
					winTitle += InternalTestModeUtil.InternalTestModeTitle;
				}
				return winTitle;
			}
			else
			{
				return IxtadorSuite.Properties.Resources.IXTADORSuiteTitleLocal + " " + InternalTestModeUtil.InternalTestModeTitle;
			}
		}

		private bool FoundPublicDataOnlyOption() => CommandLineUtil.FindOption(PublicDataOnlyOptionMoniker, commandLineArguments);

		private void SetMainWindowBindings(Window window)
		{
			window.SetBinding(Control.HeightProperty, new Binding("LastHeight") { Source = IxtadorSuite.Properties.Settings.Default, Mode = BindingMode.TwoWay });
			window.SetBinding(Control.WidthProperty, new Binding("LastWidth") { Source = IxtadorSuite.Properties.Settings.Default, Mode = BindingMode.TwoWay });
			window.SetBinding(Canvas.LeftProperty, new Binding("LastLeft") { Source = IxtadorSuite.Properties.Settings.Default, Mode = BindingMode.TwoWay });
			window.SetBinding(Canvas.TopProperty, new Binding("LastTop") { Source = IxtadorSuite.Properties.Settings.Default, Mode = BindingMode.TwoWay });
			window.SetBinding(Window.WindowStateProperty, new Binding("LastWindowState") { Source = IxtadorSuite.Properties.Settings.Default, Mode = BindingMode.TwoWay });
		}

		private void SetMainWindowInVisibleArea(Window window)
		{
			// Only a normal-state window is adjusted. Unset (NaN) values become 0, a zero or
			// overflowing size becomes 90% of the primary screen, and the window is then shifted
			// left or up to fit, with a minimum of 0. Example: screen 1920 wide, Left 1500, Width
			// 800 gives 2300 > 1920, so Width is set to 1728; 1500 + 1728 > 1920, so Left becomes
			// 192.
			if (window.WindowState == WindowState.Normal)
			{
				var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

				if (double.IsNaN(window.Left))
				{
					window.Left = 0;
				}

				if (double.IsNaN(window.Top))
				{
					window.Top = 0;
				}

				if (double.IsNaN(window.Width))
				{
					window.Width = 0;
				}

				if (double.IsNaN(window.Height))
				{
					window.Height = 0;
				}

				// object.Equals compares the boxed double values, so an exact 0.0, whether stored
				// or set from NaN above, selects the default width.
				if (object.Equals(window.Width, 0.0))
				{
					window.Width = SystemParameters.PrimaryScreenWidth * 0.9;
				}
				else if (window.Left + window.Width > SystemParameters.PrimaryScreenWidth)
				{
					window.Width = SystemParameters.PrimaryScreenWidth * 0.9;
				}

				if (object.Equals(window.Height, 0.0))
				{
					window.Height = SystemParameters.PrimaryScreenHeight * 0.9;
				}
				else if (window.Top + window.Height > SystemParameters.PrimaryScreenHeight)
				{
					window.Height = SystemParameters.PrimaryScreenHeight * 0.9;
				}

				if (window.Left + window.Width > bounds.Width)
				{
					window.Left = bounds.Width - window.Width;
				}

				if (window.Left < 0)
				{
					window.Left = 0;
				}

				if (window.Top + window.Height > bounds.Height)
				{
					window.Top = bounds.Height - window.Height;
				}

				if (window.Top < 0)
				{
					window.Top = 0;
				}
			}
		}

		private static void OnWindowClosing(object sender, CancelEventArgs e)
		{
			Logger.Info("GUI Closing.");

			// The callback sets Cancel; a cancelled close returns and leaves the window open,
			// otherwise cleanup runs and the application shuts down.
			MainOffice.Instance.IfUnsavedWorkAskBeforeDoing(() =>
			{
				e.Cancel = true;
			});
			if (e.Cancel)
			{
				return;
			}            

			OnClosing();
			Application.Current.Shutdown();
		}

		private static void OnClosing()
		{
			Logger.Info("Shutting down.");

			// Report settings are saved and the logo file released before temporary files are
			// deleted after a 200 ms pause; the IPC server and MainOffice are deactivated last.
			SuiteReportSettings.Instance.Save();
			IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReleaseLogoFile();

			Thread.Sleep(200);
			FileUtil.CleanupTemporaryFiles();
			IxtadorSuiteApplication.Automation.IpcServer.Deactivate();
			MainOffice.Instance.Deactivate();

			Logger.Info("Exiting.");
		}

		protected override void OnStartup(StartupEventArgs startupEventArgs)
		{
			try
			{
				// A zero timeout tests ownership without blocking. Only the owner calls
				// base.OnStartup, which raises the Startup event; a second instance shows a
				// message and shuts down.
				if (this.mutex.WaitOne(TimeSpan.Zero, true))
				{
					// A class handler makes every TextBox select all its text when it gets focus.
					EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));

					base.OnStartup(startupEventArgs);
				}
				else
				{
					MessageBox.Show(string.Format(
						IxtadorSuite.Properties.Resources.ApplicationAlreadyRunningPhrase,
						IxtadorSuite.Properties.Resources.IXTADORSuiteName), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);

					Application.Current.Shutdown();
				}
			}
			catch (Exception e)
			{
				// Any exception during startup is logged at Info level and ends the application.
				Logger.Info($"Startup Exception {e}");
				Application.Current.Shutdown();
			}
		}

		/// <summary>
		/// A sender that is not a TextBox is ignored.
		/// </summary>
		private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			(sender as TextBox)?.SelectAll();
		}
	}
}
