using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;
using ZALNERO.Common.StandardCommunication;
using ZALNERO.Spirit.SpiritHardware;
using ZALNERO.Spirit.SpiritHardware.DeviceSync;

namespace SpiritHardware.Tests
{
    public class HardwareTests
    {
        /// <summary>An instrument's file system in memory: folders by path, files by path.</summary>
        private class FileHandler : IFileHandler
        {
            /// <summary>
            /// Folder paths use forward slashes, while file keys join the folder and file name with
            /// a backslash, because that is what GetFileNames matches on.
            /// </summary>
            public readonly HashSet<string> Folders = new HashSet<string>();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

            public bool UsesRemoteFileBrowser => false;
            /// <summary>
            /// The enum value's name followed by a slash, so a location named Log gives "Log/" and
            /// its folders are stored as "Log/&lt;name&gt;".
            /// </summary>
            public string GetFolderPath(DirectoryLocation location) => location + "/";
            /// <summary>
            /// A prefix match with the prefix cut off. For example, path "Log/" and folder
            /// "Log/notes" give "notes".
            /// </summary>
            public IEnumerable<string> GetDirectoryNames(string path) => Folders.Where(f => f.StartsWith(path)).Select(f => f.Substring(path.Length));
            public string[] GetFileNames(string path) => GetFileNames(path, "*");
            /// <summary>
            /// Handles "*" or a pattern of the form "*suffix": the first character is dropped and
            /// the rest must match the end of the key, so "*.xml" matches "s1.xml". Names come back
            /// without the folder and the backslash.
            /// </summary>
            public string[] GetFileNames(string path, string searchPattern) =>
                Files.Keys.Where(f => f.StartsWith(path + @"\") && (searchPattern == "*" || f.EndsWith(searchPattern.Substring(1)))).Select(f => f.Substring(path.Length + 1)).ToArray();
            /// <summary>
            /// A missing file gives null rather than an exception.
            /// </summary>
            public byte[] GetFile(string path) => Files.TryGetValue(path, out var data) ? data : null;
            public void SetFile(string path, byte[] data) => Files[path] = data;
            public void CreateDirectory(string path) => Folders.Add(path);
            public void DeleteDirectory(string path) => Folders.Remove(path);
            public string BrowseForFilename(string path, string filter) => null;
        }

        private class Communication : IStandardCommunication
        {
            public readonly List<int> Commands = new List<int>();
            public readonly List<int> Receivers = new List<int>();
            public bool Connected { get; private set; }
            public long Serial => 4711;
            public IList<long> FindDevices() => new List<long> { 4711 };
            /// <summary>
            /// The assignment's value is returned, so Connect always succeeds and marks the link as
            /// connected.
            /// </summary>
            public bool Connect(long serial) => Connected = true;
            public void Disconnect() => Connected = false;
            public void SetEventReceiver(int id, EventReceiverDelegate eventReceiver) => Receivers.Add(id);
            /// <summary>
            /// Only the command id is recorded; the parameters and the extra data are ignored.
            /// </summary>
            public void SendCommand(int id, ref Parameters parameters, Stream additionalData, int additionalDataLength) => Commands.Add(id);
            public event SurpriseRemovedDelegate SurpriseRemoved;
        }

        [Fact]
        public void TheDevicesPatientsAndTheirSessionsAreRead()
        {
            var files = new FileHandler();
            // Only the folder whose name splits into first name, last name and id is expected to
            // become a patient; "notes" is not.
            files.Folders.UnionWith(new[] { "Log/Ann_Lee_7", "Log/notes" });
            files.Files[@"Log/Ann_Lee_7\s1.xml"] = Encoding.UTF8.GetBytes("<Session Test=\"Tymp\"/>");
            // Content that is not XML; the single session asserted below shows that it is skipped.
            files.Files[@"Log/Ann_Lee_7\s2.xml"] = Encoding.UTF8.GetBytes("not xml");
            var patients = new DeviceSync(files).PatientList;

            var ann = patients.Clients.Single();
            Assert.Equal(new[] { "Ann", "Lee", "7" }, new[] { ann.FirstName, ann.LastName, ((Patient)ann).Id });
            // A folder name without a GUID part gives Guid.Empty as the unique id.
            Assert.Equal(Guid.Empty, ann.UniqueId);
            Assert.Equal("Tymp", ann.XmlSessions.Single().Session.GetAttribute("Test"));

            var guid = Guid.NewGuid();
            patients.NewPatient(guid, "Bob", "Ray", "", "", DateTime.Today, "", "9");
            // A new patient's folder name carries the GUID as a fourth part after the id.
            Assert.Contains("Log/Bob_Ray_9_" + guid, files.Folders);
            patients.RemovePatient(ann);
            // After the removal only the new patient remains, identified by its GUID.
            Assert.Equal(guid, patients.Clients.Single().UniqueId);
        }

        [Fact]
        public void ThePrintLogoIsScaledIntoA945By190BitmapOnTheDevice()
        {
            var files = new FileHandler();
            var logo = new MemoryStream();
            using (var image = new Bitmap(100, 50))
            {
                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Red);
                }
                // A 100 by 50 image, so its 2:1 aspect ratio must survive scaling into the 945 by
                // 190 logo.
                image.Save(logo, ImageFormat.Png);
            }
            // Rewinds the stream so the transfer reads the image from its start.
            logo.Position = 0;

            new ImageFilesTransfer { FileHandler = files }.TransferPrintLogo(logo);

            using (var sent = new Bitmap(new MemoryStream(files.Files["System/PrintLogo.bmp"])))
            {
                Assert.Equal(new Size(945, 190), sent.Size);
                // Scaling 50 rows up to 190 is a factor of 3.8, which makes the image 380 pixels
                // wide. Column 180 therefore falls inside the red image and column 900 in the
                // white fill to its right.
                Assert.Equal(Color.Red.ToArgb(), sent.GetPixel(180, 95).ToArgb());
                Assert.Equal(Color.White.ToArgb(), sent.GetPixel(900, 95).ToArgb());
            }
        }

        [Fact]
        public void ADratelioInstrumentIsNotTakenIntoCalibrationModeOutsideTheCompanyDomain()
        {
            var communication = new Communication();
            var hardware = SpiritHardwareFactory.CreateHardware(0x100F, null, communication);

            // Connecting must fail before any command is sent and must leave the link
            // disconnected, even though an event receiver was registered.
            Assert.False(hardware.Connect(0));
            Assert.Empty(communication.Commands);
            Assert.False(communication.Connected);
            Assert.Contains(0xA70B, communication.Receivers);
        }

        [Fact]
        public void AnInstrumentThatIsNotConnectedIsLicensedForNothing()
        {
            // Created without a communication link, so the hardware is never connected.
            var hardware = SpiritHardwareFactory.CreateHardware(HardwareId.AC640);

            var license = hardware.GetInterface<ILicense>();
            license.SetLicenseKey("any key");

            // Default values for module and features, so the check is not tied to any particular
            // licence type.
            Assert.False(license.IsLicensed(default(Types), default(Types)));
        }
    }
}
