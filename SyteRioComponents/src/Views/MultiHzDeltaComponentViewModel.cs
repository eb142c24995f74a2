using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    /// The Delta V vs V graph that goes out on a report.
    /// </summary>
    public class MultiHzDeltaComponentViewModel : ReportComponentViewModel
    {
        #region Fields
        private readonly PrincipalHolder<MultiHzDeltaGraphConfiguration> configurationHolder;
        private readonly PropertyFactory<MultiHzDeltaComponentViewModel> propertyFactory;
        private readonly PrincipalHolder<Option> displayReferenceHolder;
        private readonly string DeltaViewModelPropertyName = GetPropertyName(p => p.DeltaViewModel);
        private readonly Property<MultiHzReportDeltaViewModel> deltaViewModelProperty;
        private readonly string SubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
        private Property<MultiHzSubTestType> subTestTypeProperty;
        private readonly IDataProvider dataProvider;
        #endregion


        #region Constructors
        /// <summary>
        /// Creates a new instance based on the given graph configuration
        /// </summary>
        /// <param name="configuration">Graph configuration</param>
        /// <param name="dataProvider">Instance of <see cref="IDataProvider"/> that supplies the data</param>
        public MultiHzDeltaComponentViewModel(MultiHzDeltaGraphConfiguration configuration, IDataProvider dataProvider, Size size)
        {
            // Verify the configuration is assigned
            ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            designMode = dataProvider.IsDesignTime;
            this.dataProvider = dataProvider;

            // Assigns the configuration to the holder
            configurationHolder = new PrincipalHolder<MultiHzDeltaGraphConfiguration>(configuration);
            // SubTestType changes arrive by two routes: this raw handler, which also updates the
            // Delta view model, and the holder subscription below, which only raises the event.
            configurationHolder.Principal.PropertyChanged += ConfigurationOnPropertyChanged;

            // Assign an event to get notification of specific changes to the configuration so "linked" properties can be set.
            configurationHolder.Add((p => p.Layout),
                (sender, args) => { RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)); });

            configurationHolder.Add((p => p.SubTestType),
                (sender, args) => { RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)); });

            // The holder tracks the DeltaReference option as it was at construction and raises
            // DisplayReference when that option is selected or cleared.
            displayReferenceHolder = new PrincipalHolder<Option>(configurationHolder.Principal.DeltaGraphOptions.DeltaReference);

            displayReferenceHolder.Add((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));

            // Creates a property factory that's used to raise events when changes happen to any of the properties in the factory
            propertyFactory = new PropertyFactory<MultiHzDeltaComponentViewModel>(OnPropertyChangedEvent);

            // The starting value is copied from the configuration. After that it changes only
            // through the setter.
            propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty, configurationHolder.Principal.SubTestType);

            // Creates a view model for the containing the Delta V vs V graph            
            propertyFactory.CreateProperty(DeltaViewModelPropertyName, out deltaViewModelProperty,
                CreateDeltaViewModel(configuration, dataProvider));

            // The created view model is always tagged as Delta. It is shown at first only when the
            // configured subtest is Delta.
            if (deltaViewModelProperty.Value != null)
            {
                deltaViewModelProperty.Value.SubTestType = MultiHzSubTestType.Delta;
                deltaViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Delta);
            }
        }

        #endregion

        #region Properties
        public MultiHzSubTestType SubTestType
        {
            get { return subTestTypeProperty.Value; }
            // The setter raises SubTestType itself as well as through the property, and it turns
            // the Delta graph on for any value. Unlike the constructor, it does not compare the
            // value with Delta.
            set
            {
                subTestTypeProperty.Value = value; 
                RaisePropertyChangedEvent("SubTestType");
                this.DeltaViewModel.IsDisplay = true;
            }
        }

        /// <summary>
        /// Returns the header text of the ear being displayed
        /// </summary>
        public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

        /// <summary>
        /// Whether to display the reference curve or not
        /// </summary>
        public bool DisplayReference => configurationHolder.Principal.DeltaGraphOptions.DeltaReference.IsSelected;

        /// <summary>
        /// Returns view model for the Delta V vs V graph
        /// </summary>
        public MultiHzReportDeltaViewModel DeltaViewModel
        {
            get { return deltaViewModelProperty.Value; }
        }

        #endregion

        #region Methods


        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var configuration = sender as MultiHzDeltaGraphConfiguration;
            // Only SubTestType changes coming from a MultiHzDeltaGraphConfiguration are handled.
            // Any other sender or property name is ignored.
            if (configuration != null && propertyChangedEventArgs.PropertyName.Equals("SubTestType"))
            {
                // The value is copied into the held configuration before the setter raises
                // notifications, so readers of either one see the same subtest.
                this.configurationHolder.Principal.SubTestType = configuration.SubTestType;
                this.SubTestType = configuration.SubTestType;
            }
        }

        /// <summary>
        /// Captures the name of the property from the given lambda expression.
        /// </summary>
        /// <param name="propertyExpression">Expression that returns the property</param>
        /// <returns>Property name</returns>
        private static string GetPropertyName(Expression<Func<MultiHzDeltaComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Private helper method that creates a new view model for a Delta graph based on the given configuration
        /// </summary>
        /// <param name="configuration">Graph configuration that specifies how the chart should be displayed</param>
        /// <returns>Delta view model</returns>
        private static MultiHzReportDeltaViewModel CreateDeltaViewModel(MultiHzDeltaGraphConfiguration configuration, IDataProvider dataProvider)
        {
            return new MultiHzReportDeltaViewModel(configuration,  dataProvider);
        }

        public override void Dispose()
        {
            // The raw handler is detached first, so a late SubTestType change cannot reach a view
            // model that is being disposed.
            configurationHolder.Principal.PropertyChanged -= ConfigurationOnPropertyChanged;
            configurationHolder.Remove((p => p.Layout),
                (sender, args) => { RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)); });

            configurationHolder.Remove((p => p.SubTestType),
                (sender, args) => { RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)); });

            displayReferenceHolder.Remove((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));


            // Outside design mode the configuration is owned here and disposed with the component.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }
            configurationHolder?.Dispose();
            displayReferenceHolder.Dispose();

            // The Delta view model is disposed before the property factory that holds it.
            deltaViewModelProperty.Value?.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion
    }
}
