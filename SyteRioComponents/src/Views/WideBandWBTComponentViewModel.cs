namespace ValbeLia.SyteRio.Views
{
    #region

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCoreReporting.Views;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.SyteRio.Properties;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;

    #endregion

    /// <summary>
    ///     View model for wideband tympanogram graph report.
    /// </summary>
    public class WideBandWBTComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        ///     Property name for the wideband WBT ViewModel within this class
        /// </summary>
        private readonly string WideBandWBTViewModelPropertyName;

        #region Property Names Public

        /// <summary>
        ///     Property name within this class for WideBand Subtest type property
        /// </summary>
        private readonly string SubTestTypePropertyName;
        #endregion

        #region Properties Public

        /// <summary>
        ///     Subtest type
        /// </summary>
        private Property<WideBandSubTestType> subTestTypeProperty;

        /// <summary>
        ///     The wide band suite results reference
        /// </summary>
        private Property<WideBandWBTViewModel> widebandWBTViewModelProperty;

        #endregion

        #region Properties Private

        /// <summary>
        ///     The data provider
        /// </summary>
        private readonly IDataProvider dataProvider;

        /// <summary>
        ///     The configuration holder
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        /// <summary>
        ///     Property factory for simple properties
        /// </summary>
        private readonly PropertyFactory<WideBandWBTComponentViewModel> propertyFactory;

        /// <summary>
        /// Displayable holder for display reference setting
        /// </summary>
        private readonly PrincipalHolder<Option> displayReferenceHolder;

        /// <summary>
        /// Displayable holder for display norm curve setting
        /// </summary>
        private readonly PrincipalHolder<Option> displayNormcurveHolder;

        /// <summary>
        ///     List of wb WBT view models to prevent garbage collection.
        /// </summary>
        private static List<WideBandWBTViewModel> widebandWBTViewModelList;
        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="WideBandWBTComponentViewModel" /> class.
        /// </summary>
        /// <param name="configuration">The wide band graph view configuration.</param>
        /// <param name="dataProvider">The data provider</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="configuration" /> is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="dataProvider" /> is null.</exception>
        public WideBandWBTComponentViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider)
        {
            // The property names are resolved from expressions before the argument checks. This is
            // possible because GetPropertyName is static and does not depend on the arguments.
            this.WideBandWBTViewModelPropertyName = GetPropertyName(p => p.WideBandWBTViewModel);
            this.SubTestTypePropertyName = GetPropertyName(p => p.SubTestType);

            // A null configuration or data provider throws here, before any event subscription is
            // made.
            ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            // The design-time flag is kept because Dispose uses it to decide whether the
            // configuration is disposed.
            this.designMode = dataProvider.IsDesignTime;
            this.dataProvider = dataProvider;

            //configuration
            this.configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // Principal is set to the same configuration that was passed to the holder's
            // constructor.
            this.configurationHolder.Principal = configuration;
            // This is the handler that forwards SubTestType changes into this view model. Dispose
            // unsubscribes it first.
            this.configurationHolder.Principal.PropertyChanged += this.ConfigurationOnPropertyChanged;
            // Ear is derived from Layout.LinguaFranca, so a Layout change is raised as an Ear
            // change.
            this.configurationHolder.Add(p => p.Layout, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.Ear)));
            this.configurationHolder.Add(p => p.SubTestType, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));

            //display
            this.displayReferenceHolder = new PrincipalHolder<Option>(this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference);
            // DisplayReference reads IsSelected from this same option, so a selection change is
            // raised as a DisplayReference change.
            this.displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReference)));

            //list to prevent garbage collection of wb view models until disposed
            widebandWBTViewModelList = widebandWBTViewModelList ?? new List<WideBandWBTViewModel>();

            //create properties
            this.propertyFactory = new PropertyFactory<WideBandWBTComponentViewModel>(this.OnPropertyChangedEvent);

            // The initial subtest type is taken from the configuration. Changes come in later
            // through ConfigurationOnPropertyChanged.
            this.propertyFactory.CreateProperty(this.SubTestTypePropertyName, out this.subTestTypeProperty, this.configurationHolder.Principal.SubTestType);
            // This must run after widebandWBTViewModelList is assigned, because
            // CreateWideBandWBTViewModel adds the new model to that list.
            this.propertyFactory.CreateProperty(this.WideBandWBTViewModelPropertyName, out this.widebandWBTViewModelProperty, CreateWideBandWBTViewModel(configuration, dataProvider));
            // CreateWideBandWBTViewModel uses new, so this check never fails here.
            if (this.widebandWBTViewModelProperty.Value != null)
            {
                this.widebandWBTViewModelProperty.Value.SubTestType = WideBandSubTestType.WBT;
                // The graph starts visible only when the configured subtest is WBT. SubTestType on
                // the graph is always WBT, whatever the configured subtest is.
                this.widebandWBTViewModelProperty.Value.IsDisplay = this.configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.WBT);
            }
        }
        /// <summary>
        /// Gets or sets the sub test type.
        /// </summary>
        /// <value>
        /// The sub test type.
        /// </value>
        public WideBandSubTestType SubTestType
        {
            get { return this.subTestTypeProperty.Value; }
            set
            {
                // Store the value before raising the event, so listeners that read SubTestType get
                // the new value.
                this.subTestTypeProperty.Value = value;
                this.RaisePropertyChangedEvent("SubTestType");
                // This must run before ReportSubTitle is raised, because ReportSubTitle reads the
                // IsDisplay flag that DisplayTemplate sets.
                this.DisplayTemplate();
                this.RaisePropertyChangedEvent("ReportSubTitle");
            }
        }

        /// <summary>
        ///     Gets the Title of Component
        /// </summary>
        public string ReportSubTitle
        {
            get
            {
                // The header phrase appears only while the WBT graph is displayed. Otherwise the
                // subtitle is an empty string, so the section has no header.
                if (this.WideBandWBTViewModel.IsDisplay)
                {
                    return Resources.WideBandTympanogramReportHeaderPhrase;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the wide band WBT graph view model.
        /// </summary>
        /// <value>
        /// The wide band WBT graph view model.
        /// </value>
        public WideBandWBTViewModel WideBandWBTViewModel
        {
            get { return this.widebandWBTViewModelProperty.Value; }
        }

        /// <summary>
        ///     Gets the ear.
        /// </summary>
        public string Ear
        {
            get { return this.configurationHolder.Principal.Layout.LinguaFranca; }
        }

        /// <summary>
        /// Gets if the references have to be displayed.
        /// </summary>
        public bool DisplayReference
        {
            get { return this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference.IsSelected; }
        }
        /// <summary>
        ///     Called when [resize ended].
        /// </summary>
        /// <param name="newSize">The new size.</param>
        public override void OnResizeEnded(Size newSize)
        {
            base.OnResizeEnded(newSize);
        }

        #region Private Methods

        /// <summary>
        ///     Configuration Property Change Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyChangedEventArgs"></param>
        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            WideBandGraphConfiguration wideBandConfiguration = sender as WideBandGraphConfiguration;
            // Only SubTestType changes from a WideBandGraphConfiguration sender are handled.
            // Changes to other properties and other senders are ignored.
            if ((wideBandConfiguration != null) && (propertyChangedEventArgs.PropertyName.Equals("SubTestType")))
            {
                this.configurationHolder.Principal.SubTestType = wideBandConfiguration.SubTestType;
                // This goes through the SubTestType setter, so the notifications and the IsDisplay
                // update run as well.
                this.SubTestType = wideBandConfiguration.SubTestType;
            }
        }

        /// <summary>
        ///     Display Template.
        /// </summary>
        private void DisplayTemplate()
        {
            // IsDisplay follows the configuration's subtest type, not the stored property. It is
            // true only when that type is WBT.
            this.WideBandWBTViewModel.IsDisplay = this.configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.WBT);
        }


        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<WideBandWBTComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<WideBandWBTComponentViewModel>(propertyExpression);
        }


        /// <summary>
        ///     Creates the wide band WBT view model.
        /// </summary>
        /// <param name="configuration">The wide band graph view configuration.</param>
        /// <param name="dataProvider">The data provider.</param>
        /// <returns></returns>
        private static WideBandWBTViewModel CreateWideBandWBTViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider)
        {
            WideBandWBTViewModel widebandWBTViewModel = new WideBandWBTViewModel(configuration, dataProvider, WideBandSubTestType.WBT);
            // The list keeps a reference to every created model until its component's Dispose
            // takes it out.
            widebandWBTViewModelList.Add(widebandWBTViewModel);
            return widebandWBTViewModel;
        }

        /// <summary>
        ///     Disposes this instance and all associated resources.
        /// </summary>
        public override void Dispose()
        {
            #region remove event handler
            // Handlers are detached before anything is disposed, so no change notification reaches
            // a half-disposed instance.
            this.configurationHolder.Principal.PropertyChanged -= this.ConfigurationOnPropertyChanged;
            this.configurationHolder?.Remove(p => p.Layout, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.Ear)));
            this.configurationHolder?.Remove(p => p.SubTestType, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));
            this.displayReferenceHolder?.Remove(p => p.IsSelected, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReference)));
            #endregion
            // Only the model this instance created is taken out of the shared static list; it is
            // disposed below together with the property value.
            widebandWBTViewModelList.Remove(this.widebandWBTViewModelProperty.Value);

            // Outside design time the configuration passed to the constructor is disposed together
            // with this component. In design mode it is left undisposed.
            if (!this.designMode)
            {
                this.configurationHolder?.Principal?.Dispose();
            }

            this.configurationHolder?.Dispose();
            this.displayReferenceHolder?.Dispose();
            this.widebandWBTViewModelProperty.Value?.Dispose();
            // The property factory and the base class are disposed last, after every object that
            // raises events through them.
            this.propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion

        #region Private Methods Public

        /// <summary>
        /// Configurations the on property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Configuration_OnPropertyChanged(object sender, PropertyChangedEventArgs args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.Ear));

        /// <summary>
        /// Configurations the on property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ConfigurationNotifySubtestType_OnPropertyChanged(object sender, PropertyChangedEventArgs args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType));

        /// <summary>
        /// Configurations the on property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Display_OnPropertyChanged(object sender, PropertyChangedEventArgs args) => this.RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReference));
        #endregion
    }
}
