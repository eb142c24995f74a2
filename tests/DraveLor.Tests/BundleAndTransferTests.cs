/*
 * Tests package bundles and sending a package file to an instrument in blocks. A bundle is made
 * from a manifest saved into a content folder next to a payload file, zipped under a password, and
 * loaded back from the bundle or from a folder of bundles. PackageTransferHelper reads the package
 * file from a folder and hands it to an IIxtadorPackageTransfer in blocks of PcPackageBufferSize
 * bytes. The Receiver fake records each block with its CRCs and answers from a script. Each test
 * instance gets its own temp folder, made in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonInterfaceDefs.SpiritII;
using Ionic.Zip;
using PackageInstall;
using Xunit;

namespace DraveLor.Tests
{
    public class BundleAndTransferTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DraveLorTests" + Guid.NewGuid().ToString("N"));

        public BundleAndTransferTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>The instrument's side of a package transfer: it keeps what it is sent and answers from a script.</summary>
        private class Receiver : IIxtadorPackageTransfer
        {
            /// <summary>
            /// Each entry copies only the first count bytes of the buffer, so a short last block is
            /// recorded at its real length.
            /// </summary>
            public readonly List<(byte[] Block, long Total, uint BlockCrc, uint FileCrc)> Received = new List<(byte[], long, uint, uint)>();
            /// <summary>
            /// Each send dequeues one answer; once the queue is empty, every further send is
            /// answered with 0.
            /// </summary>
            public readonly Queue<int> Answers = new Queue<int>();
            /// <summary>
            /// When set, every send throws it before anything is recorded.
            /// </summary>
            public Exception Failure;

            public int PcPackageBufferSize { get; set; }

            public int PcSendFileData(string fileName, byte[] buffer, int count, long totalLength, uint blockCrc, uint fileCrc)
            {
                if (Failure != null) throw Failure;
                Received.Add((buffer.Take(count).ToArray(), totalLength, blockCrc, fileCrc));
                return Answers.Count > 0 ? Answers.Dequeue() : 0;
            }

            public void PcPackageSettingsResponse(int status, string settingsXml) { }
            public void PcPackageDownloadResponse(string guid) { }
            public void PcPackageTransferComplete(string guid, int result) { }
            public event Action DevicePackageSettingsRequest;
            public event Action<string, string> DevicePackageDownloadRequest;
        }

        [Fact]
        public void ABundleSavedWithAPasswordLoadsBackOnlyWithIt()
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            var manifest = new PackageInstall.DraveLor { Id = "pkg-1", FileName = "update.gsipkg", Description = "Firmware 2.2" };
            manifest.SaveToFile(Path.Combine(content, PackageInstall.DraveLor.DefaultPacketInstalXmlName));
            File.WriteAllBytes(Path.Combine(content, "firmware.bin"), new byte[] { 1, 2, 3 });
            var bundles = Directory.CreateDirectory(Path.Combine(folder, "bundles")).FullName;
            var bundle = Path.Combine(bundles, manifest.FileName);

            // The bundle takes the manifest's file name and holds the content folder under the
            // password "secret".
            manifest.SaveBundlePkg(bundle, content, "secret");

            var loaded = PackageInstall.DraveLor.LoadBundleXmlFromBundle(bundle, "secret");
            Assert.Equal("pkg-1", loaded.Id);
            Assert.Equal("Firmware 2.2", loaded.Description);
            // Loading a folder finds the bundle in it by the same password and gives its manifest
            // as the only update.
            Assert.Equal("pkg-1", PackageInstall.DraveLor.LoadUpdateSettingsFromDirectory(bundles, "secret").IxtadorUpdates.Single().Id);
            // BadPasswordException comes from Ionic.Zip, so a wrong password surfaces as the zip
            // library's own error.
            Assert.Throws<BadPasswordException>(() => PackageInstall.DraveLor.LoadBundleXmlFromBundle(bundle, "wrong"));
            // The content folder holds the manifest XML and the firmware file but no bundle, and
            // this is expected to give null rather than empty settings.
            Assert.Null(PackageInstall.DraveLor.LoadUpdateSettingsFromDirectory(content, "secret"));
        }

        [Fact]
        public void TheXmlCrcLeavesItsOwnFieldOut()
        {
            var manifest = new PackageInstall.DraveLor { Id = "pkg-2", FileName = "a.gsipkg" };
            var crc = manifest.EvaluateXmlCrc();

            // Storing the CRC in the manifest's own field must not change the value computed next,
            // because that field is left out of the computation.
            manifest.xmlCrc = crc;

            Assert.NotEqual(0, crc);
            Assert.Equal(crc, manifest.EvaluateXmlCrc());
            manifest.Description = "changed";
            // Any other field, here the description, does change the CRC.
            Assert.NotEqual(crc, manifest.EvaluateXmlCrc());
        }

        [Fact]
        public void EachBlockCarriesTheCrcOfItsOwnBytesAndTheFileCrc()
        {
            // 12 ASCII bytes with a 9-byte buffer give a 9-byte block and a 3-byte block.
            File.WriteAllText(Path.Combine(folder, "p.gsipkg"), "123456789abc", Encoding.ASCII);
            var receiver = new Receiver { PcPackageBufferSize = 9 };

            var result = new PackageTransferHelper(receiver).WriteInstallPackageToDevice(new PackageInstall.DraveLor { FileName = "p.gsipkg" }, folder);

            Assert.Equal(0, result);
            Assert.Equal(new[] { "123456789", "abc" }, receiver.Received.Select(r => Encoding.ASCII.GetString(r.Block)));
            // CRC-32 (IEEE) check values of "123456789" and "abc".
            Assert.Equal(new[] { 0xCBF43926u, 0x352441C2u }, receiver.Received.Select(r => r.BlockCrc));
            // Every block carries the whole file's length, 12, not its own length.
            Assert.All(receiver.Received, r => Assert.Equal(12, r.Total));
            // All blocks carry one and the same file CRC.
            Assert.Single(receiver.Received.Select(r => r.FileCrc).Distinct());
        }

        [Fact]
        public void ABlockIsSentAgainOnARetryAnswerAndTheTransferStopsOnAnAbort()
        {
            // 20 bytes with an 8-byte buffer would make blocks of 8, 8 and 4 bytes.
            File.WriteAllBytes(Path.Combine(folder, "p.gsipkg"), new byte[20]);
            var package = new PackageInstall.DraveLor { FileName = "p.gsipkg" };
            var receiver = new Receiver { PcPackageBufferSize = 8 };
            receiver.Answers.Enqueue(0);
            receiver.Answers.Enqueue(7);
            receiver.Answers.Enqueue(1000);

            // With answers scripted as 0, 7 and 1000, the helper is expected to make three sends
            // and return 11.
            Assert.Equal(11, new PackageTransferHelper(receiver).WriteInstallPackageToDevice(package, folder));
            Assert.Equal(3, receiver.Received.Count);
            // A package file missing from the folder is expected to return 14.
            Assert.Equal(14, new PackageTransferHelper(receiver).WriteInstallPackageToDevice(new PackageInstall.DraveLor { FileName = "missing" }, folder));
        }

        [Fact]
        public void ATransferThatFailsOnTheWayIsNotReportedAsDone()
        {
            File.WriteAllBytes(Path.Combine(folder, "p.gsipkg"), new byte[20]);
            // The first send throws, and since the test gets a return value, the helper must turn
            // the exception into a nonzero result.
            var receiver = new Receiver { PcPackageBufferSize = 8, Failure = new IOException("The instrument went away") };

            Assert.NotEqual(0, new PackageTransferHelper(receiver).WriteInstallPackageToDevice(new PackageInstall.DraveLor { FileName = "p.gsipkg" }, folder));
        }
    }
}
