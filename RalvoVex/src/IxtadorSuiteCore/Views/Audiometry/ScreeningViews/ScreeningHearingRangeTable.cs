/*
 * Presents the screening classification for each ear as a display row and shows the predicted
 * accuracy of the screening, both as a value and as upper-case text.
 * ScreeningHearingRangeTableData turns one ear's screening result into an ear side and a report
 * title. The view model builds one such object per ear from the session's audiometry
 * classification test. It rebuilds them whenever the session's Tests or the session holder change,
 * and it detaches those subscriptions on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews
{
    /// <summary>
    /// One display row per ear, built from a single screening result. Its properties are settable,
    /// but the view model replaces whole rows rather than editing them.
    /// </summary>
    public class ScreeningHearingRangeTableData
    {
        public ScreeningHearingRangeTableData(AmtasScreeningResult amtasScreeningResult)
        {
            // A null result leaves EarSide at its default and ScreeningReport null. A non-null
            // result whose report is null gives an empty string instead.
            if (amtasScreeningResult == null) {
                return;
            }
            if (amtasScreeningResult.EarSide != null) {
                EarSide = amtasScreeningResult.EarSide;
            }
            if (amtasScreeningResult.ScreeningReport != null) {
                ScreeningReport = ConvertScreeningReport(amtasScreeningResult.ScreeningReport);
            }
            else {
                ScreeningReport = string.Empty;
            }
        }

        public Ear EarSide { get; set; }

        public string ScreeningReport { get; set; }

        private string ConvertScreeningReport(string screeningReport)  
        {
            // Matching is exact and case-sensitive. For example, text equal to
            // Resources.OutsidePhrase becomes Resources.OutsideNormalTitlePhrase, while any other
            // text, such as one with different case, is shown unchanged.
            if (screeningReport.Equals(Resources.WithinPhrase))
            {
                return Resources.WithinNormalTitlePhrase;
            }
            if (screeningReport.Equals(Resources.OutsidePhrase)) {
                return Resources.OutsideNormalTitlePhrase;
            }
            return screeningReport;
        }
    }

    public class ScreeningHearingRangeTableViewModel : ViewModel
    {
        /// <summary>
        /// Both classification properties receive a fresh data object on every successful update
        /// instead of having their existing object changed.
        /// </summary>
        private readonly Property<ScreeningHearingRangeTableData> leftClassificationProperty;
        private readonly Property<ScreeningHearingRangeTableData> rightClassificationProperty;
        private readonly Property<PredictedAccuracy> predictedAccuracyProperty;
        private readonly Property<string> predictedAccuracyStringProperty;

        private readonly IDataProvider dataProvider;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PropertyFactory<ScreeningHearingRangeTableViewModel> propertyFactory;
        public static string LeftClassificationPropertyName = GetPropertyName(x => x.LeftClassification);
        public static string RightClassificationPropertyName = GetPropertyName(x => x.RightClassification);
        /// <summary>
        /// Built from getter expressions in static initializers, so the names exist before the
        /// first constructor passes them to CreateProperty.
        /// </summary>
        public static string PredictedAccuracyPropertyName = GetPropertyName(x => x.PredictedAccuracy);
        public static string PredictedAccuracyStringPropertyName = GetPropertyName(x => x.PredictedAccuracyString);

        public ScreeningHearingRangeTableViewModel(IDataProvider dataProvider)
        {
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            sessionHolder = new PrincipalHolder<Session>(dataProvider.Session);
            sessionHolder.Add(s => s.Tests, OnSessionTestsChangedEvent);
            sessionHolder.PropertyChanged += OnSessionHolderChanged;
            propertyFactory = new PropertyFactory<ScreeningHearingRangeTableViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(LeftClassificationPropertyName, out leftClassificationProperty);
            propertyFactory.CreateProperty(RightClassificationPropertyName, out rightClassificationProperty);
            propertyFactory.CreateProperty(PredictedAccuracyPropertyName, out predictedAccuracyProperty);
            propertyFactory.CreateProperty(PredictedAccuracyStringPropertyName, out predictedAccuracyStringProperty);
            // Runs last, after all four properties exist, because UpdateData assigns to them.
            UpdateData();          
        }

        public ScreeningHearingRangeTableData LeftClassification => leftClassificationProperty.Value;

        public ScreeningHearingRangeTableData RightClassification => rightClassificationProperty.Value;

        public PredictedAccuracy PredictedAccuracy => predictedAccuracyProperty.Value;

        public string PredictedAccuracyString => predictedAccuracyStringProperty.Value;

        private static string GetPropertyName(Expression<Func<ScreeningHearingRangeTableViewModel, object>> propertyExpression)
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
            if (sessionHolder?.Principal == null)
                return;

            var audiometryClassification = sessionHolder.Principal.FindTest<AudiometryClassification>(t => t.AmtasScreening != null);
            // Without a test or a results list, the method returns and the previous rows and
            // accuracy stay as they were.
            if (audiometryClassification?.AmtasScreening?.ScreeningResults == null)
                return;

          List<AmtasScreeningResult> screeningResults = audiometryClassification.AmtasScreening?.ScreeningResults?.ToList();
            
            // Each ear always gets a new object, even when that ear has no result. In that case
            // the binding sees a non-null row whose ScreeningReport is null.
            leftClassificationProperty.Value = new ScreeningHearingRangeTableData(screeningResults?.FirstOrDefault(x => x.EarSide.Equals(Ear.Left)));
            rightClassificationProperty.Value = new ScreeningHearingRangeTableData(screeningResults?.FirstOrDefault(x => x.EarSide.Equals(Ear.Right)));
            // Accuracy is only written when the screening has one. Otherwise both accuracy
            // properties keep their earlier values.
            if (audiometryClassification.AmtasScreening.PredictedAccuracy != null)
            {
                predictedAccuracyProperty.Value = audiometryClassification.AmtasScreening.PredictedAccuracy;
                // ToUpper without arguments uses the current culture. The empty-string fallback
                // applies if ToString returns null.
                predictedAccuracyStringProperty.Value = (predictedAccuracyProperty.Value.ToString() ?? "").ToUpper();
            }
        }

        /// <summary>
        /// The shared SessionHolder only loses this instance's Tests handler, while a holder owned
        /// by this instance is disposed.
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
