/*
 * Exposes the audiometry classification results of the current session as bindable properties for
 * a table view: one row per ear side and a QC prediction status with an uppercase string form. The
 * constructor picks a session holder, subscribes to its test-collection and holder change events,
 * creates the change-notifying properties through a property factory, then fills them once. Each
 * of those events, and each Refresh call, reruns UpdateData, which clears every value before
 * repopulating from the session's AudiometryClassification test. Dispose unhooks the handlers and
 * disposes the holder only when this view model created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class AmclassTableViewModel : ViewModel
    {
        private readonly Property<AmclassTableViewData> rightClassificationProperty;
        public static string RightClassificationPropertyName = GetPropertyName(x => x.RightClassification);
        private readonly Property<AmclassTableViewData> leftClassificationProperty;
        public static string LeftClassificationPropertyName = GetPropertyName(x => x.LeftClassification);
        private readonly Property<AmclassTableViewData> bothClassificationProperty;
        public static string BothClassificationPropertyName = GetPropertyName(x => x.BothClassification);
        private readonly Property<QcPredictionStatus> qcPredictionStatusProperty;
        public static string QcPredictionStatusPropertyName = GetPropertyName(x => x.QcPredictionStatus);

        private readonly Property<string> qcPredictionStatusStringProperty;
        public static string QcPredictionStatusStringPropertyName = GetPropertyName(x => x.QcPredictionStatusString);

        private readonly PrincipalHolder<Session> sessionHolder;

        private readonly IDataProvider dataProvider;
        private readonly bool designMode;

        private readonly PropertyFactory<AmclassTableViewModel> propertyFactory;

        public AmclassTableViewModel(IDataProvider dataProvider)
        {
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            // set up to the session object reference
            if (dataProvider.Session == null) sessionHolder = dataProvider.SessionHolder;
            else sessionHolder = new PrincipalHolder<Session>(dataProvider.Session);
            // A holder wrapping dataProvider.Session is owned here, while the provider's shared
            // holder is not; Dispose relies on this split, so any new subscription needs a
            // matching removal there.
            sessionHolder.Add(x => x.Tests, OnSessionTestsChangeEvent);
            sessionHolder.PropertyChanged += OnSessionHolderChanged;

            // UpdateData writes to all five properties created below, so they must exist before
            // the call at the end of the constructor.
            propertyFactory = new PropertyFactory<AmclassTableViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(RightClassificationPropertyName, out rightClassificationProperty);
            propertyFactory.CreateProperty(LeftClassificationPropertyName, out leftClassificationProperty);
            propertyFactory.CreateProperty(BothClassificationPropertyName, out bothClassificationProperty);
            propertyFactory.CreateProperty(QcPredictionStatusPropertyName, out qcPredictionStatusProperty);
            propertyFactory.CreateProperty(QcPredictionStatusStringPropertyName, out qcPredictionStatusStringProperty);

            designMode = this.dataProvider.IsDesignTime;
            UpdateData();
        }

        public bool IsExpanded { get; set; }

        public AmclassTableViewData RightClassification => rightClassificationProperty.Value;
        public AmclassTableViewData LeftClassification => leftClassificationProperty.Value;
        public AmclassTableViewData BothClassification => bothClassificationProperty.Value;
        public string QcPredictionStatusString => qcPredictionStatusStringProperty.Value;
        public QcPredictionStatus QcPredictionStatus => qcPredictionStatusProperty.Value;
        /// <summary>
        /// Recomputed on each read from the stored rows, so they follow whatever UpdateData last
        /// set.
        /// </summary>
        public bool IsLeftClassificationVisible => LeftClassification != null;
        public bool IsRightClassificationVisible => RightClassification != null;

        /// <summary>
        /// Lets the static name fields take names from lambdas such as x =&gt;
        /// x.RightClassification, so a renamed property keeps its notification name in step.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AmclassTableViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Refresh()
        {
            UpdateData();
        }

        public bool HasData()
        {
            // Ignores the QC status: a session with only a QC prediction and no rows reports
            // false.
            return rightClassificationProperty.Value != null || leftClassificationProperty.Value != null || bothClassificationProperty.Value != null;
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private void OnSessionTestsChangeEvent(object source, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        private void OnSessionHolderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        /// <summary>
        /// Clearing first means a session without the test, or without classifications, shows empty
        /// rows and an empty status string rather than stale values.
        /// </summary>
        private void UpdateData()
        {
            leftClassificationProperty.Value = null;
            rightClassificationProperty.Value = null;
            bothClassificationProperty.Value = null;
            qcPredictionStatusProperty.Value = null;
            qcPredictionStatusStringProperty.Value = string.Empty;

            // A missing holder or principal yields null here, leaving the cleared values in place.
            var audiometryClassification = sessionHolder?.Principal?.FindTest<AudiometryClassification>(null);
            if (audiometryClassification == null)
                return;

            // The list is taken once so all three lookups read the same entries; an empty list
            // skips the rows but the QC status is still read below.
            var classifications = audiometryClassification.AmclassAudiogramClassifications?.ToList();
            if (classifications != null && classifications.Any())
            {
                leftClassificationProperty.Value = FindAmclassTableViewData(classifications, Ear.Left);
                rightClassificationProperty.Value = FindAmclassTableViewData(classifications, Ear.Right);
                // Example: a list holding only a Left entry sets LeftClassification and leaves
                // Right and Both null, so IsRightClassificationVisible is false.
                bothClassificationProperty.Value = FindAmclassTableViewData(classifications, Ear.Both);
            }

            if (audiometryClassification.AmtasQcPrediction != null)
            {
                qcPredictionStatusProperty.Value = audiometryClassification.AmtasQcPrediction.PredictionStatus;
                // Example: a status whose text is "Pass" becomes "PASS"; a null status gives an
                // empty string.
                qcPredictionStatusStringProperty.Value = qcPredictionStatusProperty.Value?.ToString().ToUpper() ?? string.Empty;
            }
        }

        private static AmclassTableViewData FindAmclassTableViewData(List<AmclassAudiogramClassification> amclassClassifications, Ear ear)
        {
            if (amclassClassifications == null)
                throw new ArgumentNullException(nameof(amclassClassifications));

            // When several entries share a side, only the first is shown; static Equals compares
            // the side values without calling a method on a possibly null EarSide.
            var classification = amclassClassifications.FirstOrDefault(x => Equals(x.EarSide, ear));
            if (classification == null) return null;
            return new AmclassTableViewData(classification);
        }

        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            sessionHolder.PropertyChanged -= OnSessionHolderChanged;
            // The provider's shared holder outlives this view model, so only the Tests handler is
            // removed from it; a holder built from dataProvider.Session is owned here and disposed
            // whole.
            if (sessionHolder == dataProvider.SessionHolder)
            {
                sessionHolder.Remove(x => x.Tests, OnSessionTestsChangeEvent);
            }
            else
            {
                sessionHolder.Dispose();
            }
        }
    }
}
