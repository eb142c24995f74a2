/*
 * Drives suite screens and the instrument file reader against a patient repository on disk, then
 * reads the patient back through a fresh repository to check what was stored. The constructor
 * points the shared office singleton at a repository in a per-instance temp folder. Dispose clears
 * the current patient, puts the configuration repository back, drops the battery made by the first
 * test and deletes the folder. Each test saves its patient first through SavedPatient, since every
 * screen searches for or opens patients from that repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.OtoscopyScreen;
using ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using IxtadorTympStarPro.Tests;
using Xunit;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// Tests that reach a patient's session: a Corti battery assigned in the dialog (or dropped on the
    /// older batch screen), the otoscopy screen's Save, a TympStar Pro file read in; each over a file
    /// repository made by the test.
    /// </summary>
    public class TransferAndSaveTests : IDisposable
    {
        /// <summary>
        /// Battery key that the first test selects and Dispose deletes. The tests expect it to
        /// follow the serial number, patient identifier and creation day of the tests Dp builds, so
        /// the two must change together.
        /// </summary>
        private static readonly string CortiBattery = Path.Combine("C39", "O39 2024-03-05.xml");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes into its own folder named
        /// by a fresh Guid.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SuiteTests" + Guid.NewGuid().ToString("N"));
        private readonly NoInstruments noInstruments = new NoInstruments();

        public TransferAndSaveTests()
        {
            // The office is a process-wide singleton, so every screen used below saves into this
            // folder until Dispose swaps the configuration repository back.
            MainOffice.Instance.Repository = NewRepository();
        }

        public void Dispose()
        {
            // The patient is cleared first, while the test repository is still current. It is
            // cleared without the unsaved-work question, so no prompt can block a test run.
            MainOffice.Instance.SetPatientAndSessionAndTest(null, Guid.Empty, askIfUnsavedWork: false);
            MainOffice.Instance.Repository = MainOffice.Instance.ConfigurationRepository;
            noInstruments.Dispose();
            // The battery is removed even when a test fails before assigning it, so the shared
            // batch manager does not carry it into another test.
            CortiBatchDataManager.Instance.DeleteBatchData(CortiBattery);
            // The delete is recursive because the repository leaves patient files in folders below
            // this one.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Each call opens the same folder anew. A test that reads back through a new repository
        /// therefore sees what reached the files, not the objects held by the repository the
        /// screens used.
        /// </summary>
        private IPatientRepository<Patient> NewRepository() =>
            new FileSystemPatientRepository(Path.Combine(folder, "Patients"), new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance);

        private static Patient SavedPatient(string patientId)
        {
            // The identifier is what the screens search by and what Find looks up after a save.
            var patient = ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics
            {
                Identifier = ShortText.CreateShortText(patientId),
                FirstName = ShortText.CreateShortText("Ada"),
                LastName = ShortText.CreateShortText("Lovelace")
            });
            // Saving through the office repository puts the patient on disk before any screen
            // searches for it. A failed save stops the test here.
            Assert.True(MainOffice.Instance.Repository.Save(patient, false));
            return patient;
        }

        /// <summary>
        /// Right and left tests differ only in ear. The shared serial number, patient identifier
        /// and time place both in the one battery named by the key field above.
        /// </summary>
        private static DpTest Dp(Ear ear) => new DpTest
        {
            Ear = ear,
            Protocol = Protocol.DP4s.RawData,
            CreationDate = new DateTime(2024, 3, 5, 14, 30, 0),
            InstrumentSerialNo = "C39",
            PatientIdentifier1 = "O39"
        };

        [Fact]
        public void TheAssignDialogSavesBothEarsOfACortiBatteryToThePatient()
        {
            SavedPatient("O39");
            var tests = new ITest[] { Dp(Ear.Right), Dp(Ear.Left) };
            // The battery is both merged and saved before the dialog is built; the older screen
            // below needs only the merge.
            CortiBatchDataManager.Instance.MergeBatchData(tests);
            CortiBatchDataManager.Instance.SaveBatchData(tests);

            using (var dialog = new BatchTestBatteriesViewModel(TestFamily.OAE))
            {
                dialog.SearchTerm = "O39";
                // Single fails the test unless the search term matches exactly one saved patient.
                dialog.CurrentDraggedOverPatient = dialog.SearchedPatients.Single();
                dialog.SelectedUnassignedTests = dialog.UnassignedBatchTestBatteries.Where(b => b.TestName == CortiBattery).ToList();
                dialog.DropTestsToPatient();
                // The save handler is private and takes a sender and event arguments, both passed
                // here as null. Reflection calls it in place of the dialog's Save command, and
                // AssignmentSaved then reports the outcome.
                typeof(BatchTestBatteriesViewModel).GetMethod("SaveExecuted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, null });
                Assert.True(dialog.AssignmentSaved);
            }

            // A fresh repository reads the stored patient, which must have exactly one session
            // holding the two DP tests.
            var saved = NewRepository().Find("O39").Sessions.Single().FindTests<DpTest>();
            // OrderBy on e == Ear.Right sorts false before true, so Left comes first whatever
            // order the session stored the tests in.
            Assert.Equal(new[] { Ear.Left, Ear.Right }, saved.Select(t => t.Ear).OrderBy(e => e == Ear.Right));
            // Assigning takes the battery out of the manager's batteries, so its key is gone.
            Assert.DoesNotContain(CortiBattery, CortiBatchDataManager.Instance.BatchTestBatteries.Keys);
        }

        [Fact]
        public void TheOlderBatchScreenMovesTheDroppedTestsToTheSearchedPatient()
        {
            SavedPatient("O39");
            // This screen is handed the manager itself and works from the merged tests without a
            // saved battery.
            CortiBatchDataManager.Instance.MergeBatchData(new ITest[] { Dp(Ear.Right), Dp(Ear.Left) });

            using (var screen = new BatchTestsViewModel(CortiBatchDataManager.Instance))
            {
                screen.SearchTerm = "O39";
                var patient = screen.CurrentDraggedOverPatient = screen.SearchedPatients.Single();
                // Both Dp tests carry patient identifier O39, so this picks the two merged tests.
                var dropped = screen.UnassignedTests.Where(t => t.OaeScreenerTest.PatientIdentifier1 == "O39").ToList();
                screen.SelectedUnassignedTests = dropped;
                screen.DropTestsToPatient();

                // Dropping moves the selection: the patient holds the same tests, the unassigned
                // list loses them, and each test takes the patient's id.
                Assert.Equal(dropped, patient.AssignedTests);
                Assert.Empty(screen.UnassignedTests.Intersect(dropped));
                Assert.All(dropped, t => Assert.Equal("O39", t.PatientId));
            }
        }

        /// <summary>
        /// The otoscopy screen's constructor starts its cameras through WMI, which Mono lacks: the
        /// screen gets what its constructor gives it (the two tests, its ear tabs) and its Save runs.
        /// </summary>
        [Fact]
        public void TheOtoscopyScreenSavesItsTestsWhenNoSessionIsOpen()
        {
            // Guid.Empty opens the patient with no session, which the next assertion confirms.
            // Save must then create one.
            MainOffice.Instance.SetPatientAndSessionAndTest(SavedPatient("T39"), Guid.Empty, askIfUnsavedWork: false);
            Assert.Null(MainOffice.Instance.Session);

            // An object made without its constructor has every field at its default, so the fields
            // Save reads are filled by reflection next.
            var screen = (OtoscopyTestEditMainViewModel)FormatterServices.GetUninitializedObject(typeof(OtoscopyTestEditMainViewModel));
            var type = typeof(OtoscopyTestEditMainViewModel);
            type.GetField("rightEarOtoscopyTest", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, new Otoscopy { Ear = Ear.Right });
            type.GetField("leftEarOtoscopyTest", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, new Otoscopy { Ear = Ear.Left });
            // Two empty detail lists give tabs with no otoscopy details to save.
            type.GetProperty("OtoscopyTestTabsViewModel").SetValue(screen, new OtoscopyTestTabsViewModel(new List<OtoscopyDetail>(), new List<OtoscopyDetail>()));
            // The event arguments are also built without a constructor and passed as the handler's
            // second argument.
            type.GetMethod("SaveTestCommandExecuted", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(screen, new[] { null, FormatterServices.GetUninitializedObject(typeof(ExecutedRoutedEventArgs)) });

            var saved = NewRepository().Find("T39").Sessions.Single().FindTests<Otoscopy>();
            // Ordering on e == Ear.Left puts Right first, so the check holds in either stored
            // order.
            Assert.Equal(new[] { Ear.Right, Ear.Left }, saved.Select(t => t.Ear).OrderBy(e => e == Ear.Left));
        }

        /// <summary>
        /// A TympStar Pro 2.0 file with every test kind, read in as the suite reads an instrument
        /// file (the main screen's private processor), then shown on the tympanometry tab.
        /// </summary>
        [Fact]
        public void TheTympanometryTabShowsTheEtfIntactSummaryOfATympStarProFile()
        {
            // P-17 is the Id the session file carries, and no session is open before the file is
            // read.
            MainOffice.Instance.SetPatientAndSessionAndTest(SavedPatient("P-17"), Guid.Empty, askIfUnsavedWork: false);
            var file = Path.Combine(folder, "TympStarPro.xml");
            // The file is written with module version 2.0 and a new Guid in place of the session
            // Guid s-1. It is then read the way an arriving instrument file is.
            File.WriteAllText(file, SessionFiles.TwoZero().Replace("ModuleVersion=\"1.0\"", "ModuleVersion=\"2.0\"").Replace("<Guid>s-1</Guid>", "<Guid>" + Guid.NewGuid() + "</Guid>"));
            InstrumentFiles.ProcessInstrumentFile(MainOffice.Instance, file);
            // Reading the file leaves the office with an open session that holds the file's tests,
            // including one ETF intact test.
            Assert.Single(MainOffice.Instance.Session.FindTests<EtfIntactTympanometry>());

            // The view model is built after the import, so it starts from the session just opened.
            var intact = new TympanometryViewModel().EtfIntactViewModel;

            // The ETF intact test is for the right ear. Picking by ear checks the right ear's
            // first line whichever side is primary.
            var summary = new[] { intact.PrimaryEarViewModel, intact.SecondaryEarViewModel }.Single(ear => ear.Ear == Ear.Right).DetailViewModel.Line1;
            // The file's tympanometry settings ask for the Ratio gradient, which shows here as
            // RatioMl.
            Assert.Equal(GradientStatus.RatioMl, summary.GradientStatus);
        }
    }
}
