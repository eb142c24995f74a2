/*
 * Keeps the screening results table in step with the session: the results are read again from the
 * classification matching the selected test whenever the session's principals change or another
 * test is selected.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.Audiometry.ScreeningViews
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the screening results table: the results of the selected screening
    /// classification of the open session, one row a frequency and ear.
    /// </summary>
    public class ScreeningDataViewModel : ViewModel
    {
        public ScreeningDataViewModel(IDataProvider dataProvider, IMainOffice mainOffice)
        {
            DataProvider = dataProvider;
            MainOffice = mainOffice;
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += (s, e) => UpdateData();
            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;
            // Fills the table at once instead of waiting for a first change.
            UpdateData();
        }

        public IDataProvider DataProvider { get; }

        public IMainOffice MainOffice { get; }

        public IEnumerable<AmtasScreeningResult> ScreeningResults { get; private set; } = Enumerable.Empty<AmtasScreeningResult>();

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new selected test can point to another classification; other main office
            // changes are ignored.
            if (e.PropertyName == IxtadorSuite.Domain.ModelEntities.MainOffice.CurrentSelectedTestPropertyName)
            {
                UpdateData();
            }
        }

        private void UpdateData()
        {
            var selected = MainOffice.CurrentSelectedTest;
            // With no session or no selected test this yields null.
            var classification = DataProvider.Session?.FindTest<AudiometryClassification>(x => selected != null && x.EntityId == selected.EntityId);
            // Entries of other types are dropped, and a missing classification or screening gives
            // an empty list.
            ScreeningResults = classification?.AmtasScreening?.ScreeningResults.OfType<AmtasScreeningResult>().ToList() ?? Enumerable.Empty<AmtasScreeningResult>();
            // Needed because the setter itself raises nothing.
            RaisePropertyChangedEvent(nameof(ScreeningResults));
        }
    }
}
