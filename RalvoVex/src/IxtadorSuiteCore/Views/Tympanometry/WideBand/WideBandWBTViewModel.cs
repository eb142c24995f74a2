/*
 * Shows one ear's wideband tympanometry result for a given subtest type. It wraps a shared graph
 * configuration, builds a chart view model and a detail view model, and sets three legend entries
 * from the test found in the data provider's session. The constructor hooks handlers onto the
 * configuration and its two display options, creates every bindable property through the property
 * factory, and then loads data once. When the configuration's Layout (the ear) changes, it
 * recomputes IsDisplay, reloads the test for that ear and passes it to both child view models.
 * Dispose removes the handlers and disposes the holders and the factory.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Media;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;
    using ValbeLia.IxtadorSuiteCore.Views.WideBand;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// Implements IDisposable because it subscribes to events on configuration objects it does not
    /// create, so owners call Dispose to remove those subscriptions.
    /// </summary>
    public class WideBandWBTViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The names are resolved once from lambda expressions, so change notifications use the
        /// same strings that bindings look up.
        /// </summary>
        public static String WBTChartViewModelPropertyName = GetPropertyName(p => p.WBTChartViewModel);
        public static String WideBandDetailViewModelPropertyName = GetPropertyName(p => p.WideBandDetailViewModel);

        public static readonly String WBTLegendVisibilityPropertyName = GetPropertyName(x => x.WBTLegendVisibility);
        public static readonly String SFLegendVisibilityPropertyName = GetPropertyName(x => x.SFLegendVisibility);
        public static readonly String CAVGLegendVisibilityPropertyName = GetPropertyName(x => x.CAVGLegendVisibility);
        public static readonly String SFLegendLabelPropertyName = GetPropertyName(x => x.SFLegendLabel);

        /// <summary>
        /// These names are computed at the start of the constructor, before the property factory
        /// uses them as keys.
        /// </summary>
        private readonly String WideBandSubTestTypePropertyName;
        private readonly String IsDisplayPropertyName;
        private readonly IDataProvider dataProvider;
        /// <summary>
        /// Wraps the configuration passed in; its Principal's Layout selects which ear's test is
        /// shown, and its WideBandGraphOptions back DisplayGraph and DisplayTympDetail.
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;
        private readonly Property<WideBandSubTestType> widebandSubTestTypeProperty;
        private readonly Property<Boolean> isDisplayProperty;
        private readonly Property<WideBandWBTChartViewModel> wbtChartViewModelProperty;
        private readonly Property<Visibility> wbtLegendVisibilityProperty;
        private readonly Property<Visibility> sfLegendVisibilityProperty;
        private readonly Property<Visibility> cavgLegendVisibilityProperty;
        private readonly Property<String> sfLegendLabelProperty;
        private readonly Property<WideBandDetailViewModel> widebandDetailViewModelProperty;
        private readonly PropertyFactory<WideBandWBTViewModel> propertyFactory;
        private readonly PrincipalHolder<WideBandTympanometry> widebandTympanometryHolder;
        /// <summary>
        /// Groups both option holders; Dispose disposes each holder directly and then empties this
        /// list.
        /// </summary>
        private readonly System.Collections.Generic.List<PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option>> optionHolders;
        private PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option> displayGraphHolder;
        private PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option> displayDetailHolder;

        public WideBandWBTViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider, WideBandSubTestType subTestType)
        {
            this.WideBandSubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
            this.IsDisplayPropertyName = GetPropertyName(p => p.IsDisplay);

            this.dataProvider = dataProvider;
            this.configurationHolder =
                new PrincipalHolder<WideBandGraphConfiguration>(configuration);

            // On a Layout change, the Ear values of both child view models are announced, so views
            // bound through WBTChartViewModel.Ear or WideBandDetailViewModel.Ear refresh.
            this.configurationHolder.Add(
                p => p.Layout,
                new System.ComponentModel.PropertyChangedEventHandler(
                    (c, d) =>
                    {
                        RaisePropertyChangedEvent(
                            GetPropertyName(x => x.WBTChartViewModel.Ear));
                        RaisePropertyChangedEvent(
                            GetPropertyName(x => x.WideBandDetailViewModel.Ear));
                    }));
            // This subscription does the actual reload for a new ear, in
            // OnPrincipalsPropertiesChanged.
            this.configurationHolder.PrincipalsPropertiesChanged += this.OnPrincipalsPropertiesChanged;

            // Each display option is wrapped in a holder and also subscribed to directly, so a
            // change on the option is raised again as a DisplayGraph or DisplayTympDetail
            // notification.
            this.displayGraphHolder =
                new PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option>(this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph);
            this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged += this.WideBandTympanometryGraph_PropertyChanged;

            this.displayDetailHolder =
                new PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option>(this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation);
            this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged += this.WideBandTympInformation_PropertyChanged;

            // Create a collection of our option holders.
            this.optionHolders =
                new System.Collections.Generic.List<PrincipalHolder<ValbeLia.IxtadorCore.Framework.Option>>
                    {
                        this.displayGraphHolder,
                        this.displayDetailHolder
                    };

            // All properties must exist before UpdateData runs at the end of the constructor,
            // because it reads the chart and detail values and sets the legend properties; the
            // factory reports changes through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<WideBandWBTViewModel>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(this.WideBandSubTestTypePropertyName, out this.widebandSubTestTypeProperty, subTestType);
            this.propertyFactory.CreateProperty(this.IsDisplayPropertyName, out this.isDisplayProperty);
            this.propertyFactory.CreateProperty(
                WBTChartViewModelPropertyName,
                out this.wbtChartViewModelProperty,
                new WideBandWBTChartViewModel(configuration)
                    {
                        FontSize = 9
                    });
            // The detail view model receives the Layout in effect at construction time, along with
            // the data provider.
            this.propertyFactory.CreateProperty(
                WideBandDetailViewModelPropertyName,
                out this.widebandDetailViewModelProperty,
                new WideBandDetailViewModel(configuration, dataProvider, configurationHolder.Principal.Layout));

            // Every legend entry starts hidden and the SF label starts as "SF", until UpdateData
            // finds matching curves.
            this.propertyFactory.CreateProperty(
                WBTLegendVisibilityPropertyName,
                out wbtLegendVisibilityProperty,
                Visibility.Collapsed);
            this.propertyFactory.CreateProperty(
                SFLegendVisibilityPropertyName,
                out sfLegendVisibilityProperty,
                Visibility.Collapsed);
            this.propertyFactory.CreateProperty(
                CAVGLegendVisibilityPropertyName,
                out cavgLegendVisibilityProperty,
                Visibility.Collapsed);
            this.propertyFactory.CreateProperty(
                SFLegendLabelPropertyName,
                out sfLegendLabelProperty,
                "SF");
            // The first load uses the current session and the current Layout.
            this.UpdateData(this.dataProvider.Session);
        }

        /// <summary>
        /// A plain auto-property with no change notification, so OnPrincipalsPropertiesChanged
        /// raises the EarBrush change itself after UpdateData. It keeps its earlier value when no
        /// test is found or when Layout is neither Left nor Right.
        /// </summary>
        public Brush EarBrush { get; set; }

        public WideBandSubTestType SubTestType
        {
            get { return this.widebandSubTestTypeProperty.Value; }
            set { this.widebandSubTestTypeProperty.Value = value; }
        }

        public WideBandWBTChartViewModel WBTChartViewModel
        {
            get { return this.wbtChartViewModelProperty.Value; }
        }

        public WideBandDetailViewModel WideBandDetailViewModel
        {
            get { return this.widebandDetailViewModelProperty.Value; }
        }
        /// <summary>
        /// Has no backing field: reads and writes go straight to the option's IsSelected, so every
        /// view model sharing the configuration sees the same value.
        /// </summary>
        public Boolean DisplayGraph
        {
            get
            {
                return this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected;
            }

            set
            {
                this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected = value;
            }
        }

        public Boolean DisplayTympDetail
        {
            get
            {
                return this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected;
            }

            set
            {
                this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected = value;
            }
        }

        /// <summary>
        /// Set from OnPrincipalsPropertiesChanged to mark whether this view model's subtest type
        /// matches the configuration's.
        /// </summary>
        public Boolean IsDisplay
        {
            get { return this.isDisplayProperty.Value; }
            set
            {
                this.isDisplayProperty.Value = value;
                this.RaisePropertyChangedEvent(IsDisplayPropertyName);
            }
        }

        public Visibility WBTLegendVisibility
        {
            get { return wbtLegendVisibilityProperty.Value; }
            set { wbtLegendVisibilityProperty.Value = value; }
        }

        public Visibility SFLegendVisibility
        {
            get { return sfLegendVisibilityProperty.Value; }
            set { sfLegendVisibilityProperty.Value = value; }
        }

        public Visibility CAVGLegendVisibility
        {
            get { return cavgLegendVisibilityProperty.Value; }
            set { cavgLegendVisibilityProperty.Value = value; }
        }

        public String SFLegendLabel
        {
            get { return sfLegendLabelProperty.Value; }
            set { sfLegendLabelProperty.Value = value; }
        }

        /// <summary>
        /// Fixes the lambda parameter type so that every call in this class can name its properties
        /// with expressions that the compiler checks.
        /// </summary>
        private static String GetPropertyName(Expression<Func<WideBandWBTViewModel, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        /// <summary>
        /// Ignores senders that are not an Option; otherwise copies the option's IsSelected and
        /// announces DisplayGraph so bound views refresh.
        /// </summary>
        private void WideBandTympanometryGraph_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is ValbeLia.IxtadorCore.Framework.Option))
            {
                return;
            }
            this.DisplayGraph = (sender as ValbeLia.IxtadorCore.Framework.Option).IsSelected;
            this.RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayGraph));
        }

        /// <summary>
        /// Same pattern as the graph option handler, but for the tympanometry information option
        /// and DisplayTympDetail.
        /// </summary>
        private void WideBandTympInformation_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is ValbeLia.IxtadorCore.Framework.Option))
            {
                return;
            }
            this.DisplayTympDetail = (sender as ValbeLia.IxtadorCore.Framework.Option).IsSelected;
            this.RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
        }

        /// <summary>
        /// Finds the test for the current ear and, if there is none, clears both child view models
        /// and hides every legend. Otherwise it picks the ear brush, sets each legend from a flag
        /// on WbtAveragePeak and the line types present, and then passes the test to both children.
        /// </summary>
        private void UpdateData(ValbeLia.IxtadorCore.Domain.ModelEntities.Session session)
        {
            var widebandTympanometry = this.FindWideBandTympanometryTest(session);
            if (widebandTympanometry == null)
            {
                wbtChartViewModelProperty.Value.UpdateData(null);
                widebandDetailViewModelProperty.Value.UpdateData(null);
                WBTLegendVisibility = Visibility.Collapsed;
                SFLegendVisibility = Visibility.Collapsed;
                CAVGLegendVisibility = Visibility.Collapsed;

                return;
            }
            // Left uses LeftEarChartLineBrush and Right uses RightEarBrush, both taken from
            // application resources; the as cast leaves null if a resource is not a Brush.
            if (configurationHolder.Principal.Layout.Equals(Ear.Left))
            {
                EarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            }
            else if (configurationHolder.Principal.Layout.Equals(Ear.Right))
                EarBrush = Application.Current.FindResource("RightEarBrush") as Brush;

          
               // The null-conditional makes each flag a nullable bool that is null when
               // WbtAveragePeak is null, and the == true tests below treat null as false.
               var wbtLine = widebandTympanometry.WbtAveragePeak?.ShowWbtCurve;
             
               var sf = widebandTympanometry.WbtAveragePeak?.ShowFrequencyCurve;
            
               var avg = widebandTympanometry.WbtAveragePeak?.ShowCustAvgCurve;

                // lines is null when WbtAveragePeak or its line collection is null, and that case
                // falls through to the branch that hides every legend.
                var lines = widebandTympanometry.WbtAveragePeak?.WideBandGraphLines?.ToList();
                if (lines != null && lines.Count > 0)
                {

                    // Each flag is true if any line has the given type.
                    var custom = lines.Any(line => line.WbAbsGraphLineType.Equals(WbAbsGraphLineType.WBTAvgLine));

                    var dynamic = lines.Any(line => line.WbAbsGraphLineType.Equals(WbAbsGraphLineType.WBTFreqLine));

                    var avarage = lines.Any(line => line.WbAbsGraphLineType.Equals(WbAbsGraphLineType.WBTCustAvgLine));


                   // For example, ShowWbtCurve true with a WBTAvgLine present shows the WBT
                   // legend, while ShowWbtCurve false or null hides it whatever lines exist.
                   if((wbtLine==true) && (custom == true))
                    {
                            WBTLegendVisibility = Visibility.Visible;
                            
                    }
                    else
                    {
                        WBTLegendVisibility = Visibility.Collapsed;
                    }

                    if ((sf == true) && (dynamic == true))
                    {
                       
                             SFLegendVisibility = Visibility.Visible;
                            // WbtAveragePeak cannot be null here because lines was read from it,
                            // so the label formats the resource string with WbtFrequency. The
                            // label is changed only when the SF legend is shown.
                            SFLegendLabel = string.Format(Properties.Resources.WBTSFLegendLabel, widebandTympanometry.WbtAveragePeak.WbtFrequency);
                        
                    }
                    else
                    {
                        SFLegendVisibility = Visibility.Collapsed;
                    }

                    if ((avg == true) && (avarage == true))
                    {
                        
                            CAVGLegendVisibility = Visibility.Visible;
                           
                    }
                    else
                    {
                        CAVGLegendVisibility = Visibility.Collapsed;
                    }


                }

                else
                {
                      // An empty or missing line list hides all three legends, even when the show
                      // flags are set.
                      WBTLegendVisibility = Visibility.Collapsed;
                      SFLegendVisibility = Visibility.Collapsed;
                      CAVGLegendVisibility = Visibility.Collapsed;
                }


               // The children are updated after the legends, using the same test object that
               // decided the legends.
               wbtChartViewModelProperty.Value.UpdateData(widebandTympanometry);
     

               widebandDetailViewModelProperty.Value.UpdateData(widebandTympanometry);

        }

        /// <summary>
        /// Matches a WideBandTympanometry test whose Ear equals the configuration's current Layout,
        /// using the session's FindTest.
        /// </summary>
        private WideBandTympanometry FindWideBandTympanometryTest(ValbeLia.IxtadorCore.Domain.ModelEntities.Session session)
        {
            return session.FindTest(
               (WideBandTympanometry t) => Equals(t.Ear, configurationHolder.Principal.Layout));
        }

        /// <summary>
        /// Reacts only when the sender is a WideBandGraphConfiguration and the property is Layout.
        /// It sets IsDisplay by comparing the sender's SubTestType with this view model's, reloads
        /// data for the new ear, and then announces EarBrush, which UpdateData may have changed
        /// without notifying.
        /// </summary>
        public void OnPrincipalsPropertiesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is WideBandGraphConfiguration) || !Equals(e.PropertyName, "Layout"))
            {
                return;
            }

            WideBandGraphConfiguration config = sender as WideBandGraphConfiguration;

            this.IsDisplay = Equals(config.SubTestType, this.SubTestType);
            this.RaisePropertyChangedEvent(IsDisplayPropertyName);

            this.UpdateData(this.dataProvider.Session);
            this.RaisePropertyChangedEvent(GetPropertyName(x => x.EarBrush));
        }

        #region IDisposable Members

        /// <summary>
        /// Removes the handlers, then disposes the configuration holder, both option holders and
        /// the property factory.
        /// </summary>
        public void Dispose()
        {
            // The event handlers are removed through the configuration's Principal, so this has to
            // run before the holder is disposed.
            if (this.configurationHolder != null)
            {
                this.configurationHolder.Remove(p => p.Layout, this.OnLayoutChanged);
                this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged -= this.WideBandTympanometryGraph_PropertyChanged;
                this.configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged -= this.WideBandTympInformation_PropertyChanged;
                this.configurationHolder.PrincipalsPropertiesChanged -= this.OnPrincipalsPropertiesChanged;
                this.configurationHolder.Dispose();
            }
            this.displayGraphHolder?.Dispose();
            this.displayDetailHolder?.Dispose();
            this.optionHolders?.Clear();
            this.propertyFactory?.Dispose();
        }

        #endregion

        /// <summary>
        /// Raises the same two child Ear notifications as the Layout handler added in the
        /// constructor; Dispose passes this method to Remove for Layout.
        /// </summary>
        void OnLayoutChanged(object
            c, System.ComponentModel.PropertyChangedEventArgs
            d)
        {
            RaisePropertyChangedEvent(
                GetPropertyName(x => x.WBTChartViewModel.Ear));
            RaisePropertyChangedEvent(
                GetPropertyName(x => x.WideBandDetailViewModel.Ear));
        }
    }
}
