using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// Clears the "abort on error" flag that some serial drivers leave set, which otherwise makes
    /// every read and write fail after the first line error. Run on the port name before the
    /// port is opened. Windows only: elsewhere there is no such flag and nothing is done.
    /// </summary>
    public static class SerialPortFixer
    {
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint OpenExisting = 3;
        private const int AbortOnErrorBit = 14;

        public static void Execute(string portName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            if (string.IsNullOrEmpty(portName) || !portName.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid serial port name: " + portName, nameof(portName));
            }

            using (var handle = CreateFile(@"\\.\" + portName, GenericRead | GenericWrite, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    throw new IOException("Cannot open " + portName, new Win32Exception(Marshal.GetLastWin32Error()));
                }

                ClearCommError(handle, out _, IntPtr.Zero);

                var dcb = new Dcb { DCBlength = (uint)Marshal.SizeOf(typeof(Dcb)) };
                if (!GetCommState(handle, ref dcb))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                dcb.Flags &= ~(1u << AbortOnErrorBit);
                if (!SetCommState(handle, ref dcb))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Dcb
        {
            public uint DCBlength;
            public uint BaudRate;
            public uint Flags;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public sbyte XonChar;
            public sbyte XoffChar;
            public sbyte ErrorChar;
            public sbyte EofChar;
            public sbyte EvtChar;
            public ushort wReserved1;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ClearCommError(SafeFileHandle file, out uint errors, IntPtr stat);
    }
}
