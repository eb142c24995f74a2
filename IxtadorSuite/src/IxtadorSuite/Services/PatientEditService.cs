/*
 * Shows a modal patient edit dialog: ShowDialog builds a view model from this service's Patient
 * and PatientRepository, hosts it in a 300-wide, height-fitted, fixed-size window, and reports
 * whether the window closed with a true result. When Patient is null beforehand, it is filled from
 * the view model afterwards, so callers read the patient from this service once ShowDialog
 * returns.
 */
using System.Windows;
using System.Collections.ObjectModel;

using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

using ValbeLia.IxtadorSuite.Screens.PatientEditScreen;
using ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Services;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using Ixtador.Wpf.Services;

namespace ValbeLia.IxtadorSuite.Services
{
    class PatientEditService : IxtadorSuiteCore.Services.IPatientEditService<Patient>, IDialogService
    {
        public IPatientRepository<Patient> PatientRepository { get; set; }
        public ObservableCollection<PatientDemographicsViewModel> PatientObsCollection { get; set; }
        public Patient Patient { get; set; }


        public bool ShowDialog()
        {
            bool creating = false;
            var viewModel = new PatientEditViewModel
            {
                MessageBoxService = new MessageBoxService(),
                Patient = Patient,
                PatientRepository = PatientRepository
            };
            using (viewModel)
            {
                var dialogWindow = WindowBuilder.CreateWindow(IxtadorResources.EditPatientPhrase, new PatientEditView(), viewModel,
                    resourcePath:"pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                dialogWindow.Width = 300;
                dialogWindow.SizeToContent = SizeToContent.Height;
                dialogWindow.ResizeMode = ResizeMode.NoResize;

                var result = dialogWindow.ShowDialog();
                // A null Patient takes whatever the view model holds after the window closes,
                // before the view model is disposed; a non-null Patient is left as it was.
                Patient ??= viewModel.Patient;


                // A null DialogResult, as when the window is closed without one being set, counts
                // as false.
                creating = (result.HasValue && result.Value);
            }
            return creating;
        }


    }
}
