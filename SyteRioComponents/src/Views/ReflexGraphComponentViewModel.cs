/*
 * Presents reflex growth graphs as a report component whose graph list, growth report data and
 * layout are change-notifying properties made by a PropertyFactory that reports through
 * OnPropertyChangedEvent. The constructor wraps the configuration in a PrincipalHolder and
 * subscribes to its property changes, so a new GraphLayout on the configuration is pushed into
 * ReflexGraphLayout. Setting ReflexGraphLayout also recomputes ReflexGraphLayoutValue, a digit
 * string produced by SetGraphLayoutValue. Resize notices are forwarded to the graph list. Dispose
 * releases the holder and the property factory before the base component.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth;
using String = System.String;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyteRio.Views
{
    public class ReflexGraphComponentViewModel : ReportComponentViewModel
    {
        private readonly PrincipalHolder<ReflexGraphConfiguration> configurationHolder;
        /// <summary>
        /// Property names are computed once per type from lambda expressions and are used as the
        /// names passed to CreateProperty.
        /// </summary>
        private static readonly string VariableGraphListViewModelPropertyName = GetPropertyName(p => p.VariableGraphListViewModel);
        private static readonly string GrowthDataViewModelRptPropertyName = GetPropertyName(p => p.GrowthDataViewModelRpt);
        private static readonly string ReflexGraphLayoutPropertyName = GetPropertyName(p => p.ReflexGraphLayout);
        private static readonly string ReflexGraphLayoutValuePropertyName = GetPropertyName(p => p.ReflexGraphLayoutValue);
        private readonly PropertyFactory<ReflexGraphComponentViewModel> propertyFactory;
        private readonly Property<VariableGraphListViewModel> variableGraphListViewModelProperty;
        private readonly Property<GrowthDataViewModelRpt> growthDataViewModelRptProperty;
        private readonly Property<GraphLayout> reflexGraphLayoutProperty;
        private readonly Property<string> reflexGraphLayoutValueProperty;
        /// <summary>
        /// Carries only the Layout copied from the configuration and is passed to the growth report
        /// view model.
        /// </summary>
        private ReflexChartConfiguration reflexChartConfiguration;

        public ReflexGraphComponentViewModel(ReflexGraphConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode)
        {
            configurationHolder = new PrincipalHolder<ReflexGraphConfiguration>(configuration);
            // Keeps ReflexGraphLayout in step with later GraphLayout changes on the held
            // configuration.
            configurationHolder.PrincipalsPropertiesChanged += ConfigurationHolder_PrincipalsPropertiesChanged;

            this.designMode = designMode;

            propertyFactory = new PropertyFactory<ReflexGraphComponentViewModel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(VariableGraphListViewModelPropertyName, out variableGraphListViewModelProperty, new VariableGraphListViewModel(configuration, dataProvider, GraphMode.Growth, size, designMode));

            reflexChartConfiguration = new ReflexChartConfiguration { Layout = configuration.Layout};
            propertyFactory.CreateProperty(GrowthDataViewModelRptPropertyName, out growthDataViewModelRptProperty, new GrowthDataViewModelRpt(configuration, reflexChartConfiguration, dataProvider, 0, designMode));
            // The layout property starts from configuration.GraphLayout directly, without running
            // the ReflexGraphLayout setter, so the digit value is not yet set.
            propertyFactory.CreateProperty(ReflexGraphLayoutPropertyName, out reflexGraphLayoutProperty, configuration.GraphLayout);

            // Created with no initial value; it is filled in below.
            propertyFactory.CreateProperty(ReflexGraphLayoutValuePropertyName, out reflexGraphLayoutValueProperty);

            // A missing layout falls back to OneByOne through the setter, which also fills in
            // ReflexGraphLayoutValue.
            if (reflexGraphLayoutProperty.Value == null)
            {
                ReflexGraphLayout = GraphLayout.OneByOne;
            }

            // Runs for the non-null case too, where the setter was never called; after a null
            // start it repeats the setter's result, "1".
            SetGraphLayoutValue();
        }

        private void ConfigurationHolder_PrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // The as cast yields null for any other sender type, so the check below ignores those
            // events.
            ReflexGraphConfiguration reflexGraphConfiguration = sender as ReflexGraphConfiguration;
            // The change is applied only if the sender is a ReflexGraphConfiguration and the event
            // name matches the GraphLayout property name.
            if (Equals(e.PropertyName, nameof(ReflexGraphConfiguration.GraphLayout)) && reflexGraphConfiguration != null)
            {
                ReflexGraphLayout = reflexGraphConfiguration.GraphLayout;
            }
        }

        public VariableGraphListViewModel VariableGraphListViewModel
        {
            get
            {
                return variableGraphListViewModelProperty.Value;
            }
            set
            {
                variableGraphListViewModelProperty.Value = value;
            }
        }

        public GrowthDataViewModelRpt GrowthDataViewModelRpt
        {
            get
            {
                return growthDataViewModelRptProperty.Value;
            }
            set
            {
                growthDataViewModelRptProperty.Value = value;
            }
        }

        public GraphLayout ReflexGraphLayout
        {
            get
            {
                return reflexGraphLayoutProperty.Value;
            }
            set
            {
                reflexGraphLayoutProperty.Value = value;
                // The cast requires a non-null layout, since reading LinguaFranca on null throws.
                // The LinguaFranca text is overwritten by the next line, so the value left behind
                // is always the digit string.
                ReflexGraphLayoutValue = ((Enumeration<GraphLayout>)reflexGraphLayoutProperty.Value).LinguaFranca;
                SetGraphLayoutValue();
            }
        }

        public String ReflexGraphLayoutValue
        {
            get
            {
                return reflexGraphLayoutValueProperty.Value;
            }
            set
            {
                reflexGraphLayoutValueProperty.Value = value;
            }
        }

        /// <summary>
        /// Maps the current layout to a digit string by checking six GraphLayout values in order.
        /// For example, TwoByTwo gives "4" and FourByTwo gives "6". Any other value, including
        /// null, falls through to "1", the same as OneByOne.
        /// </summary>
        private void SetGraphLayoutValue()
        {
            if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.OneByOne))
            {
                ReflexGraphLayoutValue = "1";
            }
            else if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.OneByTwo))
            {
                ReflexGraphLayoutValue = "2";
            }
            else if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.TwoByOne))
            {
                ReflexGraphLayoutValue = "3";
            }
            else if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.TwoByTwo))
            {
                ReflexGraphLayoutValue = "4";
            }
            else if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.FourByOne))
            {
                ReflexGraphLayoutValue = "5";
            }
            else if (Equals(reflexGraphLayoutProperty.Value, GraphLayout.FourByTwo))
            {
                ReflexGraphLayoutValue = "6";
            }
            else
            {
                ReflexGraphLayoutValue = "1";
            }
        }

        /// <summary>
        /// Called when GraphComponent resizes - this lets graph rendering catch up to new size
        /// </summary>
        public override void OnResizeEnded(Size newSize)
        {
            // No null check here, so the graph list must still be set when a resize ends.
            VariableGraphListViewModel.OnResizeEnded(newSize);
        }

        /// <summary>
        /// Accepts only expressions over this type, so the static fields above resolve names of
        /// this class's properties through TypeUtil.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<ReflexGraphComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Dispose()
        {
            // The holder is released before the property factory that created the child view model
            // properties.
            configurationHolder?.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
