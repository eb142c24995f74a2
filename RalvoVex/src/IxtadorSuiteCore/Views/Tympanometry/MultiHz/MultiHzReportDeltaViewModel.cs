/*
 * Builds the delta section of a multi-frequency tympanometry report from one shared
 * MultiHzDeltaGraphConfiguration. It holds two chart view models, one labelled in mmho and one in
 * degrees, plus a detail view model. UpdateData takes the session from the IDataProvider, looks up
 * the MultiHzTympanometry test whose ear equals the configuration's Layout, and hands it to those
 * three child views. Changes on the configuration drive the rest. A Layout change refills the data
 * and raises Ear notifications for the children, the three delta options' IsSelected flags raise
 * DisplayGraph, DisplayGraph2 and DisplayTympDetail, and IsDisplay follows the sub-test type.
 * Dispose removes the subscriptions and disposes the holders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.MultiHz;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz
{
    public class MultiHzReportDeltaViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Property names used with the property factory and in change events, resolved from a
        /// lambda over the property rather than written as string literals.
        /// </summary>
        public static string DeltaChartViewModelPropertyName =
            GetPropertyName((MultiHzReportDeltaViewModel p) => p.DeltaChartViewModel);

        public static string DeltaChartViewModelPropertyName2 =
            GetPropertyName((MultiHzReportDeltaViewModel p) => p.DeltaChartViewModel2);

        public static string DeltaDetailViewModelPropertyName =
            GetPropertyName((MultiHzReportDeltaViewModel p) => p.DeltaDetailViewModel);

        private readonly string MultiHzSubTestTypePropertyName =
            GetPropertyName((MultiHzReportDeltaViewModel p) => p.SubTestType);

        private readonly string IsDisplayPropertyName =
            GetPropertyName((MultiHzReportDeltaViewModel p) => p.IsDisplay);

        private readonly IDataProvider dataProvider;

        /// <summary>
        /// Wraps the configuration so callbacks can be attached per property; its Principal is the
        /// configuration object that the handlers below subscribe to.
        /// </summary>
        private readonly PrincipalHolder<MultiHzDeltaGraphConfiguration> configurationHolder;
        private readonly Property<MultiHzDeltaChartViewModel> deltaChartViewModelProperty;
        private readonly Property<MultiHzDeltaChartViewModel> deltaChartViewModelProperty2;

        private readonly Property<MultiHzDeltaDetailViewModel> deltaDetailViewModelProperty;

        private readonly PropertyFactory<MultiHzReportDeltaViewModel> propertyFactory;

        /// <summary>
        /// Keeps the three option holders made in the constructor so Dispose can release them.
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;

        private Property<MultiHzSubTestType> multiHzSubTestTypeProperty;
        private Property<bool> isDisplayProperty;

        public MultiHzReportDeltaViewModel(MultiHzDeltaGraphConfiguration configuration,
                                   IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            configurationHolder = new PrincipalHolder<MultiHzDeltaGraphConfiguration>(configuration);
            // When Layout changes, raises notifications for the Ear path of the first chart and of
            // the detail view so bindings on those paths re-read them.
            configurationHolder.Add(p => p.Layout,
                (c, d) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName((MultiHzReportDeltaViewModel x) =>
                      x.DeltaChartViewModel.Ear));
                    RaisePropertyChangedEvent(GetPropertyName((MultiHzReportDeltaViewModel x) =>
                      x.DeltaDetailViewModel.Ear));
                });

            // OnPrincipalsPropertiesChanged acts only when the sender is a
            // MultiHzTympanometryGraphConfiguration and the changed property is named Layout.
            configurationHolder.Principal.PropertyChanged += OnPrincipalsPropertiesChanged;

            // Each of the three option holders watches one IsSelected flag in DeltaGraphOptions
            // and raises the Display property that reads that same flag; for example, unticking
            // DeltaGraphDegrees raises DisplayGraph2, which then returns false.
            var principalHolder = new PrincipalHolder<Option>(
                          configurationHolder.Principal.DeltaGraphOptions.DeltaGraph);
            principalHolder.Add(p => p.IsSelected,
                (sender, args) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName((MultiHzReportDeltaViewModel x) =>
                      x.DisplayGraph));
                });

            var principalHolder2 = new PrincipalHolder<Option>(
                         configurationHolder.Principal.DeltaGraphOptions.DeltaGraphDegrees);
            principalHolder2.Add(p => p.IsSelected,
                (sender, args) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName((MultiHzReportDeltaViewModel x) =>
                      x.DisplayGraph2));
                });

            var principalHolder3 = new PrincipalHolder<Option>(
                         configurationHolder.Principal.DeltaGraphOptions.DeltaInformation);
            principalHolder3.Add(p => p.IsSelected,
                (sender, args) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName((MultiHzReportDeltaViewModel x) =>
                      x.DisplayTympDetail));
                });

            optionHolders = new List<PrincipalHolder<Option>> { principalHolder, principalHolder2, principalHolder3 };

            // Properties created here report their changes through OnPropertyChangedEvent; the
            // factory itself is disposed in Dispose.
            propertyFactory = new PropertyFactory<MultiHzReportDeltaViewModel>(OnPropertyChangedEvent);
            // SubTestType starts as Delta, which UpdateData requires before it fills any view;
            // IsDisplay is given no initial value here.
            propertyFactory.CreateProperty(MultiHzSubTestTypePropertyName, out multiHzSubTestTypeProperty, MultiHzSubTestType.Delta);
            propertyFactory.CreateProperty(IsDisplayPropertyName, out isDisplayProperty);
            // Both charts are built from the same configuration with font size 8 and differ only
            // in the axis labels set below and the flag passed to their UpdateData.
            propertyFactory.CreateProperty(DeltaChartViewModelPropertyName,
                out deltaChartViewModelProperty,
                new MultiHzDeltaChartViewModel(configuration) {FontSize = 8});

            propertyFactory.CreateProperty(DeltaChartViewModelPropertyName2,
                out deltaChartViewModelProperty2,
                new MultiHzDeltaChartViewModel(configuration) { FontSize = 8 });


            // The detail view gets the data provider and the Layout as it stands at construction
            // time.
            propertyFactory.CreateProperty(DeltaDetailViewModelPropertyName,
                out deltaDetailViewModelProperty,
                new MultiHzDeltaDetailViewModel(configuration,
                                                  dataProvider,
                                                  configurationHolder.Principal.Layout)
                      { FontSize = 8 });

            deltaChartViewModelProperty.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
            deltaChartViewModelProperty2.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;

            deltaChartViewModelProperty.Value.YAxisLabel = Resources.MmhoPhrase;
            deltaChartViewModelProperty2.Value.YAxisLabel = Resources.DegreesPhrase;
            // Fills the views once from the current session before the layout handler is attached.
            UpdateData(dataProvider.Session);
            // Subscribed after the charts and the detail panel, so they take a new Layout as their
            // ear before they are refilled for it.
            configurationHolder.Principal.PropertyChanged += OnLayoutChanged;
        }

        public MultiHzSubTestType SubTestType
        {
            get { return multiHzSubTestTypeProperty.Value; }
            set { multiHzSubTestTypeProperty.Value = value; }
        }

        public MultiHzDeltaChartViewModel DeltaChartViewModel => deltaChartViewModelProperty.Value;
        public MultiHzDeltaChartViewModel DeltaChartViewModel2 => deltaChartViewModelProperty2.Value;

        public MultiHzDeltaDetailViewModel DeltaDetailViewModel => deltaDetailViewModelProperty.Value;

        public bool DisplayGraph => configurationHolder.Principal.DeltaGraphOptions.DeltaGraph.IsSelected;
        public bool DisplayGraph2 => configurationHolder.Principal.DeltaGraphOptions.DeltaGraphDegrees.IsSelected;
        public bool DisplayTympDetail => configurationHolder.Principal.DeltaGraphOptions.DeltaInformation.IsSelected;

        public bool IsDisplay
        {
            get { return isDisplayProperty.Value; }
            set { isDisplayProperty.Value = value; }
        }

        private static string GetPropertyName(Expression<Func<MultiHzReportDeltaViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Labels are reset first, then the test for the current ear is looked up. With no test,
        /// all three views are cleared. With a test while SubTestType is Delta and its Delta is
        /// non-null, they are filled. With a test in any other case, the views keep the data they
        /// already held.
        /// </summary>
        private void UpdateData(Session session)
        {
            deltaChartViewModelProperty.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
            deltaChartViewModelProperty2.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;

            var multiTymp = FindMultiHzTympanometryTest(session);
            if (multiTymp != null)
            {
                var delta = multiTymp.Delta;
                if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.Delta) && delta != null)
                {
                    deltaChartViewModelProperty.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
                    deltaChartViewModelProperty.Value.YAxisLabel = Resources.MmhoPhrase;
                    // The same test and AdmittanceStatus go to both charts, with true for the mmho
                    // chart and false for the degrees chart.
                    deltaChartViewModelProperty.Value.UpdateData(multiTymp, delta.AdmittanceStatus, true);
                    deltaChartViewModelProperty2.Value.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
                    deltaChartViewModelProperty2.Value.YAxisLabel = Resources.DegreesPhrase;
                    deltaChartViewModelProperty2.Value.UpdateData(multiTymp, delta.AdmittanceStatus, false);
                    deltaDetailViewModelProperty.Value.UpdateData(multiTymp);
                }
            }
            else
            {
                // Clearing passes null as the test, with AdmittanceStatus.B as the status
                // argument.
                deltaChartViewModelProperty.Value.UpdateData(null, AdmittanceStatus.B, true);
                deltaChartViewModelProperty2.Value.UpdateData(null, AdmittanceStatus.B, false);
                deltaDetailViewModelProperty.Value.UpdateData(null);
            }
        }

        private MultiHzTympanometry FindMultiHzTympanometryTest(Session session)
        {
            // The test's Ear is compared to the configuration's Layout with object.Equals, so only
            // an equal value of a matching type counts; UpdateData treats a null result as no test
            // for that ear.
            return session.FindTest<MultiHzTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
        }

        private void OnLayoutChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters on the configuration's Layout property name constant; every other property
            // change is ignored.
            if (Equals(e.PropertyName, MultiHzDeltaGraphConfiguration.DeltaGraphLayoutPropertyName))
                UpdateData(dataProvider.Session);
        }

        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = sender as MultiHzTympanometryGraphConfiguration;
            // Any other sender type or property name returns here, so IsDisplay is only recomputed
            // on a Layout change.
            if (config == null || !Equals(e.PropertyName, "Layout"))
                return;
            // IsDisplay becomes true when the configuration's sub-test type equals this view's,
            // which starts as Delta; the setter goes through the property, and the event is then
            // raised once more by name.
            IsDisplay = config.SubTestType.Equals(SubTestType);
            RaisePropertyChangedEvent(IsDisplayPropertyName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Both handlers were attached to the configuration directly rather than through the
            // holder, so they are removed here by hand.
            propertyFactory?.Dispose();
            if (configurationHolder?.Principal != null)
            {
                configurationHolder.Principal.PropertyChanged -= OnPrincipalsPropertiesChanged;
                configurationHolder.Principal.PropertyChanged -= OnLayoutChanged;
            }

            configurationHolder?.Dispose();
            // Clearing the list makes a second call to Dispose skip the option holders.
            optionHolders.ForEach(o => o.Dispose());
            optionHolders.Clear();
        }

        #endregion
    }
}
