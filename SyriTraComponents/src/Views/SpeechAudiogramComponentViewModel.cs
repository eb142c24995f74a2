/*
 * Builds the speech audiogram graph shown in a report component from the data provider's current
 * session. The constructor creates the graph view model with crosshairs hidden and fills it once
 * through UpdateGraphData. That method clears earlier content, stops early when the session has no
 * speech data or no Speech test, and otherwise loads a data point manager. It then adds the SRT,
 * MCL and UCL points, the WRS and SRS curves, and finally the norm curves, in that order. All
 * helpers are static and write only into the graph view model passed to them, so the update can
 * run against any SpeechAudiogramViewModel.
 */
namespace ValbeLia.SyriTra.Views
{
    using Ixtador.Audiogram.Helpers;
    using Ixtador.Audiogram.ViewModels;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCoreReporting.Views;
    using EvnoVik;
    using EvnoVik.TestData.Speech;

    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// SpeechAudiogramComponentViewModel
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCoreReporting.Views.ReportComponentViewModel" />
    public class SpeechAudiogramComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechAudiogramComponentViewModel"/> class.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public SpeechAudiogramComponentViewModel(IDataProvider dataProvider)
        {
            // The graph is populated here and nowhere else in this class; no handler is attached
            // for later session changes.
            this.SpeechGraphViewModel = new SpeechAudiogramViewModel
                {
                    ShowCrosshairs = false,
                };

            // The session is read from the provider once, so the graph reflects whatever session
            // the provider holds at construction time.
            UpdateGraphData(this.SpeechGraphViewModel, dataProvider.Session);
        }

        /// <summary>
        /// Gets the speech graph view model.
        /// </summary>
        /// <value>
        /// The speech graph view model.
        /// </value>
        public SpeechAudiogramViewModel SpeechGraphViewModel { get; }

        /// <summary>
        /// Updates the graph data.
        /// </summary>
        /// <param name="graphViewModel">The graph view model.</param>
        /// <param name="session">The session.</param>
        public static void UpdateGraphData(SpeechAudiogramViewModel graphViewModel, Session session)
        {
            // Clearing first lets the method be rerun on the same view model without duplicating
            // points, lines or norm labels, and when an early return below fires the graph is left
            // empty rather than stale.
            graphViewModel.DataPoints.Clear();
            graphViewModel.ConnectingLines.Clear();

            graphViewModel.RemoveNormCurveLabels();

            // The null-conditional chain turns a missing session, audio data or device session
            // into null, which the check below treats the same as absent speech data.
            var audSession = session?.SpiritIIAudData?.DeviceAudSession;

            if (audSession?.AudData?.SpeechData == null)
            {
                return;
            }

            // Speech data alone is not enough; the session must also contain a Speech test,
            // otherwise the graph stays cleared.
            var speech = session.FindTest<Speech>();

            if (speech == null)
            {
                return;
            }

            // The manager is loaded once from the session's audio data, and its SRT, MCL and UCL
            // lists and curve manager feed every add call that follows.
            var dataManager = new SpeechAudiogramDataPointManager();
            dataManager.LoadSpeechAudiogramData(audSession.AudData);

            // SRT
            AddDataPoints(graphViewModel, dataManager.SrtData);

            // MCL
            AddDataPoints(graphViewModel, dataManager.MclData);

            // UCL
            AddDataPoints(graphViewModel, dataManager.UclData);

            // RW50
            AddCurve(graphViewModel, dataManager, audSession, SpeechTestType.WRS);

            // QSIN
            AddCurve(graphViewModel, dataManager, audSession, SpeechTestType.SRS);

            // NORM CURVES
            AddNormCurves(graphViewModel, audSession);
        }

        private static void AddDataPoints(SpeechAudiogramViewModel graphViewModel, List<SpeechAudiogramDataItem> dataItems)
        {
            if (!dataItems.Any())
            {
                return;
            }
            
            foreach (SpeechAudiogramDataItem dataItem in dataItems)
            {
                // Each item's score is computed first and then passed in to build its series
                // point, so the point's placement depends on that score.
                int score = AudiogramCurvePointTranslation.GetAudiogramScore(dataItem);
                Ixtador.Audiogram.Models.AudiogramSeriesPoint point = AudiogramCurvePointTranslation.GetAudiogramSeriesPoint(dataItem, score);
                graphViewModel.DataPoints.Add(point);
            }
        }

        private static void AddCurve(
            SpeechAudiogramViewModel graphViewModel,
            SpeechAudiogramDataPointManager speechDataManager,
            AudSession audSession,
            SpeechTestType testType)
        {
            // Every curve id for the test type yields its own markers plus line segments, and the
            // segments are built with the same curve id.
            IEnumerable<string> curveIds = SpeechAudiogramDataPointManager.GetCurveIds(testType, audSession.AudData);

            foreach (string curveId in curveIds)
            {
                // The sequence is materialised once so that the marker points and the connecting
                // lines come from the same items.
                var dataList = speechDataManager.CurveManager.DataItems(curveId).ToList();
                AddDataPoints(graphViewModel, dataList);
                List<Ixtador.Audiogram.Models.AudiogramLine> lineSegments = AudiogramLineHelper.GetAudiogramLines(dataList, curveId);

                foreach (var line in lineSegments)
                {
                    graphViewModel.ConnectingLines.Add(line);
                }
            }
        }

        private static void AddNormCurves(SpeechAudiogramViewModel graphViewModel, AudSession audSession)
        {
            // One free-field decision drives both the multi and the single norm curve selection.
            var isFreeField = IsFreeField(audSession);

            List<NormCurveData> multiCurveData = GetMultiNormCurveData(audSession, isFreeField);
            if (multiCurveData.Any())
            {
                var curveSegments = AudiogramLineHelper.GetNormCurveLines(multiCurveData);

                foreach (var lineSegment in curveSegments)
                {
                    graphViewModel.ConnectingLines.Add(lineSegment);
                }

                // The label is placed at the truncated X of the last point of the last segment, so
                // 72.6 becomes 72. This relies on at least one segment that has at least one
                // point.
                graphViewModel.AddNormCurveLabel((int)curveSegments.Last().LineDataPoints.Last().XValue, "m");
            }

            List<NormCurveData> singleCurveData = GetSingleNormCurveData(audSession, isFreeField);
            if (singleCurveData.Any())
            {
                var curveSegments = AudiogramLineHelper.GetNormCurveLines(singleCurveData);
                foreach (var lineSegment in curveSegments)
                {
                    graphViewModel.ConnectingLines.Add(lineSegment);
                }

                // Works the same as the multi-curve label above, but uses the "s" text for the
                // single curve.
                graphViewModel.AddNormCurveLabel((int)curveSegments.Last().LineDataPoints.Last().XValue, "s");
            }
        }

        private static bool IsFreeField(AudSession audSession)
        {
            // Defaults to free field when there is no speech test or result point. Otherwise the
            // stimulus output of the first test's first result point decides.
            var isFreeField = true;
            var speechTest = audSession?.AudData?.SpeechData?.SpeechTest?.FirstOrDefault();
            var firstSpeechResultPoint = speechTest?.SpeechResultPoint?.FirstOrDefault();
            if (speechTest != null && firstSpeechResultPoint != null)
            {
                isFreeField = firstSpeechResultPoint.GetMeasurementConditonRecord(speechTest).StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.FreeField;
            }

            return isFreeField;
        }

        private static List<NormCurveData> GetMultiNormCurveData(AudSession audSession, bool isFreeField)
        {
            return GetNormCurveData(audSession, isFreeField, false);
        }

        private static List<NormCurveData> GetSingleNormCurveData(AudSession audSession, bool isFreeField)
        {
            return GetNormCurveData(audSession, isFreeField, true);
        }

        private static List<NormCurveData> GetNormCurveData(AudSession audSession, bool isFreeField, bool isSingle)
        {
            // Both the free-field and the phone lists are fetched whatever isFreeField is, because
            // phone data also serves as the fallback.
            List<NormCurveData> freeFieldCurveData = isSingle
                                                         ? NormCurveHelper.GetFreeFieldSingleCurveData(audSession.AudSettings).ToList()
                                                         : NormCurveHelper.GetFreeFieldMultiCurveData(audSession.AudSettings).ToList();

            List<NormCurveData> phoneNormCurveData = isSingle
                                                         ? NormCurveHelper.GetPhoneSingleCurveData(audSession.AudSettings).ToList()
                                                         : NormCurveHelper.GetPhoneMultiCurveData(audSession.AudSettings).ToList();

            var normCurveData = new List<NormCurveData>();
            // Example: with isFreeField true, empty free-field data and three phone entries, the
            // phone data is used. When both lists are empty, the empty result makes AddNormCurves
            // skip this curve and its label.
            if (isFreeField && freeFieldCurveData.Any())
            {
                normCurveData = freeFieldCurveData;
            }
            else if (phoneNormCurveData.Any())
            {
                normCurveData = phoneNormCurveData;
            }

            return normCurveData;
        }
    }
}
