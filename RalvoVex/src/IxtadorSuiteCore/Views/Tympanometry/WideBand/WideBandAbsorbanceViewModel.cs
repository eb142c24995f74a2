/*
 * Builds the view model behind a wide-band absorbance panel for the ear chosen by the shared graph
 * configuration's Layout. It wraps the configuration and its two display options in holders, then
 * creates a chart child and a detail child. When Layout changes, it finds that ear's wide-band
 * tympanometry test in the session and pushes the test into both children. From that test it also
 * derives the ear brush, the norm legend label, the pressure label and the legend visibilities.
 * Dispose undoes every subscription made in the constructor and disposes the holders and both
 * children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorSuiteCore.Views.WideBand;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    public class WideBandAbsorbanceViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Property names are computed once from expressions, so renaming a property keeps the
        /// names raised in change notifications in step with it.
        /// </summary>
        public static string AbsorbanceChartViewModelPropertyName = GetPropertyName(p => p.AbsorbanceChartViewModel);
        public static string WideBandDetailViewModelPropertyName = GetPropertyName(p => p.WideBandDetailViewModel);
        public static readonly string PeakLegendVisibilityPropertyName = GetPropertyName(p => p.PeakLegendVisibility);
        public static readonly string AmbientLegendVisibilityPropertyName = GetPropertyName(x => x.AmbientLegendVisibility);
        public static readonly string NormLegendVisibilityPropertyName = GetPropertyName(x => x.NormLegendVisibility);
        public static readonly string NormLegendLabelPropertyName = GetPropertyName(x => x.NormLegendLabel);
        public static readonly string PressureLegendLabelPropertyName = GetPropertyName(x => x.PressureLegendLabel);
        /// <summary>
        /// These two names are instance fields, unlike the public statics above, and are used only
        /// inside this class.
        /// </summary>
        private readonly string WideBandSubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
        private readonly string IsDisplayPropertyName = GetPropertyName(p => p.IsDisplay);
        private readonly Property<string> pressureLegendLabelProperty;
        private readonly IDataProvider dataProvider;

        private readonly Property<WideBandSubTestType> widebandSubTestTypeProperty;
        private readonly Property<bool> isDisplayProperty;
        private readonly Property<WideBandAbsorbanceChartViewModel> absorbanceChartViewModelProperty;
        private readonly Property<WideBandDetailViewModel> widebandDetailViewModelProperty;
        private readonly PropertyFactory<WideBandAbsorbanceViewModel> propertyFactory;
        private readonly Property<Visibility> peakLegendVisibilityProperty;
        private readonly Property<Visibility> ambientLegendVisibilityProperty;
        private readonly Property<Visibility> normLegendVisibilityProperty;
        private readonly Property<string> normLegendLabelProperty;
        /// <summary>
        /// The configuration is shared with both child view models, so Layout and option changes
        /// made elsewhere reach this instance through this holder.
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;
        private readonly PrincipalHolder<WideBandTympanometry> widebandTympanometryHolder;
        private readonly List<PrincipalHolder<Option>> optionHolders;
        /// <summary>
        /// Not readonly, but assigned only in the constructor and released in Dispose.
        /// </summary>
        private PrincipalHolder<Option> displayGraphHolder;
        private PrincipalHolder<Option> displayDetailHolder;

        public WideBandAbsorbanceViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider,
            WideBandSubTestType subTestType)
        {
            this.dataProvider = dataProvider;
            // The holder is created first because every later step, including the option holders,
            // reads its Principal.
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // A Layout change raises change notifications for the Ear of both child view models,
            // so bindings to the children's ear refresh.
            configurationHolder.Add(p => p.Layout,
                (c, d) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName(x => x.AbsorbanceChartViewModel.Ear));
                    RaisePropertyChangedEvent(GetPropertyName(x => x.WideBandDetailViewModel.Ear));
                });
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;
            displayGraphHolder =
                new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions
                    .WideBandTympanometryGraph);
            // Each option handler below writes IsSelected back into the same option and then
            // raises the matching Display property for the view.
            configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged +=
                WideBandTympanometryGraph_PropertyChanged;
            displayDetailHolder =
                new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation);
            configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged +=
                WideBandTympInformation_PropertyChanged;
            optionHolders = new List<PrincipalHolder<Option>> { displayGraphHolder, displayDetailHolder };


            // All property fields are created before UpdateData runs, because UpdateData reads
            // absorbanceChartViewModelProperty.Value and widebandDetailViewModelProperty.Value.
            propertyFactory = new PropertyFactory<WideBandAbsorbanceViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(WideBandSubTestTypePropertyName, out widebandSubTestTypeProperty, subTestType);
            propertyFactory.CreateProperty(IsDisplayPropertyName, out isDisplayProperty);
            propertyFactory.CreateProperty(AbsorbanceChartViewModelPropertyName, out absorbanceChartViewModelProperty,
                new WideBandAbsorbanceChartViewModel(configuration) { FontSize = 9 });
            propertyFactory.CreateProperty(WideBandDetailViewModelPropertyName, out widebandDetailViewModelProperty,
                new WideBandDetailViewModel(configuration, dataProvider, configurationHolder.Principal.Layout));
            propertyFactory.CreateProperty(PeakLegendVisibilityPropertyName, out peakLegendVisibilityProperty,
                Visibility.Collapsed);
            propertyFactory.CreateProperty(AmbientLegendVisibilityPropertyName, out ambientLegendVisibilityProperty,
                Visibility.Collapsed);
            propertyFactory.CreateProperty(NormLegendVisibilityPropertyName, out normLegendVisibilityProperty,
                Visibility.Collapsed);
            propertyFactory.CreateProperty(NormLegendLabelPropertyName, out normLegendLabelProperty,
                Resources.NormPhrase);
            propertyFactory.CreateProperty(PressureLegendLabelPropertyName, out pressureLegendLabelProperty,
                string.Empty);
            // UpdateData is private; it runs here and again on each Layout change.
            UpdateData(dataProvider.Session);
        }

        /// <summary>
        /// Runs on any property change of the graph option; senders that are not an Option are
        /// ignored.
        /// </summary>
        private void WideBandTympanometryGraph_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var option = sender as Option;
            if (option == null)
            {
                return;
            }

            DisplayGraph = option.IsSelected;
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayGraph));
        }

        private void WideBandTympInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var option = sender as Option;
            if (option == null)
            {
                return;
            }

            DisplayTympDetail = option.IsSelected;
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
        }

        /// <summary>
        /// A plain auto-property with no notification of its own; OnPrincipalsPropertiesChanged
        /// raises its change after UpdateData assigns it.
        /// </summary>
        public Brush EarBrush { get; set; }

        public WideBandSubTestType SubTestType
        {
            get => widebandSubTestTypeProperty.Value;
            set => widebandSubTestTypeProperty.Value = value;
        }

        public WideBandAbsorbanceChartViewModel AbsorbanceChartViewModel => absorbanceChartViewModelProperty.Value;

        public WideBandDetailViewModel WideBandDetailViewModel => widebandDetailViewModelProperty.Value;

        /// <summary>
        /// Reads and writes the option inside the configuration directly, so the value is shared
        /// with every other user of that configuration.
        /// </summary>
        public bool DisplayGraph
        {
            get => configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected;
            set => configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected = value;
        }

        public bool DisplayTympDetail
        {
            get => configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected;
            set => configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected = value;
        }

        public bool IsDisplay
        {
            get => isDisplayProperty.Value;
            set
            {
                isDisplayProperty.Value = value;
                RaisePropertyChangedEvent("IsDispalyPropertyName");
            }
        }

        public Visibility PeakLegendVisibility
        {
            get => peakLegendVisibilityProperty.Value;
            set => peakLegendVisibilityProperty.Value = value;
        }

        public Visibility AmbientLegendVisibility
        {
            get => ambientLegendVisibilityProperty.Value;
            set => ambientLegendVisibilityProperty.Value = value;
        }

        public Visibility NormLegendVisibility
        {
            get => normLegendVisibilityProperty.Value;
            set => normLegendVisibilityProperty.Value = value;
        }

        public string NormLegendLabel
        {
            get => normLegendLabelProperty.Value;
            set => normLegendLabelProperty.Value = value;
        }

        /// <summary>
        /// An empty stored value yields an empty label; otherwise the stored pressure text is
        /// placed into the localized format. For example, a stored "-100" becomes
        /// Resources.AbsorbancePressureLegendLabel filled with "-100".
        /// </summary>
        public string PressureLegendLabel
        {
            get => !Equals(pressureLegendLabelProperty.Value, string.Empty)
                ? string.Format(Resources.AbsorbancePressureLegendLabel, pressureLegendLabelProperty.Value)
                : string.Empty;
            set => pressureLegendLabelProperty.Value = value;
        }

        /// <summary>
        /// Turns a property lambda into its name through TypeUtil.GetPropertyName; the parameter
        /// type lets it also name nested members such as AbsorbanceChartViewModel.Ear.
        /// </summary>
        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<WideBandAbsorbanceViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void UpdateData(Session session)
        {
            // With no test for the current ear, both children are cleared with null, and the brush
            // and legend values keep their previous state.
            var wbau = FindWideBandTympanometryTest(session);
            if (wbau == null)
            {
                absorbanceChartViewModelProperty.Value.UpdateData(null);
                widebandDetailViewModelProperty.Value.UpdateData(null);
                return;
            }

            // Only Left and Right set a brush; any other Layout value leaves EarBrush unchanged.
            if (Equals(configurationHolder.Principal.Layout, Ear.Left))
            {
                EarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            }
            else if (Equals(configurationHolder.Principal.Layout, Ear.Right))
            {
                EarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            }

            // Looks up the test for the opposite ear so its norm list can be used as a fallback.
            var wbal = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, EarUtil.GetOtherEar(configurationHolder.Principal.Layout)));
            // The current ear's norms win if the list is non-null and non-empty; otherwise the
            // other ear's non-empty list is used; otherwise there is none. For example, if the
            // right-ear test has no norms and the left-ear test has two, the left ear's two are
            // searched.
            IEnumerable<WBNorm> normData =
                wbau.NormDatas != null && wbau.NormDatas?.Count > 0
                ? wbau.NormDatas
                : wbal?.NormDatas != null && wbal?.NormDatas.Count > 0
                    ? wbal?.NormDatas
                    : null;
            var wbNormId = wbau.WBAbsData?.WbNormId;
            // The label changes only when a norm's Id equals the test's WbNormId. Otherwise it
            // keeps its last value, which at first is Resources.NormPhrase.
            if (normData != null)
            {
                foreach (var norm in normData)
                {
                    if (Equals(norm.Id, wbNormId))
                    {
                        normLegendLabelProperty.Value = string.Format(Resources.NormLegendLabelPhrase, norm.Title);
                        break;
                    }
                }
            }

            // Legends and the pressure label are refreshed only while the graph option is
            // selected. When it is not, they keep the values from the last refresh.
            if (configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected)
            {
                // A missing WBAbsData, or a false flag, collapses the legend.
                PeakLegendVisibility = wbau.WBAbsData?.Peak ?? false ? Visibility.Visible : Visibility.Collapsed;
                AmbientLegendVisibility = wbau.WBAbsData?.Ambient ?? false ? Visibility.Visible : Visibility.Collapsed;
                NormLegendVisibility = wbau.WBAbsData?.ShowNorm ?? false ? Visibility.Visible : Visibility.Collapsed;
                // The invariant culture keeps the decimal separator fixed whatever the user's
                // regional settings.
                pressureLegendLabelProperty.Value =
                    Convert.ToString(wbau.WBAbsData?.Pressure, System.Globalization.CultureInfo.InvariantCulture);
            }

            // The originating device is set before UpdateData so the chart has it when it redraws
            // with the new test.
            absorbanceChartViewModelProperty.Value.OriginalDevice = wbau.OriginatingDevice;
            absorbanceChartViewModelProperty.Value.UpdateData(wbau);
            widebandDetailViewModelProperty.Value.UpdateData(wbau);
        }

        /// <summary>
        /// Returns the session's wide-band test whose Ear equals the configured Layout, or null
        /// when the session has none for that ear.
        /// </summary>
        private WideBandTympanometry FindWideBandTympanometryTest(Session session)
        {
            return session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
        }

        /// <summary>
        /// Ignores senders that are not a WideBandGraphConfiguration and any property other than
        /// Layout.
        /// </summary>
        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            var configuration = sender as WideBandGraphConfiguration;
            if (configuration == null || !Equals(e.PropertyName, nameof(configuration.Layout)))
            {
                return;
            }

            // The panel is shown only when the configuration's sub-test type equals the one this
            // instance was built with.
            IsDisplay = Equals(configuration.SubTestType, SubTestType);
            RaisePropertyChangedEvent(IsDisplayPropertyName);

            // Reloads data for the new ear, then announces EarBrush, since its setter raises
            // nothing.
            UpdateData(dataProvider.Session);
            RaisePropertyChangedEvent(GetPropertyName(x => x.EarBrush));
        }

        public void Dispose()
        {
            // The Layout callback is removed before the holder itself is disposed.
            configurationHolder?.Remove(p => p.Layout,
                (c, d) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName(x => x.AbsorbanceChartViewModel.Ear));
                    RaisePropertyChangedEvent(GetPropertyName(x => x.WideBandDetailViewModel.Ear));
                });
            if (configurationHolder != null)
            {
                // The option handlers are detached while configurationHolder.Principal is still
                // reachable, before the holder is disposed.
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged -=
                    WideBandTympanometryGraph_PropertyChanged;
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged -=
                    WideBandTympInformation_PropertyChanged;
                configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
                configurationHolder.Dispose();
            }

            displayGraphHolder?.Dispose();
            displayDetailHolder?.Dispose();
            optionHolders?.Clear();
            // Both children were created in the constructor, so this instance disposes them here.
            absorbanceChartViewModelProperty.Value?.Dispose();
            widebandDetailViewModelProperty.Value?.Dispose();
            propertyFactory?.Dispose();
        }
    }
}
