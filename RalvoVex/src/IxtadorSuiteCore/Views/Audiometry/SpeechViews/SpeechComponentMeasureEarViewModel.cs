/*
 * Builds the rows of a speech results table for one ear as SpeechPointViewModel items. The
 * constructor requires the concrete SpeechTableResultsConfiguration and records whether the data
 * provider is in design time. It fills SpeechPointViewModels from the session through the session
 * overload of RefreshSpeechPointViewModels; the Speech overload builds rows from domain measures
 * instead. Each refresh disposes and clears the existing rows before adding new ones. Dispose does
 * the same, and also disposes the configuration unless the view model is still in design mode.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Constraints;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
    using EvnoVik;
    using EvnoVik.TestData.Speech;

    public class SpeechComponentMeasureEarViewModel : ViewModel, IEndDesignMode
    {
        private readonly SpeechTableResultsConfiguration config;
        private bool isDesignMode;

        public SpeechComponentMeasureEarViewModel(ISpeechTableResultsConfiguration configuration,
            IDataProvider dataProvider)
        {
            // The as cast gives null for any other ISpeechTableResultsConfiguration
            // implementation, and that null is what the mandatory-argument check receives.
            config = ArgumentUtil.VerifyMandatoryArgument(configuration as SpeechTableResultsConfiguration,
                nameof(configuration));
            // While this flag is set, Dispose leaves the configuration undisposed; EndDesignMode
            // clears it.
            isDesignMode = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider)).IsDesignTime;
            TableOptions = config.SpeechTableOptions;
            SpeechPointViewModels = new ObservableCollection<SpeechPointViewModel>();

            var layout = configuration.SpeechTableLayout;
            RefreshSpeechPointViewModels(SpeechPointViewModels, dataProvider.Session, layout);
        }

        public SpeechTableOptions TableOptions { get; }

        public ObservableCollection<SpeechPointViewModel> SpeechPointViewModels { get; }



        public static void RefreshSpeechPointViewModels(ObservableCollection<SpeechPointViewModel> speechPointViewModels, Speech speech, Ear ear)
        {
            // Old rows are disposed even when speech is null, so a null speech leaves the
            // collection empty.
            DisposeSpeechPointViewModels(speechPointViewModels);
            if (speech == null)
            {
                return;
            }

            // Word and sentence recognition scores are excluded; only the other measurement kinds
            // become rows.
            var speechMeasures = speech.SpeechMeasures.Where(
                speechMeasure => !speechMeasure.SpeechMeasurement.EqualsOneOf(
                    SpeechMeasurement.WordRecognitionScoreMultiSyllabic,
                    SpeechMeasurement.WordRecognitionScoreSingleSyllabic,
                    SpeechMeasurement.SentenceRecognitionScoreAudiogram));

            // Filter out all but the ear that we want.
            if (!ear.Equals(Ear.Both))
            {
                // For Ear.Both this filter is skipped, so the measures of every ear are kept, not
                // only the binaural ones.
                speechMeasures = speechMeasures.Where(x => ear.Equals(x.Ear));
            }

            // One row is added per point, ordered by measure and then by point within each
            // measure.
            foreach (var speechMeasure in speechMeasures)
            {
                foreach (var speechPoint in speechMeasure.SpeechPoints)
                {
                    speechPointViewModels.Add(new SpeechPointViewModel(speech, speechMeasure, speechPoint));
                }
            }
        }

        public static void RefreshSpeechPointViewModels(ObservableCollection<SpeechPointViewModel> speechPointViewModels, ValbeLia.IxtadorCore.Domain.ModelEntities.Session session, Ear ear)
        {
            var deviceAudSession = session?.SpiritIIAudData?.DeviceAudSession;
            DisposeSpeechPointViewModels(speechPointViewModels);

            if (deviceAudSession == null)
            {
                return;
            }

            // The Speech test only decides whether a refresh happens; the rows come from the
            // device audiometry data, not from that test.
            if (session.FindTest<Speech>() == null)
            {
                return;
            }

            var speechAudiogramDataPointManager = new SpeechAudiogramDataPointManager();
            speechAudiogramDataPointManager.LoadSpeechAudiogramData(deviceAudSession.AudData);

            // Left and Right each pick their own table. Any other ear, such as Both, lists all
            // left rows followed by all right rows.
            var speechAudiogramDataItems = ear.Equals(Ear.Left) ? speechAudiogramDataPointManager.LeftTableData :
                                           ear.Equals(Ear.Right) ? speechAudiogramDataPointManager.RightTableData :
                                           speechAudiogramDataPointManager.LeftTableData
                                               .Concat(speechAudiogramDataPointManager.RightTableData).ToList();

            foreach (var speechAudiogramDataItem in speechAudiogramDataItems)
            {
                speechPointViewModels.Add(new SpeechPointViewModel(speechAudiogramDataItem));
            }
        }


        public void EndDesignMode()
        {
            isDesignMode = false;
        }

        public override void Dispose()
        {
            base.Dispose();

            DisposeSpeechPointViewModels(SpeechPointViewModels);

            if (!isDesignMode)
            {
                config.Dispose();
            }
        }

        /// <summary>
        /// The collection is cleared only after the loop, because changing an ObservableCollection
        /// while a foreach enumerates it throws.
        /// </summary>
        private static void DisposeSpeechPointViewModels(ObservableCollection<SpeechPointViewModel> speechPointViewModels)
        {
            foreach (var svm in speechPointViewModels)
            {
                svm.Dispose();
            }

            speechPointViewModels.Clear();
        }
    }
}
