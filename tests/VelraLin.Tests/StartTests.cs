using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Repositories;
using Xunit;

namespace VelraLin.Tests
{
    /// <summary>
    /// VelraLin's start as TemplateUtil runs it: a template file written by the test (encrypted, as
    /// templates are) and a user and a locked template folder that do not exist yet, which the
    /// report manager creates once the generator has read the template.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "VelraLinTests" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string User => Path.Combine(root, "User");

        private string Locked => Path.Combine(root, "Locked");

        private int Run(string arguments, string rootElement = "Template")
        {
            var source = Path.Combine(root, "Audio.xml");
            using (var writer = new CryptoTextReaderWriterFactory().CreateTextWriter(source, false))
            {
                new XDocument(new XElement(rootElement)).Save(writer);
            }
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelraLin.Tests.exe") + "\" " + arguments.Replace("<source>", source))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void TheOptionsReachTheGenerator()
        {
            // Mono cannot draw the page, so no thumbnail is written and the exit code is not 1.
            Assert.Equal(0, Run($"-Source=\"<source>\" -UserFolder=\"{User}\" -LockedFolder=\"{Locked}\""));
            Assert.True(Directory.Exists(User));
            Assert.True(Directory.Exists(Locked));
        }

        [Fact]
        public void AMissingOptionOrAnotherDocumentIsRefused()
        {
            Assert.Equal(0, Run($"-Source=\"<source>\" -UserFolder=\"{User}\""));
            Assert.False(Directory.Exists(User));

            Assert.Equal(0, Run($"-Source=\"<source>\" -UserFolder=\"{User}\" -LockedFolder=\"{Locked}\"", "Configuration"));
            Assert.False(Directory.Exists(User));
        }
    }
}
