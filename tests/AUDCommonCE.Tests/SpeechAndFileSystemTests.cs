/*
 * Tests two parts of the instrument code: the SpeechTrack built from a Track XML element, and the
 * file system that FileSystemCreator picks for a hardware object. The Track helper parses an XML
 * string and hands its root element to the SpeechTrack constructor. The file-system test builds
 * once from a FakeHardware with no IFileHandler, then registers the in-memory FakeFileHandler on
 * that same hardware and builds again, so one object drives both cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using AudLogic.Tests;
using AUDCommonCE.Enums;
using AUDCommonCE.FileSystem;
using AUDCommonCE.SpeechWaveData;
using IXTADOR.Common;
using Xunit;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace AUDCommonCE.Tests
{
    public class SpeechAndFileSystemTests
    {
        private static XmlNode Track(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        [Fact]
        public void ASpeechTrackReadsItsWordListFromXml()
        {
            // The lowercase type 'sentences' still maps to Sentences, and Syllabic 'N/A' is
            // expected to give Multi.
            var track = new SpeechTrack(Track(@"<Track Type='sentences' Syllabic='N/A' Name='List 1'>
  <Word Word='the cat sat' FileName='.\WaveFiles\L1\s1.wav' />
  <Word Word='dog' FileName='.\L1\s2.wav' PrimaryChannel='Right' />
</Track>"));

            Assert.Equal("List 1", track.Name);
            Assert.Equal(WaveSpeechType.Sentences, track.WaveSpeechType);
            Assert.Equal(WaveSpeechSyllabicTypes.Multi, track.WaveSpeechSyllabicTypes);
            Assert.Equal(2, track.SpeechFragments.Count);
            var first = track.SpeechFragments[0];
            // Each single space between the words is expected to come back as four spaces.
            Assert.Equal("the    cat    sat", first.Word);
            // Both the '.\WaveFiles\' prefix and the bare '.\' prefix are expected to be dropped,
            // and a word without PrimaryChannel reads as Left.
            Assert.Equal(@"L1\s1.wav", first.FileName);
            Assert.Equal(EarSide.Left, first.PrimaryChannel);
            var second = track.SpeechFragments[1];
            Assert.Equal(1, second.Index);
            Assert.Equal(@"L1\s2.wav", second.FileName);
            Assert.Equal(EarSide.Right, second.PrimaryChannel);
        }

        [Fact]
        public void ASpeechTrackRejectsAnUnknownTypeAndAWordWithoutFile()
        {
            Assert.Throws<ArgumentException>(() => new SpeechTrack(Track("<Track Type='Poems' Syllabic='Single' Name='x' />")));
            // A Word with no FileName attribute fails with a null reference, not an argument
            // error.
            Assert.Throws<NullReferenceException>(() =>
                new SpeechTrack(Track("<Track Type='Words' Syllabic='Single' Name='x'><Word Word='a' /></Track>")));
        }

        private class FakeFileHandler : IFileHandler
        {
            /// <summary>
            /// A path missing from this dictionary makes GetFile throw KeyNotFoundException, so the
            /// tests only read keys they have stored.
            /// </summary>
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public bool UsesRemoteFileBrowser => false;
            /// <summary>
            /// Appends the enum member's name, which is why the remote root checked below ends in
            /// ApplicationFolderPath.
            /// </summary>
            public string GetFolderPath(DirectoryLocation location) => @"\Storage Card\" + location;
            public IEnumerable<string> GetDirectoryNames(string path) => new[] { path + @"\a" };
            public string[] GetFileNames(string path) => new string[0];
            public string[] GetFileNames(string path, string searchPattern) => new string[0];
            public byte[] GetFile(string path) => Files[path];
            public void SetFile(string path, byte[] data) => Files[path] = data;
            public void CreateDirectory(string path) { }
            public void DeleteDirectory(string path) { }
            public string BrowseForFilename(string path, string filter) => path;
        }

        [Fact]
        public void TheFileSystemIsTheInstrumentsWhenItHasAFileHandler()
        {
            var hardware = new FakeHardware();
            var local = FileSystemCreator.CreateFileSystem(hardware);
            Assert.IsType<LocalFileSystem>(local);
            Assert.NotNull(local.GetFile(local.RootPath + "AUDCommonCE.dll"));
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, local.GetFile(path));
            File.Delete(path);
            // Reading a path that no longer exists yields null instead of an exception.
            Assert.Null(local.GetFile(path));

            var handler = new FakeFileHandler();
            handler.Files["w.wav"] = new byte[] { 3 };
            // Registering the handler on the same hardware is what switches the factory to the
            // remote file system.
            hardware.Interfaces[typeof(IFileHandler)] = handler;
            var remote = FileSystemCreator.CreateFileSystem(hardware);
            Assert.IsType<RemoteFileSystem>(remote);
            Assert.Equal(@"\Storage Card\ApplicationFolderPath", remote.RootPath);
            Assert.Equal(new byte[] { 3 }, remote.GetFile("w.wav"));
            Assert.Null(remote.BrowseForFile("x"));
            // Once the hardware is disconnected, the remote file system returns null even for a
            // file the handler still holds.
            hardware.Connected = false;
            Assert.Null(remote.GetFile("w.wav"));
        }
    }
}
