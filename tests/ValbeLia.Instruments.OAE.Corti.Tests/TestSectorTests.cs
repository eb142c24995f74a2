using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ValbeLia.Instruments.OAE.Corti.Tests
{
    public class TestSectorTests
    {
        /// <summary>
        /// Runs the communicator's sector parser on one downloaded test sector, as a transfer does
        /// for each stored test, and returns the record it adds.
        /// </summary>
        private static CortiTestMessage Parse(uint[] sector)
        {
            var communicator = new CortiCommunicator();
            typeof(CortiCommunicator).GetMethod("ParseSector12Freq", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(communicator, new object[] { sector });
            var tests = (IEnumerable)typeof(CortiCommunicator).GetField("tests", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(communicator);
            return Assert.Single(tests.Cast<CortiTestMessage>());
        }

        [Fact]
        public void ATeRecordGivesItsTargetLevelProbeSerialAndAfternoonTime()
        {
            var sector = new uint[170];
            sector[134] = 4;
            sector[135] = 'L' << 8;
            sector[136] = 0xFFFFFF;  // type -1: TE
            sector[137] = 0x800000;  // 2^23, a target of 0 dB re full scale
            sector[147] = 255;       // no patient
            sector[154] = 210;       // record format
            sector[149] = 'P' | ('R' << 8) | ('B' << 16);
            sector[150] = '1' | ('2' << 8) | ('3' << 16);
            sector[151] = '4' | ('5' << 8) | ('6' << 16);
            // 12:15:30 PM on 2 November 2023, in BCD digits.
            sector[84] = 0x0300;
            sector[85] = 0x0105;
            sector[86] = 0x0102;
            sector[88] = 0x000200;
            sector[148] = 11;
            sector[90] = 0x0203;
            sector[91] = 'P' << 8;

            var te = Assert.IsType<TeTestMessage>(Parse(sector));

            Assert.Equal(92, te.TargetP, 6);
            Assert.Equal("PRB123456", te.ProbeSerial);
            Assert.Equal(new DateTime(2023, 11, 2, 12, 15, 30), te.CreationDate);
        }
    }
}
