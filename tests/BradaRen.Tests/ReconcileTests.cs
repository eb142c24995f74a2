/*
 * Checks that the template tool's reconcile adds a template file written into the user folder to
 * that folder's index. Each test instance works under its own temp folder, and Dispose deletes it
 * with all it holds. Reconcile reaches the non-public reconcile method by reflection on a new
 * TemplateToolUtil built from the user and locked folder paths, so each call runs on a fresh tool
 * object. The template is written with the crypto text writer, and the index is read back with the
 * matching crypto reader.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.BradaRen;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Model;
using Xunit;

namespace BradaRen.Tests
{
    /// <summary>
    /// The template tool's reconcile, through the report manager, of template folders made by the test.
    /// </summary>
    public class ReconcileTests : IDisposable
    {
        static ReconcileTests() => MonoWpfTypes.Register();

        /// <summary>
        /// A new GUID in the name keeps each test's folders apart from those of other runs.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "BradaRenTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Reconcile(string user, string locked)
        {
            // The method takes no arguments, so it is invoked with null; if it is renamed,
            // GetMethod returns null and this line throws.
            typeof(TemplateToolUtil).GetMethod("ReconcileTemplates", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new TemplateToolUtil(user, locked), null);
        }

        [Fact]
        public void ATemplateFileNotYetListedJoinsTheUserFoldersIndex()
        {
            var user = Path.Combine(root, "User");
            var locked = Path.Combine(root, "Locked");
            // A first run on empty folders starts the report manager, which a new template needs.
            Reconcile(user, locked);
            var crypto = new CryptoTextReaderWriterFactory();
            using (var writer = crypto.CreateTextWriter(Path.Combine(user, "Audio.xml"), false))
            {
                // The serialized template has only its name set, and its file name, Audio.xml, is
                // the RepositoryId checked below.
                writer.Write(SerializableUtil.Serialize(new Template { Name = "Audio" }));
            }

            Reconcile(user, locked);

            using (var reader = crypto.CreateTextReader(Path.Combine(user, "TemplateDirectory.xml"), false))
            {
                // Single also asserts that the index holds exactly one TemplateInfo entry.
                var info = XDocument.Load(reader).Root.Elements("TemplateInfo").Single();
                Assert.Equal("Audio", (string)info.Attribute("Name"));
                Assert.Equal("Audio.xml", (string)info.Attribute("RepositoryId"));
                // The only template becomes the default one.
                Assert.Equal("true", (string)info.Attribute("IsDefault"));
            }
        }
    }
}
