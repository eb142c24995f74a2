/*
 * Shows a per-frequency table of screening responses for both ears, plus a pass or fail text for
 * each ear, taken from the audiometry classification test in the current session that carries
 * screening data. The constructor wraps the data provider's session in a PrincipalHolder and
 * subscribes to changes of the session's Tests and of the holder itself. It then creates the
 * observable properties through a PropertyFactory and fills them once. Every later notification
 * runs the same UpdateData rebuild. Dispose detaches these subscriptions again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews
{
    public class ScreeningFrequencyResponseTableViewModel : ViewModel
    {
        /// <summary>
        /// Created with an empty collection that is kept for the view model's lifetime. UpdateData
        /// clears and refills this same instance rather than assigning a new one, so bindings see
        /// item changes on one collection.
        /// </summary>
        private readonly Property<ObservableCollection<ScreeningFrequencyResponseTableData>> frequencyResponseCollectionProperty;
        private readonly Property<string> leftEarResultProperty;
        private readonly Property<string> rightEarResultProperty;

        private readonly IDataProvider dataProvider;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PropertyFactory<ScreeningFrequencyResponseTableViewModel> propertyFactory;
        /// <summary>
        /// Computed once in static initializers, before any constructor runs. The lambdas are only
        /// inspected as expression trees and never invoked on an instance. The resulting names are
        /// handed to CreateProperty, so change notifications carry them.
        /// </summary>
        public static string FrequencyResponseCollectionPropertyName = GetPropertyName(p => p.FrequencyResponseCollection);
        public static string LeftEarResultPropertyName = GetPropertyName(p => p.LeftEarResult);
        public static string RightEarResultPropetyName = GetPropertyName(p => p.RightEarResult);
        public ScreeningFrequencyResponseTableViewModel(IDataProvider dataProvider) 
        {
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            // Both the Tests subscription and the holder's own PropertyChanged lead to a full
            // UpdateData, not an incremental change.
            sessionHolder = new PrincipalHolder<Session>(dataProvider.Session);
            sessionHolder.Add(s => s.Tests, OnSessionTestsChangedEvent);
            sessionHolder.PropertyChanged += OnSessionHolderChanged;
            propertyFactory = new PropertyFactory<ScreeningFrequencyResponseTableViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(FrequencyResponseCollectionPropertyName, out frequencyResponseCollectionProperty, new ObservableCollection<ScreeningFrequencyResponseTableData>());
            propertyFactory.CreateProperty(LeftEarResultPropertyName, out leftEarResultProperty);
            propertyFactory.CreateProperty(RightEarResultPropetyName, out rightEarResultProperty);
            // Must follow the CreateProperty calls, because UpdateData writes the three properties
            // and reads FrequencyResponseCollection through its property, and none of these are
            // set up before that.
            UpdateData();
        }

        public ObservableCollection<ScreeningFrequencyResponseTableData> FrequencyResponseCollection => frequencyResponseCollectionProperty.Value;

        public string RightEarResult => rightEarResultProperty.Value;

        public string LeftEarResult => leftEarResultProperty.Value;

        private static string GetPropertyName(Expression<Func<ScreeningFrequencyResponseTableViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public bool IsChanged()
        {
            return false;
        }

        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            UpdateData();
        }
        private void OnSessionHolderChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            // Without a session, the current rows and ear texts are left untouched.
            if (sessionHolder?.Principal == null)
                return;

            var audiometryClassification = sessionHolder.Principal.FindTest<AudiometryClassification>(t => t.AmtasScreening != null);

            // Both early returns come before Clear, so rows and ear texts from an earlier update
            // stay in place when the test or its results disappear.
            if (audiometryClassification == null || !audiometryClassification.AmtasScreening.ScreeningResults.Any()) {
                return;
            }

            IEnumerable<AmtasScreeningData> leftResult = GetSortedScreeningDataByEar(audiometryClassification.AmtasScreening.ScreeningResults, Ear.Left);
            // The right ear is materialized with ToList, so the per-row lookup below scans a list
            // instead of re-running the filter and sort each time. The left sequence is enumerated
            // only once, by the foreach.
            List<AmtasScreeningData> rightResult = GetSortedScreeningDataByEar(audiometryClassification.AmtasScreening.ScreeningResults, Ear.Right).ToList();
            FrequencyResponseCollection.Clear();
            // Rows follow the left ear only. For example, left frequencies 500 and 1000 with right
            // frequencies 1000 and 4000 give two rows: 500 with no right item and 1000 with both,
            // while 4000 gets no row. If the left ear has no result, the table stays empty even
            // when the right ear has data.
            foreach (AmtasScreeningData leftItem in leftResult)
            {
                // This is the first right entry with an equal frequency, or null when there is
                // none; null is passed to the row constructor as it is.
                AmtasScreeningData rightResultItem = rightResult.Where(sd => sd.Frequency == leftItem.Frequency).FirstOrDefault();
                var frequencyResponse = new ScreeningFrequencyResponseTableData(leftItem, rightResultItem);
                FrequencyResponseCollection.Add(frequencyResponse);
            }

            // Each ear text repeats the lookup by ear through GetEarResult, so it comes from the
            // same first result per ear that fed the rows.
            leftEarResultProperty.Value = GetEarResult(audiometryClassification.AmtasScreening.ScreeningResults, Ear.Left);
            rightEarResultProperty.Value = GetEarResult(audiometryClassification.AmtasScreening.ScreeningResults, Ear.Right);
        }

        /// <summary>
        /// Only an exact match of the within phrase counts as a pass. Any other report text,
        /// including a different case, gives the fail phrase. An ear with no result or no report
        /// text gives an empty text, as in the other screening tables.
        /// </summary>
        private static string GetEarResult(IEnumerable<AmtasScreeningResult> screeningResults, Ear earSide)
        {
            AmtasScreeningResult earResult = GetScreeningResultByEar(screeningResults, earSide);
            if (earResult?.ScreeningReport == null)
            {
                return string.Empty;
            }
            if (!earResult.ScreeningReport.Equals(Resources.WithinPhrase))
            {
                return Resources.FailPhrase;
            }
            return Resources.PassPhrase;
        }

        private static IEnumerable<AmtasScreeningData> GetSortedScreeningDataByEar(IEnumerable<AmtasScreeningResult> screeningResults, Ear earSide)
        {
            var screeningResult = GetScreeningResultByEar(screeningResults, earSide);
            if (screeningResult == null)
            {
                return Enumerable.Empty<AmtasScreeningData>();
            }
            // The sort is ascending by Frequency, and OrderBy is stable, so equal frequencies keep
            // their list order. The query is deferred until enumerated. The Select is an identity
            // projection.
            return screeningResult.ScreeningDataList.Select(sdl => sdl).OrderBy(f => f.Frequency);
        }

        private static AmtasScreeningResult GetScreeningResultByEar(IEnumerable<AmtasScreeningResult> screeningResults, Ear earSide)
        {   
            // Only the first result for the ear is used, and any later result for the same ear is
            // ignored.
            return screeningResults.Where(result => result.EarSide.Equals(earSide)).FirstOrDefault();          
        }

        /// <summary>
        /// If the holder is the provider's SessionHolder, only this instance's Tests handler is
        /// removed and the holder is left for other users. Otherwise the holder is disposed along
        /// with this view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            sessionHolder.PropertyChanged -= OnSessionHolderChanged;
            if (sessionHolder == dataProvider.SessionHolder) {
                sessionHolder.Remove(s => s.Tests, OnSessionTestsChangedEvent);
            }
            else {
                sessionHolder.Dispose();
            }
        }
    }
}
