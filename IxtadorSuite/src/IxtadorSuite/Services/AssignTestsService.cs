namespace ValbeLia.IxtadorSuite.Services
{
    using System;
    using System.Windows;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Services;
    using ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

    /// <summary>
    /// Opens the dialog in which transferred batch tests of a test family are assigned to patients,
    /// and keeps what it saved: whether anything was assigned, whether the current patient took
    /// tests, the patient created in the dialog, and the session and test to show afterwards.
    /// </summary>
    public class AssignTestsService : IDialogService
    {
        public TestFamily TestFamily { get; set; }

        public bool AssignmentSaved { get; private set; }

        public bool CurrentPatientSaved { get; private set; }

        public Patient SelectedNewPatient { get; private set; }

        public Guid SessionGuid { get; private set; }

        public Test TestToSet { get; private set; }

        public bool ShowDialog()
        {
            using (var viewModel = new BatchTestBatteriesViewModel(TestFamily))
            {
                var dialogWindow = WindowBuilder.CreateWindow(IxtadorResources.AssignTestsTitle, new BatchTestBatteriesView(), viewModel,
                    resourcePath: "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                WindowBuilder.FitWindowToScreen(dialogWindow);

                var result = dialogWindow.ShowDialog();

                AssignmentSaved = viewModel.AssignmentSaved;
                CurrentPatientSaved = viewModel.CurrentPatientSaved;
                SelectedNewPatient = viewModel.SelectedNewPatient;
                SessionGuid = viewModel.CurrentSessionGuid;
                TestToSet = viewModel.TestToSet;

                return result == true;
            }
        }
    }

    /// <summary>
    /// Assigns transferred audiometry tests (AMTAS batch files).
    /// </summary>
    public class AssignAudiometryTestService : AssignTestsService
    {
        public AssignAudiometryTestService()
        {
            TestFamily = TestFamily.Audiometry;
        }
    }

    /// <summary>
    /// Assigns transferred tympanometry tests (Allegro batch files).
    /// </summary>
    public class AssignTympanometryTestService : AssignTestsService
    {
        public AssignTympanometryTestService()
        {
            TestFamily = TestFamily.Tympanometry;
        }
    }

    /// <summary>
    /// Assigns OAE tests transferred from the Corti screener.
    /// </summary>
    public class AssignOaeTestsService : AssignTestsService
    {
        public AssignOaeTestsService()
        {
            TestFamily = TestFamily.OAE;
        }
    }
}
