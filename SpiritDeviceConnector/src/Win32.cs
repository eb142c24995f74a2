/*
 * Declares the user32 imports and constants used to register a window for device-change
 * notifications, along with a managed layout of the device-interface broadcast structure that is
 * marshaled both to and from unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;

public class Win32
{
    public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
    public const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;
    public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
    public const int DBT_DEVTYP_HANDLE = 6;
    public const int DBT_DEVICEARRIVAL = 0x8000;
    public const int DBT_DEVICEQUERYREMOVE = 0x8001;
    public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
    public const int DBT_BROADCAST_DEVICEINTERFACE = 5;
    public const int WM_DEVICECHANGE = 0x0219;

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error report why registration returned a zero handle.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr RegisterDeviceNotification(IntPtr IntPtr, IntPtr NotificationFilter, int Flags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern uint UnregisterDeviceNotification(IntPtr hHandle);

    /// <summary>
    /// Sequential Unicode layout gives three ints (12 bytes), 16 GUID bytes and 128 two-byte chars
    /// (256), so Marshal.SizeOf returns 284.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U1, SizeConst = 16)]
        public byte[] dbcc_classguid;
        /// <summary>
        /// A fixed 128-char array; PtrToStructure reads exactly 128 chars, and the unused tail
        /// holds NULs that readers trim.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] dbcc_name;
    }
}
