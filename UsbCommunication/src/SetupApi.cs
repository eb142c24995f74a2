/*
 * Declares the Win32 constants, structures and P/Invoke signatures used to open device paths and
 * to enumerate devices through SetupAPI and the configuration manager. SetupDiGetClassDevs yields
 * a device info set. Enumeration calls walk that set by memberIndex until they return false, and
 * SetupDiDestroyDeviceInfoList must release it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZALNERO.Common.UsbCommunication
{
	internal static class SetupApi
	{
		private const Int32 BufferSize = 2048;
		/// <summary>
		/// This is the Win32 handle sentinel. Callers also use it as the initial value to tell
		/// whether WinUsb_Initialize filled in a handle.
		/// </summary>
		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
		public const Int32 NO_ERROR = 0;
		public const Int32 ERROR_IO_PENDING = 997;
		public const Int32 FILE_ATTRIBUTE_NORMAL = 0x00000080;
		/// <summary>
		/// WinUSB requires the file handle to be opened with this flag.
		/// </summary>
		public const Int32 FILE_FLAG_OVERLAPPED = 0x40000000;
		public const Int32 FILE_SHARE_READ = 0x00000001;
		public const Int32 FILE_SHARE_WRITE = 0x00000002;
		public const UInt32 GENERIC_READ = 0x80000000;
		public const UInt32 GENERIC_WRITE = 0x40000000;
		public const Int32 OPEN_EXISTING = 3;

		/// <summary>
		/// These are the DIGCF flags for SetupDiGetClassDevs. With DIGCF_DEVICEINTERFACE the GUID
		/// names an interface class, otherwise a setup class; SerialUsb passes 2 (DIGCF_PRESENT) to
		/// list only present devices.
		/// </summary>
		internal const Int32 DIGCF_DEFAULT = 0x1;
		internal const Int32 DIGCF_PRESENT = 0x2;
		internal const Int32 DIGCF_ALLCLASSES = 0x4;
		internal const Int32 DIGCF_PROFILE = 0x8;
		internal const Int32 DIGCF_DEVICEINTERFACE = 0x10;

		/// <summary>
		/// Returns a SafeFileHandle whose IsInvalid is true on failure instead of throwing; the
		/// last Win32 error stays available through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern SafeFileHandle CreateFile(
		  String lpFileName,
		  UInt32 dwDesiredAccess,
		  Int32 dwShareMode,
		  IntPtr lpSecurityAttributes,
		  Int32 dwCreationDisposition,
		  Int32 dwFlagsAndAttributes,
		  Int32 hTemplateFile);

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr SetupDiGetClassDevs(
		  ref Guid classGuid,
		  IntPtr enumerator,
		  IntPtr hwndParent,
		  UInt32 flags);

		/// <summary>
		/// Call with memberIndex 0, 1, 2, … until it returns false, and set
		/// deviceInterfaceData.cbSize before the first call.
		/// </summary>
		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern Boolean SetupDiEnumDeviceInterfaces(
		  IntPtr hDevInfo,
		  IntPtr devInfo,
		  ref Guid interfaceClassGuid,
		  UInt32 memberIndex,
		  ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

		/// <summary>
		/// This is the size-query form: a zero detail pointer and size make the call fail while it
		/// writes the needed size to RequiredSize.
		/// </summary>
		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern Boolean SetupDiGetDeviceInterfaceDetail(
		  IntPtr DeviceInfoSet,
		  ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
		  IntPtr DeviceInterfaceDetailData,
		  UInt32 DeviceInterfaceDetailDataSize,
		  ref UInt32 RequiredSize,
		  IntPtr DeviceInfoData);

		/// <summary>
		/// Fills the fixed-size detail struct and the matching SP_DEVINFO_DATA, whose DevInst is
		/// the input to the configuration-manager calls below.
		/// </summary>
		[DllImport("setupapi.dll", CharSet = CharSet.Unicode,
		   SetLastError = true)]
		internal static extern Boolean SetupDiGetDeviceInterfaceDetail
		   (IntPtr hDevInfo, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
		   ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData,
		   UInt32 deviceInterfaceDetailDataSize, out UInt32 requiredSize,
		   ref SP_DEVINFO_DATA deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		internal static extern Boolean SetupDiDestroyDeviceInfoList(
		  IntPtr DeviceInfoSet);

		[StructLayout(LayoutKind.Sequential)]
		internal struct SP_DEVICE_INTERFACE_DATA
		{
			public Int32 cbSize;
			public Guid interfaceClassGuid;
			public Int32 flags;
			/// <summary>
			/// The pointer-sized reserved field keeps the layout, and so Marshal.SizeOf, correct in
			/// both 32-bit and 64-bit processes.
			/// </summary>
			private UIntPtr reserved;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
		{
			/// <summary>
			/// Must hold the size of the native fixed header, not Marshal.SizeOf of this whole
			/// struct, for the detail call to accept it.
			/// </summary>
			public Int32 cbSize;
			/// <summary>
			/// DevicePath is marshalled as an inline buffer of BufferSize characters.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = BufferSize)]
			public String DevicePath;
		}

		[DllImport("setupapi.dll", SetLastError = true)]
		internal static extern Boolean SetupDiEnumDeviceInfo(
		  IntPtr deviceInfoSet,
		  UInt32 memberIndex,
		  ref SP_DEVINFO_DATA deviceInfoData);

		internal enum SPDRP : uint
		{
			DEVICEDESC = 0x00000000, // DeviceDesc (R/W)
			HARDWAREID = 0x00000001, // HardwareID (R/W)
			COMPATIBLEIDS = 0x00000002, // CompatibleIDs (R/W)
			UNUSED0 = 0x00000003, // unused
			SERVICE = 0x00000004, // Service (R/W)
			UNUSED1 = 0x00000005, // unused
			UNUSED2 = 0x00000006, // unused
			CLASS = 0x00000007, // Class (R--tied to ClassGUID)
			CLASSGUID = 0x00000008, // ClassGUID (R/W)
			DRIVER = 0x00000009, // Driver (R/W)
			CONFIGFLAGS = 0x0000000A, // ConfigFlags (R/W)
			MFG = 0x0000000B, // Mfg (R/W)
			FRIENDLYNAME = 0x0000000C, // FriendlyName (R/W)
			LOCATION_INFORMATION = 0x0000000D, // LocationInformation (R/W)
			PHYSICAL_DEVICE_OBJECT_NAME = 0x0000000E, // PhysicalDeviceObjectName (R)
			CAPABILITIES = 0x0000000F, // Capabilities (R)
			UI_NUMBER = 0x00000010, // UiNumber (R)
			UPPERFILTERS = 0x00000011, // UpperFilters (R/W)
			LOWERFILTERS = 0x00000012, // LowerFilters (R/W)
			BUSTYPEGUID = 0x00000013, // BusTypeGUID (R)
			LEGACYBUSTYPE = 0x00000014, // LegacyBusType (R)
			BUSNUMBER = 0x00000015, // BusNumber (R)
			ENUMERATOR_NAME = 0x00000016, // Enumerator Name (R)
			SECURITY = 0x00000017, // Security (R/W, binary form)
			SECURITY_SDS = 0x00000018, // Security (W, SDS form)
			DEVTYPE = 0x00000019, // Device Type (R/W)
			EXCLUSIVE = 0x0000001A, // Device is exclusive-access (R/W)
			CHARACTERISTICS = 0x0000001B, // Device Characteristics (R/W)
			ADDRESS = 0x0000001C, // Device Address (R)
			UI_NUMBER_DESC_FORMAT = 0X0000001D, // UiNumberDescFormat (R/W)
			DEVICE_POWER_DATA = 0x0000001E, // Device Power Data (R)
			REMOVAL_POLICY = 0x0000001F, // Removal Policy (R)
			REMOVAL_POLICY_HW_DEFAULT = 0x00000020, // Hardware Removal Policy (R)
			REMOVAL_POLICY_OVERRIDE = 0x00000021, // Removal Policy Override (RW)
			INSTALL_STATE = 0x00000022, // Device Install State (R)
			LOCATION_PATHS = 0x00000023, // Device Location Paths (R)
			BASE_CONTAINERID = 0x00000024 // Base ContainerID (R)
		}

		/// <summary>
		/// A C# struct without a StructLayout attribute is still laid out sequentially. cbSize must
		/// be set to Marshal.SizeOf before SetupDiEnumDeviceInfo is called.
		/// </summary>
		internal struct SP_DEVINFO_DATA
		{
			public Int32 cbSize;
			public Guid ClassGuid;
			public UInt32 DevInst;
			public IntPtr Reserved;
		}

		/// <summary>
		/// CharSet.Auto selects the Unicode entry point on Windows, so string properties come back
		/// as UTF-16.
		/// </summary>
		[DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern Boolean SetupDiGetDeviceRegistryProperty(
		  IntPtr deviceInfoSet,
		  ref SP_DEVINFO_DATA deviceInfoData,
		  SPDRP property,
		  out UInt32 propertyRegDataType,
		  Byte[] propertyBuffer,
		  UInt32 propertyBufferSize,
		  out UInt32 requiredSize);

		/// <summary>
		/// Writes a backslash-separated device instance ID such as "USB\VID_1234&amp;PID_00A5\123",
		/// the form SetSerialFromParent splits. bufferLen counts characters, not bytes, and a
		/// return of 0 means success.
		/// </summary>
		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int CM_Get_Device_ID(
			uint dnDevInst, byte[] buffer,
			int bufferLen, int ulFlags);

		/// <summary>
		/// Gets the parent devnode of dnDevInst, whose instance ID can then be read with
		/// CM_Get_Device_ID.
		/// </summary>
		[DllImport("setupapi.dll")]
		internal static extern int CM_Get_Parent(
			out uint pdnDevInst,  uint dnDevInst, int ulFlags);
	}
}
