using System.Linq;
using EvnoVik.Tests;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.SyriTra.Model.Components;
using ValbeLia.SyriTra.Views;
using Xunit;

namespace SyriTraComponents.Tests
{
    /// <summary>
    /// The tables a report shows of a session holding an audiometer's export (EvnoVik's sample:
    /// right ear air 250 to 8000 Hz with a masked 2000 Hz point and two sound-field points, left ear
    /// air without 2000 Hz and bone at 500 to 2000 Hz, right-ear SRT and word recognition).
    /// </summary>
    public class TableViewModelTests
    {
        private static SessionData NewDataProvider()
        {
            var session = new Session();
            session.Add(new Speech());
            session.SpiritIIAudData = new SpiritIIAudData { DeviceAudSession = SessionSample.LoadSession() };
            return new SessionData(session);
        }

        [Fact]
        public void AudiogramTableListsTheConfiguredEarsAirPointsByFrequency()
        {
            var component = new AudiogramTableComponent();
            var viewModel = (AudiogramTableComponentViewModel)component.CreateReportComponentViewModel(false, NewDataProvider());

            var rows = viewModel.FineResolutionTableViewModel.FineResolutionList;
            Assert.Equal(new[] { "250:10", "500:20", "1000:30", "2000:40", "2000:55", "4000:50", "8000:60" },
                rows.Select(p => p.Frequency + ":" + Decibel.FormatUnadorned(p.Threshold)));

            // Another ear rebuilds the table; the left ear's bone points stay out of an air table.
            component.Configuration.Layout = Ear.Left;
            Assert.Equal(new[] { 250, 500, 1000, 4000, 8000 }, viewModel.FineResolutionTableViewModel.FineResolutionList.Select(p => (int)(double)p.Frequency));
        }

        [Fact]
        public void AnotherTransducerRebuildsTheAudiogramTable()
        {
            var component = new AudiogramTableComponent();
            component.Configuration.Layout = Ear.Left;
            var viewModel = (AudiogramTableComponentViewModel)component.CreateReportComponentViewModel(false, NewDataProvider());

            component.Configuration.TransducerType = TransducerTypes.BC;

            Assert.Equal(new[] { 500, 1000, 2000 }, viewModel.FineResolutionTableViewModel.FineResolutionList.Select(p => (int)(double)p.Frequency));
        }

        [Fact]
        public void SpeechTableListsTheConfiguredEarsSpeechPoints()
        {
            var component = new SpeechTableResultsComponent();
            var viewModel = (SpeechTableResultsComponentViewModel)component.CreateReportComponentViewModel(false, NewDataProvider());

            Assert.Equal(new[] { "25", "70", "50" }, viewModel.SpeechComponentMeasureEarViewModel.SpeechPointViewModels.Select(p => p.IntensityLevel));
        }
    }
}
