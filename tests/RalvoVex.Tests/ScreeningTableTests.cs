/*
 * Builds the screening frequency-response table from a session holding one classification that has
 * a left-ear screening result only. It checks that the two frequency rows are shown, that the left
 * ear reads as a pass and that the right ear has no result.
 */
using System.Collections.Generic;
using TestSupport;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The screening audiometry report tables, read off their view models.
    /// </summary>
    public class ScreeningTableTests
    {
        static ScreeningTableTests() => MonoWpfTypes.Register();

        [Fact]
        public void AScreeningOfTheLeftEarAloneShowsItsRowsAndResultAndNoResultForTheRightEar()
        {
            var left = new AmtasScreeningResult
            {
                EarSide = Ear.Left,
                ScreeningReport = Resources.WithinPhrase,
                ScreeningDataList = new List<AmtasScreeningData> { new AmtasScreeningData { Frequency = 2000, Response = "Y" }, new AmtasScreeningData { Frequency = 1000, Response = "Y" } }
            };
            var session = new SuiteSession();
            session.Add(new AudiometryClassification { AmtasScreening = new AmtasScreening { ScreeningResults = new List<AmtasScreeningResult> { left } } }, true);

            var table = new ScreeningFrequencyResponseTableViewModel(new SessionData(session));

            Assert.Equal(2, table.FrequencyResponseCollection.Count);
            // A left result reported with the within phrase is shown as the pass phrase, and the
            // missing right result gives an empty string.
            Assert.Equal(new[] { Resources.PassPhrase, string.Empty }, new[] { table.LeftEarResult, table.RightEarResult });
        }
    }
}
