/*
 * Handles the main screen's import, batch-transfer, test-assignment, save and help commands, each
 * as an Executed handler paired with a CanExecute check. The checks read the current tab or test
 * family, whether the session is locked, compare or merged, and the configured connection.
 * Single-file import accepts an XML file directly, or pulls the single file out of a ZIP, and
 * passes it to InstrumentFileProcessor. Batch transfers and test assignment first offer to save a
 * new patient and continue only if that save succeeds. An Allegro batch read waits for an external
 * process, checks for an error file, then loads batch data and opens the test-assignment dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;

using Ixtador.Wpf;
using Ixtador.Wpf.Services;

using ValbeLia.BluetoothCommunication;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

using NLog;

using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel
    {
		/// <summary>
		/// Lets the user pick an XML or ZIP instrument file, resolves it to one XML path and
		/// imports it into the current office data. Any failure is logged and shown as an error box
		/// rather than thrown.
		/// </summary>
		private void TransferSingleFile()
		{
			// Paired with Expire in the finally block, so the I/O activity state also ends on a
			// cancelled dialog, an empty file name or an exception.
			ioActivityEventHystereses.OnEvent();

			try
			{
				var fileDialogService = new OpenFileDialogService { Filter = "Instrument Files|*.xml;*.zip|XML Files|*.xml|ZIP Files|*.zip", InitialDirectory = System.IO.Path.GetPathRoot(Environment.SystemDirectory) };
				var result = fileDialogService.ShowDialog();

				// A cancelled dialog ends the command quietly; the finally block still runs.
				if (result.Equals(false))
				{
					return;
				}

				var instrumentDataFileName = GetInstrumentFileName(fileDialogService.FileName);

				// An empty name means the ZIP held zero files or more than one, and the user has
				// already been warned, so nothing is imported.
				if (instrumentDataFileName.Equals(string.Empty))
				{
					return;
				}

				// The processor is disposed as soon as the file is processed. The audiometry view
				// is refreshed inside the block so it shows the imported data.
				using (var fileProcessor = new InstrumentFileProcessor(mainOffice))
				{
					fileProcessor.ProcessInstrumentFile(instrumentDataFileName);
					AudiometryViewModel.UpdateData();
				}
			}
			catch (System.IO.DirectoryNotFoundException exception)
			{
				LogManager.GetCurrentClassLogger().Error(exception.Message);
				MessageBoxUtil.ShowError(exception.Message, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
			}
			catch (Ionic.Zip.ZipException exception)
			{
				// Also catches the exception thrown by EnsureEntriesStayInDirectory, so an archive
				// entry that points outside the folder is reported like a damaged ZIP.
				LogManager.GetCurrentClassLogger().Error(exception.Message);
				MessageBoxUtil.ShowError(exception.Message, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
			}
			catch (System.Xml.XmlException exception)
			{
				LogManager.GetCurrentClassLogger().Error(exception.Message);
				MessageBoxUtil.ShowError(exception.Message, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
			}
			catch (Exception exception)
			{
				LogManager.GetCurrentClassLogger().Error(exception.Message);
				// Unlike the cases above, the whole exception object is passed to the message box,
				// not just its message.
				MessageBoxUtil.ShowError(exception, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
			}
			finally
			{
				ioActivityEventHystereses.Expire();
			}
		}

		/// <summary>
		/// Anything not ending in ".xml" is treated as a ZIP. EndsWith(string) is case-sensitive
		/// here, so "visit.XML" also goes down the ZIP path.
		/// </summary>
		private static string GetInstrumentFileName(string sourceFileName)
		{
			if (!sourceFileName.EndsWith(".xml"))
			{
				return GetInstrumentFileNameFromZip(sourceFileName);
			}

			return sourceFileName;
		}

		/// <summary>
		/// Extracts the ZIP into a folder named after it, next to it. For example,
		/// "C:\in\visit.zip" extracts to "C:\in\visit". The archive must hold exactly one file at
		/// the folder's top level; files in subfolders are not counted. That file is copied up
		/// beside the ZIP, replacing any file of the same name. The extraction folder is then
		/// deleted and the copy's path is returned. Zero or several files give an empty string.
		/// </summary>
		private static string GetInstrumentFileNameFromZip(string sourceFileName)
		{
			using (var importZipFile = Ionic.Zip.ZipFile.Read(sourceFileName))
			{
				var sourceFileDirectoryName = System.IO.Path.GetDirectoryName(sourceFileName);
				var outputDirectory = sourceFileDirectoryName + System.IO.Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(sourceFileName);
				importZipFile.Encryption = Ionic.Zip.EncryptionAlgorithm.PkzipWeak;
				// Runs before ExtractAll so that an archive with an escaping entry throws before
				// any file is written.
				EnsureEntriesStayInDirectory(importZipFile, outputDirectory);
				// Files left in the folder by an earlier import are overwritten without asking.
				importZipFile.ExtractAll(outputDirectory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
				// EnumerateFiles lists only top-level files, so a file inside a subfolder leaves
				// this list empty.
				var filesInDirectory = Directory.EnumerateFiles(outputDirectory).ToList();

				// File contains no session.
				if (!filesInDirectory.Any())
				{
					LogManager.GetCurrentClassLogger().Error(Properties.Resources.FileContainsMultipleSessionsPhrase);
					MessageBoxUtil.ShowWarning(Properties.Resources.FileContainsMultipleSessionsPhrase, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
					CleanExtractedFilesDirectory(outputDirectory);
					return string.Empty;
				}

				// File contains more than one session.
				if (filesInDirectory.Count() > 1)
				{
					LogManager.GetCurrentClassLogger().Error(Properties.Resources.FileContainsMultipleSessionsPhrase);
					MessageBoxUtil.ShowWarning(Properties.Resources.FileContainsMultipleSessionsPhrase, Application.Current.MainWindow, Properties.Resources.SingleFileTransferErrorTitle);
					CleanExtractedFilesDirectory(outputDirectory);
					return string.Empty;
				}

				var sessionFilePath = filesInDirectory.First();
				// Built from the ZIP's directory, so "C:\in\visit\session.xml" becomes
				// "C:\in\session.xml".
				var sessionFileName = sourceFileDirectoryName + Path.DirectorySeparatorChar + Path.GetFileName(sessionFilePath);
				System.IO.File.Copy(sessionFilePath, sessionFileName, true);
				// Deleted only after the copy, because the returned path points at the copy and
				// not into the extraction folder.
				CleanExtractedFilesDirectory(outputDirectory);
				return sessionFileName;
			}
		}

		/// <summary>
		/// Rejects the archive if any entry resolves outside outputDirectory. Example: for output
		/// "C:\data\visit", an entry "..\x.xml" resolves to "C:\data\x.xml". That does not start
		/// with "C:\data\visit\", so the method throws.
		/// </summary>
		private static void EnsureEntriesStayInDirectory(Ionic.Zip.ZipFile zipFile, string outputDirectory)
		{
			// The trailing separator stops a sibling folder from passing the prefix test. For
			// example, "C:\data\visit2\a.xml" does not start with "C:\data\visit\".
			var outputRoot = Path.GetFullPath(outputDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

			foreach (var entry in zipFile)
			{
				var destination = Path.GetFullPath(Path.Combine(outputDirectory, entry.FileName));

				if (!destination.StartsWith(outputRoot, StringComparison.OrdinalIgnoreCase))
				{
					throw new Ionic.Zip.ZipException("The archive entry '" + entry.FileName + "' lies outside of the extraction folder.");
				}
			}
		}

		/// <summary>
		/// Deletes depth first. Subfolders are emptied and removed first, then this folder's files,
		/// so the folder is empty when Directory.Delete (non-recursive) runs.
		/// </summary>
		private static void CleanExtractedFilesDirectory(string extractedFilesDir)
		{
			var dirs = Directory.GetDirectories(extractedFilesDir);

			foreach (var dir in dirs)
			{
				CleanExtractedFilesDirectory(dir);
			}

			var extractedFiles = Directory.GetFiles(extractedFilesDir).ToList();

			foreach (var file in extractedFiles)
			{
				System.IO.File.Delete(file);
			}

			Directory.Delete(extractedFilesDir);
		}

		// LOCAL FLEX DATA
		private void LocalCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{			
			audiometryViewModelProperty.Value.LocalFlexDataTransfer();
		}

		private void LocalCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool isAudiometryTab = Object.Equals(SelectedTabItemIndex, AudiometryTabIndex);
			// Enabled only on the audiometry tab, with the local program installed, and when there
			// is no session or the session is not locked, compare or merged.
			e.CanExecute = BluetoothCommunicationUtil.IsIxtadorAmtasInstalledLocally && (mainOffice.Session == null || !this.IsSessionBlocked()) && isAudiometryTab;			
		}

		//IMPORT WIRELESS AND/OR OAE DATA
		private void ImportCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// The tab index decides the branch, while ImportCommandCanExecute decides enablement
			// from mainOffice.CurrentTestFamily.
			bool isAudiometryTab = Object.Equals(SelectedTabItemIndex, AudiometryTabIndex);
			// The reflex tab counts as tympanometry, so both tabs start the Allegro read.
			bool isTympanometryTab = Object.Equals(SelectedTabItemIndex, TympanometryTabIndex) || Object.Equals(SelectedTabItemIndex, ReflexTabIndex);
			bool isOaeTab = Object.Equals(SelectedTabItemIndex, OaeTabIndex);

			// FLEX
			if (isAudiometryTab)
			{
			    audiometryViewModelProperty.Value.FlexBatchImportDataExecuted();				
			}

			// ALLEGRO
			if (isTympanometryTab)
			{
				// Queued on the dispatcher, so this handler returns before the Allegro read, and
				// its wait for the external process, begins.
				System.Windows.Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
				{
					this.isBusyHystereses.OnEvent();
                    this.tympanometryViewModelProperty.Value.ShowIoEvent(4000);
					this.BatchReadAllegroTestData();
				}));
			}

			// OAE
			if (isOaeTab)
			{
				// Null when the selected device is not IOAEControllable. The ?. call below then
				// requests nothing.
				var selectedDevice = this.selectedDeviceHolder.Principal as IOAEControllable;

				Action batchTransferDataAction = () =>
					{
						this.isBusyHystereses.OnEvent();
						this.oaeViewModelProperty.Value.ShowIoEvent(4000);
						selectedDevice?.RequestTests();
					};

				Action saveSessionAction = () =>
					{
						this.isBusyHystereses.OnEvent();
						// The transfer only starts after a successful save. A failed save leaves
						// the batch transfer undone.
						var saveSucceeded = this.mainOffice.SavePatient();

						if (saveSucceeded)
						{
							batchTransferDataAction();
						}
					};

				if (this.mainOffice.HasNewPatient())
				{
					// AskBeforeDoing runs saveSessionAction only if the user agrees; the prompt
					// asks about saving the new patient.
					this.mainOffice.AskBeforeDoing(saveSessionAction, Properties.Resources.BatchTransferMessageTitle, Properties.Resources.DoYouWantToSaveTheNewPatient);
				}
				else
				{
					batchTransferDataAction();
				}
			}
		}

		private void ImportCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// At most one of the three flags can be true, since all compare the same family value.
			// Only one branch below assigns CanExecute.
			var testFamily = this.mainOffice.CurrentTestFamily;
			var canExecuteFlex = Object.Equals(testFamily, TestFamily.Audiometry);
			var canExecuteAllegro = Object.Equals(testFamily, TestFamily.Tympanometry) || Object.Equals(this.mainOffice.CurrentTestFamily, TestFamily.Reflex);
			var canExecuteOae = Object.Equals(testFamily, TestFamily.OAE);

			if (!canExecuteFlex && !canExecuteAllegro && !canExecuteOae)
			{
				e.CanExecute = false;
				return;
			}

			if (canExecuteFlex)
			{
				//Flex 
				e.CanExecute = this.configuration.GeneralConfiguration.FlexConnectionSelected && (mainOffice.Session == null || !this.IsSessionBlocked());
			}

			if (canExecuteAllegro)
			{
				e.CanExecute = this.configuration.GeneralConfiguration.AllegroConnectionSelected && (mainOffice.Session == null || !this.IsSessionBlocked());
			}

			if (canExecuteOae)
			{//corti
				// OAE import is enabled only when the configured OAE connection is Corti.
				e.CanExecute = Object.Equals(this.configuration.GeneralConfiguration.OAEConnection, OAEConnectionChoices.Corti) && (mainOffice.Session == null || !this.IsSessionBlocked());
			}
		}

		//WIRELESS DATA
		private void WirelessCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			audiometryViewModelProperty.Value.WirelessBatchDataExecuted();
		}

		private void WirelessCommandCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			bool isAudiometryTab = Object.Equals(SelectedTabItemIndex, AudiometryTabIndex);
			// Reads the Configuration singleton directly rather than this.configuration.
			var generalConfiguration = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance;
			// Also requires at least one Flex device to be present.
			e.CanExecute = generalConfiguration.WirelessConnectionSupported && generalConfiguration.GeneralConfiguration.FlexConnectionSelected && this.mainOffice.FlexViewModel.FlexDevices.Any() && isAudiometryTab; 
		}

		/// <summary>
		/// Starts the Allegro test request, possibly after a save prompt. It then polls until no
		/// process named "loadit" remains. Afterwards, an "Ampdata.tmp" file in the batch data
		/// folder ends the read: any error code in it is reported and the file is deleted.
		/// Otherwise batch data is loaded and, if present, the test-assignment dialog opens.
		/// </summary>
		private void BatchReadAllegroTestData()
		{
			Action performBatchReadAllegroDataExecutedAction = () =>
				{
					this.isBusyHystereses.OnEvent();
                    this.tympanometryViewModelProperty.Value.ShowIoEvent(4000);
					(MainOffice.Instance.AllegroTympanometer as IControllable)?.RequestTests();
				};

			Action saveSessionAction = () =>
				{
					this.isBusyHystereses.OnEvent();
					var saveSucceeded = this.mainOffice.SavePatient();

					if (saveSucceeded)
					{
						performBatchReadAllegroDataExecutedAction();
					}
				};

			if (this.mainOffice.HasNewPatient())
			{
				this.mainOffice.AskBeforeDoing(saveSessionAction, Properties.Resources.BatchTransferMessageTitle, Properties.Resources.DoYouWantToSaveTheNewPatient);
			}
			else
			{
				performBatchReadAllegroDataExecutedAction();
			}

			Process[] prs = Process.GetProcessesByName("loadit");

			// Re-queries in a tight loop on the calling thread, so this method does not return
			// until every "loadit" process has exited.
			while (prs.Length != 0)
			{
				prs = Process.GetProcessesByName("loadit");
			}

			var batchDataPath = IxtadorSuiteCore.Configuration.Suite.ConfigurationUtil.AllegroBatchDataPath;
			var hasBatchData = AllegroBatchDataManager.Instance.HasBatchData;
			var filename = batchDataPath + "\\Ampdata.tmp";

			// If the temp file exists, it is read by CheckErrorFile and then deleted. Batch data
			// is not loaded in this case.
			if (File.Exists(filename))
			{
				this.CheckErrorFile();
				File.Delete(filename);
				return;
			}

			AllegroBatchDataManager.Instance.LoadBatchData();

			if (AllegroBatchDataManager.Instance.HasBatchData)
			{
				// Called directly with null event arguments. AssignTestsExecuted does not use its
				// parameters.
				this.AssignTestsExecuted(this, null);
			}
			else
			{
				MessageBoxUtil.ShowInformation(Properties.Resources.NoAllegroTestFoundPhrase);
			}
		}

		/// <summary>
		/// Reads the whole "Ampdata.tmp" file. If its first UInt16 equals 0x0097, the next byte
		/// picks one of twelve messages (0x01 to 0x0c), which is shown in an error box. Any other
		/// byte, or any other leading value, shows nothing.
		/// </summary>
		private void CheckErrorFile()
		{

			var batchDataPath = IxtadorSuiteCore.Configuration.Suite.ConfigurationUtil.AllegroBatchDataPath;
			var hasBatchData = AllegroBatchDataManager.Instance.HasBatchData;
			var filename = batchDataPath + "\\Ampdata.tmp";

			if (File.Exists(filename))
			{
				System.IO.Stream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open);
				byte[] bitFile = new byte[stream.Length];
				stream.Read(bitFile, 0, (int)stream.Length);
				stream.Close();
				// ReadUInt16 and NextByte consume the buffer in sequence, so the message byte is
				// the one right after the leading 16-bit value.
				var myBits = new AllegroDataReader(bitFile);
				ushort errRecord = myBits.ReadUInt16();
				string returnError = string.Empty;

				if (errRecord == 0x0097)
				{
                    
					switch (myBits.NextByte())
					{
						case 0x01:
							returnError = "No reply from instrument";
							break;

						case 0x02:
							returnError = "No instrument found";
							break;

						case 0x03:
							returnError = "System error";
							break;

						case 0x04:
							returnError = "Function unavailable";
							break;

						case 0x05:
							returnError = "Unknown instrument type";
							break;

						case 0x06:
							returnError = "Message failure";
							break;

						case 0x07:
							returnError = "Data import was cancelled";
							break;

						case 0x08:
							returnError = "No records found";
							break;

						case 0x09:
							returnError = "Error reading records";
							break;

						case 0x0a:
							returnError = "Wrong instrument type (Tymp)";
							break;

						case 0x0b:
							returnError = "Wrong instrument type (Audiometer)";
							break;

						case 0x0c:
							returnError = "Wrong record type";
							break;
						default:
                            break;
					}

					if (returnError != string.Empty)
					{
                        
						MessageBoxUtil.ShowError(returnError, null, "Allegro Batch Transfer");
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the app is not busy, the session is absent or not blocked, and
		/// the device is IControllable and enabled. The device must also read TestsInFile or Other.
		/// The device is the Allegro tympanometer for the tympanometry family with an Allegro
		/// connection; otherwise it is the selected device.
		/// </summary>
		private bool CanBatchReadExecute()
		{
			var testFamily = this.mainOffice.CurrentTestFamily;
			var canExecuteAllegro = Object.Equals(testFamily, TestFamily.Tympanometry) && IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.AllegroConnectionSelected;
			IDevice selectedDevice = null;

			// The reflex family, or tympanometry without the Allegro connection, takes the else
			// branch and checks the selected device instead.
			if (canExecuteAllegro)
			{
				selectedDevice = this.mainOffice.AllegroTympanometer;

				if (!this.isBusy)
				{
					if (this.mainOffice.Session == null || !this.IsSessionBlocked())
					{
						if ((selectedDevice is IControllable) && selectedDevice.IsEnabled)
						{
							return selectedDevice.ReadDataType == ReadDataType.TestsInFile || selectedDevice.ReadDataType == ReadDataType.Other;
						}
					}
				}
			}
			else
			{
				selectedDevice = this.selectedDeviceHolder.Principal;

				if (!this.isBusy)
				{
					if (this.mainOffice.Session == null || !this.IsSessionBlocked())
					{
						if ((selectedDevice is IControllable) && selectedDevice.IsEnabled)
						{
							return selectedDevice.ReadDataType == ReadDataType.TestsInFile || selectedDevice.ReadDataType == ReadDataType.Other;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Shows the test-assignment dialog, after offering to save a new patient. If an assignment
		/// was saved, the affected patient is reloaded on the dispatcher. Allegro batch data is
		/// reloaded for tympanometry. The parameters are not read, so null is accepted.
		/// </summary>
		private void AssignTestsExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			Action assignTestsDialogAction = () =>
				{
					AssignTestsService.ShowDialog();

					if (!AssignTestsService.AssignmentSaved)
					{
						return;
					}

					// Queued, so the whisper below is shown before this reload runs.
					Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
					{
						var testFamily = MainOffice.GetTestFamily(AssignTestsService.TestToSet);

						// Load the current patient because it was saved.
						if (AssignTestsService.CurrentPatientSaved)
						{
							this.mainOffice.RefreshCurrentPatient(AssignTestsService.SessionGuid, AssignTestsService.TestToSet, testFamily);
						}
						else if (AssignTestsService.SelectedNewPatient != null)
						{
							// Load the new patient that was just saved.
							this.mainOffice.SetPatientAndSessionAndTest(AssignTestsService.SelectedNewPatient, AssignTestsService.SessionGuid, AssignTestsService.TestToSet.EntityId, testFamily);
						}

						if (Object.Equals(testFamily, TestFamily.Tympanometry) && IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.AllegroConnectionSelected)
						{
							AllegroBatchDataManager.Instance.LoadBatchData();
						}

					}));

					// The two numbers are passed unchanged to WhisperUtil.ShowWhisper.
					WhisperUtil.ShowWhisper(Properties.Resources.SaveBatchTestsPhrase, 2d, 1.5d);
				};

			Action savePatient = () =>
				{
					var saveSucceeded = this.mainOffice.SavePatient();

					if (saveSucceeded)
					{
						assignTestsDialogAction();
					}
				};

			if (this.mainOffice.HasNewPatient())
			{
				this.mainOffice.AskBeforeDoing(savePatient, Properties.Resources.AssignTestsTitle, Properties.Resources.DoYouWantToSaveTheNewPatient);
			}
			else
			{
				assignTestsDialogAction();
			}
		}

		private void AssignTestsCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// Each family counts only when its own batch manager holds data. For example, on the
			// OAE family, Amtas or Allegro batch data does not enable the command.
			var testFamilyOae = Object.Equals(GetCurrentTestFamily(), TestFamily.OAE);				
			var oaeBatchDataAvailable = testFamilyOae && CortiBatchDataManager.Instance.HasBatchData;
			var testFamilyAudiometry = Object.Equals(GetCurrentTestFamily(), TestFamily.Audiometry);
			var amtasBatchDataAvailable = testFamilyAudiometry && AmtasBatchDataManager.Instance.HasBatchData;
			var testFamilyTymp = Object.Equals(GetCurrentTestFamily(), TestFamily.Tympanometry) || Object.Equals(GetCurrentTestFamily(), TestFamily.Reflex);
            var allegroBatchDataAvailable = testFamilyTymp && AllegroBatchDataManager.Instance.HasBatchData;
			// AssignTestsService must also exist, since the dialog action calls it without a null
			// check.
			e.CanExecute = !this.isBusy && (this.mainOffice.Session == null || !this.IsSessionBlocked()) && this.AssignTestsService != null && (oaeBatchDataAvailable || amtasBatchDataAvailable || allegroBatchDataAvailable);
		}

		/// <summary>
		/// A null session counts as not blocked; a compare, locked or merged session blocks editing
		/// commands.
		/// </summary>
		private bool IsSessionBlocked()
		{
			return this.mainOffice.Session != null && (this.mainOffice.Session.IsCompareSession || this.mainOffice.Session.IsLocked || this.mainOffice.Session.IsMergedSession);
		}

		//To save paitent session
		private void SaveExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.isBusyHystereses.OnEvent();
			// The session is locked and saved in one call. Afterwards the editable marker is
			// cleared, since a locked session is no longer edited.
			this.mainOffice.LockSessionAndSavePatient();

			//Clears off editable icon
			this.mainOffice.IsCurrentPatientLoadedAndEditable = false;
		}

		private void SaveCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// Requires a loaded session that is not locked, compare or merged, no busy state, and
			// a repository that can lock sessions.
			var canExecute = this.sessionHolder.Principal != null && !this.isBusy && !this.sessionHolder.Principal.IsLocked && (this.sessionHolder.Principal == null || (!this.sessionHolder.Principal.IsCompareSession && !this.sessionHolder.Principal.IsMergedSession)) && this.mainOffice.Repository != null && this.mainOffice.Repository.CanLockPatientSession;

			if (canExecute)
			{
				var hasNoTests = MainOffice.Instance.Session.Tests == null;
				var hasNoTestData = MainOffice.Instance.Session.Tests != null && MainOffice.Instance.Session.Tests.ToList().Count == 0;

				// A session whose Tests is null or empty cannot be locked and saved. For example,
				// a new session with zero tests leaves Save disabled.
				if (hasNoTests || hasNoTestData)
				{
					e.CanExecute = false;
					return;
				}
			}

			e.CanExecute = canExecute;
		}

		// To save as Draft
		private void SaveDraftExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// Unlike SaveExecuted, this saves without locking. The editable marker then follows
			// the result: true after a successful save, false after a failed one.
			this.isBusyHystereses.OnEvent();            
            var success = this.mainOffice.SavePatient();
            MainOffice.Instance.IsCurrentPatientLoadedAndEditable = success;
            this.UpdateCompareAudiogramVisibility();
		}

		private void SaveDraftCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// With no session loaded, the only requirement is a repository; busy state is not
			// checked in that case. With a session, it must be unlocked, not compare or merged,
			// and the app must not be busy.
			e.CanExecute = (this.sessionHolder.Principal == null || (!this.isBusy && !this.sessionHolder.Principal.IsLocked && (this.sessionHolder.Principal == null || (!this.sessionHolder.Principal.IsCompareSession && !this.sessionHolder.Principal.IsMergedSession)))) && this.mainOffice.Repository != null;
		}

		//HELP
		private void HelpExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// Repeats the CanExecute check, so the handler does nothing when called while busy or
			// without a view service.
			if (!this.HelpCanExecute())
			{
				return;
			}

			// Opens the help file through the report manager's view service.
			this.ReportManager.ViewService.View(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.HelpFilePath);
		}

		private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.HelpCanExecute();
		}

		private bool HelpCanExecute()
		{
			return !this.isBusy && this.ViewService != null;
		}

		private void UpdateProbeToneSelectors()
		{
			SetTympanometryProbeToneSelector();
			SetReflexProbeToneSelector();
		}
	}
}
