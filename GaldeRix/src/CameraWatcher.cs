/*
 * Watches USB device arrival and removal through WMI and keeps a list of the cameras that are
 * currently present, matched by one or two configured device names. Two event watchers react to
 * any Win32_USBHub instance being created or deleted, and each event reruns the camera query
 * rather than inspecting the device in the event. On creation, cameras not yet listed are added
 * and reported through UsbCameraInserted. On deletion, listed cameras missing from a fresh query
 * are removed and reported through UsbCameraRemoved. The shared list is locked on each access
 * because watcher callbacks arrive asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using NLog;

namespace ValbeLia.GaldeRix
{
	public class CameraWatcher : IDisposable
	{
		/// <summary>
		/// Each configured name adds a name = '...' condition after WHERE, as built in
		/// GetConfiguredQuery.
		/// </summary>
		private static readonly string BaseQuery = "SELECT * FROM Win32_PnPEntity WHERE";
		/// <summary>
		/// These take a VID_ or PID_ tag followed by four uppercase letters or digits out of a PnP
		/// device ID, so lowercase hex digits would not match.
		/// </summary>
		private static readonly Regex PatternVid = new Regex("VID_[0-9A-Z]{4}", RegexOptions.Compiled);
		private static readonly Regex PatternPid = new Regex("PID_[0-9A-Z]{4}", RegexOptions.Compiled);

		/// <summary>
		/// WITHIN 2 makes WMI poll for hub changes every 2 seconds, so an event can trail the
		/// physical change by up to that long.
		/// </summary>
		private readonly WqlEventQuery InsertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
		private readonly WqlEventQuery RemoveQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
		/// <summary>
		/// Holds the cameras seen so far, and every read or write of it happens under a lock on the
		/// list itself.
		/// </summary>
		private readonly List<CameraProperties> cameraPropertiesList = new List<CameraProperties>();
		private readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly string cameraQuery;

		private ManagementEventWatcher insertWatcher;
		private ManagementEventWatcher removeWatcher;
		/// <summary>
		/// Used by DeviceInsertedEvent, while ActiveCameras and InitializeCameras create their own
		/// searcher on each call.
		/// </summary>
		private ManagementObjectSearcher managementObjectSearcher;
		private bool disposed;

		public event EventHandler<CameraEventArgs> UsbCameraInserted;

		public event EventHandler<CameraEventArgs> UsbCameraRemoved;

		/// <summary>
		/// Either name may be null or empty, and GetConfiguredQuery decides the resulting filter.
		/// </summary>
		public CameraWatcher(string camera1, string camera2)
		{
			InitCameraWatcher();
			cameraQuery = GetConfiguredQuery(camera1, camera2);
			managementObjectSearcher = new ManagementObjectSearcher(cameraQuery);
		}

		/// <summary>
		/// With names A and B the result is SELECT * FROM Win32_PnPEntity WHERE name = 'A' or name
		/// = 'B', and with only one name set, just that single condition follows WHERE.
		/// </summary>
		private static string GetConfiguredQuery(string camera1, string camera2)
		{
			string query = BaseQuery;

			if (!string.IsNullOrEmpty(camera1))
			{
				query += $" name = '{EscapeWql(camera1)}'";
			}

			// The or is added only when both names are present, so a single name never leaves a
			// stray operator.
			if (!string.IsNullOrEmpty(camera1) && !string.IsNullOrEmpty(camera2))
			{
				query += " or";
			}

			if (!string.IsNullOrEmpty(camera2))
			{
				query += $" name = '{EscapeWql(camera2)}'";
			}

			return query;
		}

		/// <summary>
		/// Backslashes are doubled first so that the backslash added before each quote is not
		/// doubled again, and a name like it's cam becomes it\'s cam.
		/// </summary>
		private static string EscapeWql(string value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Returns the first match, or an empty string when the ID has no VID_ tag.
		/// </summary>
		private static string GetVid(string source)
		{
			Match matchVid = PatternVid.Match(source);
			return !matchVid.Success ? string.Empty : matchVid.Value;
		}

		private static string GetPid(string source)
		{
			Match matchPid = PatternPid.Match(source);
			return !matchPid.Success ? string.Empty : matchPid.Value;
		}

		/// <summary>
		/// An ID containing VID_1234&amp;PID_ABCD yields "VID_1234&amp;PID_ABCD", and an ID with
		/// neither tag yields "&amp;".
		/// </summary>
		private static string GetFormattedVidPidPattern(string source)
		{
			return $"{GetVid(source)}&{GetPid(source)}";
		}

		/// <summary>
		/// Handlers are attached before Start, so the first event each watcher delivers already has
		/// a handler.
		/// </summary>
		private void InitCameraWatcher()
		{
			insertWatcher = new ManagementEventWatcher(InsertQuery);
			insertWatcher.EventArrived += DeviceInsertedEvent;
			insertWatcher.Start();

			removeWatcher = new ManagementEventWatcher(RemoveQuery);
			removeWatcher.EventArrived += DeviceRemovedEvent;
			removeWatcher.Start();
		}

		/// <summary>
		/// Runs the camera query again and returns a new list without touching the stored list or
		/// raising events. ManagementException is not caught here, so it reaches the caller.
		/// </summary>
		public List<CameraProperties> ActiveCameras()
		{
			var activeCameras = new List<CameraProperties>();

			using (var managementObjectSearcher = new ManagementObjectSearcher(cameraQuery))
			{
				foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					// DeviceID holds only the VID/PID tags from GetFormattedVidPidPattern, while
					// PNPDeviceID keeps the full ID.
					var currentActiveCamera = new CameraProperties
					{
						Caption = managementBaseObject["Caption"]?.ToString(), ClassGuid = managementBaseObject["ClassGuid"]?.ToString(),
						ConfigManagerErrorCode = managementBaseObject["ConfigManagerErrorCode"]?.ToString(),
						ConfigManagerUserConfig = managementBaseObject["ConfigManagerUserConfig"]?.ToString(),
						CreationClassName = managementBaseObject["CreationClassName"]?.ToString(), Description = managementBaseObject["Description"]?.ToString(),
						DeviceID = GetFormattedVidPidPattern(managementBaseObject["DeviceID"].ToString()), Manufacturer = managementBaseObject["Manufacturer"]?.ToString(),
						Name = managementBaseObject["Name"]?.ToString(), PNPDeviceID = managementBaseObject["PNPDeviceID"]?.ToString(),
						Service = managementBaseObject["Service"]?.ToString(), Status = managementBaseObject["Status"]?.ToString(),
						SystemCreationClassName = managementBaseObject["SystemCreationClassName"]?.ToString(), SystemName = managementBaseObject["SystemName"]?.ToString()
					};

					activeCameras.Add(currentActiveCamera);
				}
			}

			return activeCameras;
		}

		/// <summary>
		/// Fills the stored list with the cameras present now without raising UsbCameraInserted, so
		/// calling it before any hub event keeps the first insertion from reporting cameras already
		/// connected. On a query failure the error is logged and the list keeps whatever was added
		/// up to that point.
		/// </summary>
		public void InitializeCameras()
		{
			try
			{
				using (var managementObjectSearcher = new ManagementObjectSearcher(cameraQuery))
				{
					foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
					{
						var currentActiveCamera = new CameraProperties
						{
							Caption = managementBaseObject["Caption"]?.ToString(), ClassGuid = managementBaseObject["ClassGuid"]?.ToString(),
							ConfigManagerErrorCode = managementBaseObject["ConfigManagerErrorCode"]?.ToString(),
							ConfigManagerUserConfig = managementBaseObject["ConfigManagerUserConfig"]?.ToString(),
							CreationClassName = managementBaseObject["CreationClassName"]?.ToString(), Description = managementBaseObject["Description"]?.ToString(),
							DeviceID = GetFormattedVidPidPattern(managementBaseObject["DeviceID"].ToString()), Manufacturer = managementBaseObject["Manufacturer"]?.ToString(),
							Name = managementBaseObject["Name"]?.ToString(), PNPDeviceID = managementBaseObject["PNPDeviceID"]?.ToString(),
							Service = managementBaseObject["Service"]?.ToString(), Status = managementBaseObject["Status"]?.ToString(),
							SystemCreationClassName = managementBaseObject["SystemCreationClassName"]?.ToString(), SystemName = managementBaseObject["SystemName"]?.ToString()
						};

						// Contains uses value equality, so a camera already listed from an earlier
						// scan is not added twice.
						lock (cameraPropertiesList)
						{
							if (!cameraPropertiesList.Contains(currentActiveCamera))
							{
								cameraPropertiesList.Add(currentActiveCamera);
							}
						}
					}
				}
			}
			catch (ManagementException managementException)
			{
				Logger.Error($"An error occurred while querying for WMI data: {managementException.Message}");
			}
		}

		/// <summary>
		/// Any hub creation triggers a full rescan. Every matching camera not yet listed is added
		/// and announced, so one event can report several cameras, or none if the new device is not
		/// a configured camera.
		/// </summary>
		private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
		{
			try
			{
				foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					var currentActiveCamera = new CameraProperties
					{
						Caption = managementBaseObject["Caption"]?.ToString(), ClassGuid = managementBaseObject["ClassGuid"]?.ToString(),
						ConfigManagerErrorCode = managementBaseObject["ConfigManagerErrorCode"]?.ToString(),
						ConfigManagerUserConfig = managementBaseObject["ConfigManagerUserConfig"]?.ToString(),
						CreationClassName = managementBaseObject["CreationClassName"]?.ToString(), Description = managementBaseObject["Description"]?.ToString(),
						DeviceID = GetFormattedVidPidPattern(managementBaseObject["DeviceID"].ToString()), Manufacturer = managementBaseObject["Manufacturer"]?.ToString(),
						Name = managementBaseObject["Name"]?.ToString(), PNPDeviceID = managementBaseObject["PNPDeviceID"]?.ToString(),
						Service = managementBaseObject["Service"]?.ToString(), Status = managementBaseObject["Status"]?.ToString(),
						SystemCreationClassName = managementBaseObject["SystemCreationClassName"]?.ToString(), SystemName = managementBaseObject["SystemName"]?.ToString()
					};

					lock (cameraPropertiesList)
					{
						if (!cameraPropertiesList.Contains(currentActiveCamera))
						{
							cameraPropertiesList.Add(currentActiveCamera);
							// The event is raised while the lock is held, so other users of the
							// list wait until the handlers return.
							UsbCameraInserted?.Invoke(this, new CameraEventArgs { CameraProperties = currentActiveCamera });
						}
					}
				}
			}
			catch (ManagementException managementException)
			{
				Logger.Error($"An error occurred while querying for WMI data: {managementException.Message}");
			}
		}

		/// <summary>
		/// A hub deletion does not say which camera left, so the stored list is compared with a
		/// fresh query and every stored entry that is no longer returned counts as removed.
		/// </summary>
		private void DeviceRemovedEvent(object sender, EventArrivedEventArgs e)
		{
			try
			{
				List<CameraProperties> activeCameras = ActiveCameras();
				List<CameraProperties> mismatchCameraPropertiesList;
				lock (cameraPropertiesList)
				{
					// Except matches by Equals and GetHashCode over all properties, so a stored
					// camera whose Status or any other property now reads differently also counts
					// as removed.
					mismatchCameraPropertiesList = cameraPropertiesList.Except(activeCameras).ToList();
					// Removing exactly the computed entries inside the same lock keeps the stored
					// list in step with the removals reported below.
					cameraPropertiesList.RemoveAll(mismatchCameraPropertiesList.Contains);
				}

				// The removal events are raised after the lock is released, from the local list.
				foreach (CameraProperties cameraProperties in mismatchCameraPropertiesList)
				{
					UsbCameraRemoved?.Invoke(this, new CameraEventArgs { CameraProperties = cameraProperties });
				}
			}
			catch (ManagementException managementException)
			{
				Logger.Error($"An error occurred while querying for WMI data: {managementException.Message}");
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the disposing path releases anything, and a second call returns at once because
		/// disposed is already set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Both watchers are shut down before the searcher that the insert handler uses is
				// disposed.
				insertWatcher.EventArrived -= DeviceInsertedEvent;
				insertWatcher.Stop();
				insertWatcher.Dispose();
				insertWatcher = null;

				removeWatcher.EventArrived -= DeviceRemovedEvent;
				removeWatcher.Stop();
				removeWatcher.Dispose();
				removeWatcher = null;

				managementObjectSearcher.Dispose();
				managementObjectSearcher = null;

				// Clearing the list drops the stored cameras without raising UsbCameraRemoved for
				// them.
				cameraPropertiesList.Clear();
			}

			disposed = true;
		}
	}
}
