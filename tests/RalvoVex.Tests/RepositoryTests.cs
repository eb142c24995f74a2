/*
 * Exercises the file patient repository and the predefined comment repository in a fresh temporary
 * folder for each test, which Dispose removes. Patients go in through Save and come back through
 * another repository over the same folder. Every check therefore reads what is on disk, not what
 * one instance keeps in memory. The lock test opens the index exclusively to make the first read
 * fail.
 */
using System;
using System.IO;
using System.Linq;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The suite's file repositories, each in a folder made by the test.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        static RepositoryTests() => MonoWpfTypes.Register();

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RalvoVexRepository_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Only a folder that was made is deleted, together with everything in it.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static Patient NewPatient(string identifier, string lastName)
        {
            var patient = new Patient
            {
                FirstName = new ShortText("Ann"),
                LastName = new ShortText(lastName),
                Identifier = new ShortText(identifier),
                Gender = Gender.Female,
                Birthdate = new DateTime(1970, 5, 17)
            };
            // One empty session, so the reopened patient can be checked for exactly one.
            patient.Add(new Session());
            return patient;
        }

        [Fact]
        public void PatientsAreSavedEncryptedFoundListedAndDeleted()
        {
            var repository = new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);
            var smith = NewPatient("ID-17", "Smith");
            Assert.True(repository.Save(smith));
            Assert.True(repository.Save(NewPatient("ID-18", "Jones")));

            // One file a patient beside the index, none of them readable as plain XML.
            var files = Directory.GetFiles(Path.Combine(folder, "Repository"), "*.xml");
            // Two patient files plus the Directory.xml index.
            Assert.Equal(3, files.Length);
            Assert.Contains(files, f => Path.GetFileName(f) == "Directory.xml");
            // Neither a last name nor an XML declaration shows in any file, so nothing is stored
            // as plain text.
            Assert.All(files, f => Assert.DoesNotContain("Smith", File.ReadAllText(f)));
            Assert.All(files, f => Assert.DoesNotContain("<?xml", File.ReadAllText(f)));

            // A second repository over the same folder reads the index and the files back.
            var reopened = new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);
            // Sorted, so the index's own order is not part of the check.
            Assert.Equal(new[] { "ID-17", "ID-18" }, reopened.PatientDemographics.Select(p => p.Identifier.ToString()).OrderBy(i => i));
            var found = reopened.Find("ID-17");
            Assert.Equal("Smith", found.LastName.ToString());
            Assert.Equal(new DateTime(1970, 5, 17), found.Birthdate);
            Assert.Single(found.Sessions);

            reopened.Delete(found);
            Assert.Null(reopened.Find("ID-17"));
            // Deleting removes the patient's file, leaving the Jones file and the index.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "Repository"), "*.xml").Length);
            // A third repository confirms that the rewritten index on disk lists only ID-18.
            Assert.Equal(new[] { "ID-18" }, new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance)
                .PatientDemographics.Select(p => p.Identifier.ToString()));
        }

        [Fact]
        public void ASecondPatientWithTheSameIdentifierIsRefused()
        {
            var repository = new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);
            repository.Save(NewPatient("ID-17", "Smith"));

            // Saving a second patient under an existing identifier throws, and the index keeps
            // only the first patient.
            Assert.ThrowsAny<Exception>(() => repository.Save(NewPatient("ID-17", "Jones")));
            Assert.Single(repository.PatientDemographics);
        }

        [Fact]
        public void AnIndexLockedAtFirstLookKeepsItsPatientsWhenTheNextPatientIsSaved()
        {
            new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance).Save(NewPatient("ID-17", "Smith"));
            // This second instance has not read the index yet, so its first read happens while the
            // file is held below.
            var repository = new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);

            // Another program holds the index while the repository first looks at it.
            using (File.Open(Path.Combine(folder, "Repository", "Directory.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // The locked index reads as no patients.
                Assert.Empty(repository.PatientDemographics);
            }

            // Saving after the lock is gone must not write an index holding Jones alone; a fresh
            // repository sees both patients.
            Assert.True(repository.Save(NewPatient("ID-18", "Jones")));
            Assert.Equal(new[] { "ID-17", "ID-18" }, new FileSystemPatientRepository(folder, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance)
                .PatientDemographics.Select(p => p.Identifier.ToString()).OrderBy(i => i));
        }

        [Fact]
        public void PredefinedCommentsAreKeptEncryptedAndNamesStayUnique()
        {
            var file = Path.Combine(folder, "PredefinedCommentRepository.xml");
            var repository = new PredefinedCommentRepository(file, new CryptoTextReaderWriterFactory());
            // The body is RTF text; the name "Wax" is what the uniqueness checks compare.
            var comment = new PredefinedComment(PredefinedCommentType.Clinical, "Wax", @"{\rtf1 Wax removed before the test}");
            Assert.True(repository.SaveNewComment(comment));
            // The same comment cannot be saved a second time.
            Assert.False(repository.SaveNewComment(comment));
            Assert.DoesNotContain("Wax", File.ReadAllText(file));

            // A name matching another entity's comment in any letter case counts as a duplicate,
            // while the comment's own id is excluded.
            Assert.True(repository.DuplicateNameExists("wax", Guid.NewGuid()));
            Assert.False(repository.DuplicateNameExists("Wax", comment.EntityId));
            Assert.True(repository.CopyComment(comment));
            var names = new PredefinedCommentRepository(file, new CryptoTextReaderWriterFactory())
                .GetPredefinedCommentList(PredefinedCommentType.Clinical).Select(c => c.Name).ToList();
            Assert.Equal(2, names.Count);
            Assert.Contains("Wax", names);
            // Asked after the copy exists, the next copy name carries "(2)"; turning that into
            // "(1)" gives the name of the copy just made.
            Assert.Contains(repository.GetNextCopyName(PredefinedCommentType.Clinical, "Wax").Replace("(2)", "(1)"), names);

            comment.Name = "Cerumen";
            Assert.True(repository.UpdateComment(comment));
            Assert.True(repository.DeleteComment(comment));
            Assert.DoesNotContain(repository.GetPredefinedCommentList(), c => c.Name == "Cerumen");
            // Nothing was saved under the session type.
            Assert.Empty(repository.GetPredefinedCommentList(PredefinedCommentType.Session));
        }
    }
}
