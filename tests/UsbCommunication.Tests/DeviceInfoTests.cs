/*
 * Checks how DeviceInfo reads the product id and serial from a device path, replaces the serial
 * from a parent's instance id, and turns serial strings into numbers.
 */
using ZALNERO.Common.UsbCommunication;
using Xunit;

namespace UsbCommunication.Tests
{
    public class DeviceInfoTests
    {
        [Fact]
        public void ADevicePathGivesProductIdAndSerial()
        {
            var info = new DeviceInfo(@"\\?\usb#vid_0eea&pid_100f#2045731#{c3f7bd38-124a-4130-9e89-3fb9ef6e7eac}");

            Assert.Equal(0x100F, info.Pid);
            Assert.Equal(2045731, info.Serial);

            // The parent's instance id gives the serial only when it is the same instrument.
            info.SetSerialFromParent(@"USB\VID_0EEA&PID_0007\999");
            Assert.Equal(2045731, info.Serial);
            info.SetSerialFromParent(@"USB\VID_0EEA&PID_100F\0x1A2B");
            Assert.Equal(0x1A2B, info.Serial);
        }

        [Fact]
        public void SerialStringsAreReadAsHexDigitsOrDecimalDigits()
        {
            // A 0x prefix reads hex and keeps only the low 52 bits. Otherwise only decimal digits
            // are collected, so SN-12-0345 gives 120345, the letter before 4711 is not read as
            // hex, and a string without digits gives 1.
            Assert.Equal(0x000FFFFFFFFFFFFF & 0x7FF0123456789ABC, DeviceInfo.ReadSerial("0x7FF0123456789ABC"));
            Assert.Equal(120345L, DeviceInfo.ReadSerial("SN-12-0345"));
            Assert.Equal(4711, DeviceInfo.ReadSerial("\u3400A4711"));
            Assert.Equal(1, DeviceInfo.ReadSerial("none"));
        }
    }
}
