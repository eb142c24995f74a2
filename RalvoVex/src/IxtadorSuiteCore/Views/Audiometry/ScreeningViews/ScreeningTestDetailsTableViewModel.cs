/*
 * Shows the screening level and the pass criterion of the screening recorded in the current
 * session's audiometry classification test. The constructor wraps the provider's session in a
 * PrincipalHolder, subscribes to Tests and holder changes, creates two int properties, and fills
 * them once. Each notification copies both numbers again, and Dispose removes the subscriptions.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews
{
    public class ScreeningTestDetailsTableViewModel : ViewModel
    {

        /// <summary>
        /// Backs the ScreeningIntensity getter, even though the field is named for the screening
        /// level.
        /// </summary>
        private readonly Property<int> screeningLevelProperty;
        private readonly Property<int> passCriterionProperty;

        private readonly IDataProvider dataProvider;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PropertyFactory<ScreeningTestDetailsTableViewModel> propertyFactory;
        /// <summary>
        /// The name comes from the ScreeningIntensity getter expression, so change notifications
        /// for screeningLevelProperty carry that name rather than the field's.
        /// </summary>
        public static string ScreeningLevelPropertyName = GetPropertyName(p => p.ScreeningIntensity);
        public static string PassCriterionPropertyName = GetPropertyName(p => p.PassCriterion);
        public ScreeningTestDetailsTableViewModel(IDataProvider dataProvider)
        {
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            sessionHolder = new PrincipalHolder<Session>(dataProvider.Session);
            sessionHolder.Add(s => s.Tests, OnSessionTestsChangedEvent);
            sessionHolder.PropertyChanged += OnSessionHolderChanged;
            propertyFactory = new PropertyFactory<ScreeningTestDetailsTableViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ScreeningLevelPropertyName, out screeningLevelProperty);
            propertyFactory.CreateProperty(PassCriterionPropertyName, out passCriterionProperty);
            // UpdateData must come after both CreateProperty calls, since it assigns to the
            // properties they set up.
            UpdateData();
        }

        public int ScreeningIntensity => screeningLevelProperty.Value;

        public int PassCriterion => passCriterionProperty.Value;

        private static string GetPropertyName(Expression<Func<ScreeningTestDetailsTableViewModel, object>> propertyExpression)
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

            // The predicate asks for a test whose AmtasScreening is set, and the two reads below
            // rely on that without a further null check.
            var audiometryClassification = sessionHolder.Principal.FindTest<AudiometryClassification>(t => t.AmtasScreening != null);
            if (audiometryClassification == null) {
                return;
            }
            // With no such test, the method has already returned, so both numbers keep whatever
            // values they held before.
            screeningLevelProperty.Value = audiometryClassification.AmtasScreening.ScreeningLevel;
            passCriterionProperty.Value = audiometryClassification.AmtasScreening.PassCriterion;
        }

        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            // The shared SessionHolder only loses this instance's Tests handler, while a holder
            // created for this instance is disposed.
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
