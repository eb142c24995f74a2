/*
 * Drives one report component that shows a saved user tab (user tab 1, 2 or 3) of wideband
 * tympanometry data for the ear held in a WideBandGraphConfiguration. The constructor wraps the
 * configuration in a PrincipalHolder, hooks its PropertyChanged event and per-property callbacks,
 * then builds observable properties for the subtest type, the report subtitle and a child
 * WideBandUserViewModel whose user index follows the configured tab. When the configuration's
 * subtest type changes, ConfigurationOnPropertyChanged pushes it into SubTestType, whose setter
 * updates the child's visibility and recomputes the subtitle from the session's test data. Graph
 * and detail display flags are copied to the child on every configuration change. Dispose detaches
 * the handlers and disposes the holders, the child and the property factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.SyteRio.Properties;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    /// Binding surface for the report view. Ear, DisplayReference and ProbeToneHeader are read from
    /// the configuration or the session on each get. SubTestType, ReportSubTitle and
    /// WideBandUser1ViewModel are stored in observable properties created through propertyFactory.
    /// </summary>
    public class WideBandUserComponentViewModel : ReportComponentViewModel
    {
        #region Fields

        // Reference to latest configuration for report
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        // Factory for creating properties that automatically support property change notification
        private readonly PropertyFactory<WideBandUserComponentViewModel> propertyFactory;

        /// <summary>
        /// Holder around the WideBandTympReference option object. Its IsSelected callback raises a
        /// change for DisplayReference so that the view reads the value again.
        /// </summary>
        private readonly PrincipalHolder<Option> displayReferenceHolder;

        private readonly PrincipalHolder<Option> displayNormcurveHolder;

        // The property name for the WideBandUser1ViewModel
        private readonly string WideBandUser1ViewModelPropertyName;

        // The observable property for user saved graph
        private readonly Property<WideBandUserViewModel> widebandUser1ViewModelProperty;

        // The property name for the subtest type
        private readonly string SubTestTypePropertyName;

        // The observable property for subtest type
        private Property<WideBandSubTestType> subTestTypeProperty;

        // The property name for the report header
        private readonly string ReportSubTitlePropertyName;

        // The observable property for report header
        private Property<string> reportSubTitleProperty;

        // IDataProvider Support
        private readonly IDataProvider dataProvider;

        /// <summary>
        /// Static, so all instances share it. Each constructor replaces it with a new empty list,
        /// and Dispose disposes each non-null element it holds at that moment.
        /// </summary>
        private static List<WideBandUserViewModel> widebandUserViewModelList = new List<WideBandUserViewModel>();

        #endregion Fields

        #region Constructor

        public WideBandUserComponentViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider)
        {
            // The property names are resolved from expressions first, because CreateProperty and
            // RaisePropertyChangedEvent below take them as keys.
            WideBandUser1ViewModelPropertyName = GetPropertyName(p => p.WideBandUser1ViewModel);
            SubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
            ReportSubTitlePropertyName = GetPropertyName(p => p.ReportSubTitle);

            // Both arguments are checked before use, since dataProvider is dereferenced straight
            // away for IsDesignTime.
            ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            // designMode is read again in Dispose. The configuration itself is disposed only when
            // this is false.
            designMode = dataProvider.IsDesignTime;
            this.dataProvider = dataProvider;

            // Layout changes raise an Ear notification and SubTestType changes raise a SubTestType
            // notification through these callbacks. All other propagation to the child goes
            // through ConfigurationOnPropertyChanged.
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            configurationHolder.Principal = configuration;
            configurationHolder.Principal.PropertyChanged += ConfigurationOnPropertyChanged;
            configurationHolder.Add(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.Ear)));
            configurationHolder.Add(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));

            // Bound to the option object the configuration holds at construction time.
            displayReferenceHolder = new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference);
            displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReference)));


            widebandUserViewModelList = new List<WideBandUserViewModel>();
            propertyFactory = new PropertyFactory<WideBandUserComponentViewModel>(OnPropertyChangedEvent);
            // The subtitle is computed here from configurationHolder and dataProvider. Both must
            // already be assigned, which is why these calls come after the holder setup.
            propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty, configurationHolder.Principal.SubTestType);
            propertyFactory.CreateProperty(ReportSubTitlePropertyName, out reportSubTitleProperty, GetReportHeaderFromDataProvider());

            // The child's user index comes from configuration.SubTestType: UserTab1, UserTab2 and
            // UserTab3 give 1, 2 and 3, and any other type falls back to 1.
            propertyFactory.CreateProperty(WideBandUser1ViewModelPropertyName, out widebandUser1ViewModelProperty, CreateUserSavedWideBandTympanometryViewModel(configuration, dataProvider, configuration.SubTestType));

            // Maps UserTab1..3 to 1..3. Any other subtest type leaves -1, and then none of the
            // assignments below change the child's SubTestType. Example: UserTab2 gives 2, so the
            // child's SubTestType is set to UserTab2.
            int userForTab = -1;
            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab1))
            {
                userForTab = 1;
            }
            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab2))
            {
                userForTab = 2;
            }
            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab3))
            {
                userForTab = 3;
            }

            if (widebandUser1ViewModelProperty.Value != null)
            {
                if (userForTab == 1)
                {
                    widebandUser1ViewModelProperty.Value.SubTestType = WideBandSubTestType.UserTab1;
                }
                if (userForTab == 2)
                {
                    widebandUser1ViewModelProperty.Value.SubTestType = WideBandSubTestType.UserTab2;
                }
                if (userForTab == 3)
                {
                    widebandUser1ViewModelProperty.Value.SubTestType = WideBandSubTestType.UserTab3;
                }

                // The child is shown only when the configured type is one of the three user tabs.
                // DisplayTemplate applies the same rule later.
                widebandUser1ViewModelProperty.Value.IsDisplay =
                    configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab1) ||
                    configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab2) ||
                    configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab3);
            }
        }

        #endregion Constructor

        #region Binding Properties

        /// <summary>
        /// The setter stores the value, notifies, updates the child's visibility, then recomputes
        /// the subtitle. DisplayTemplate and GetReportHeaderFromDataProvider read
        /// configurationHolder.Principal.SubTestType rather than this property. The ReportSubTitle
        /// setter already raises its own notification, and a second one follows it here.
        /// </summary>
        public WideBandSubTestType SubTestType
        {
            get { return subTestTypeProperty.Value; }
            set
            {
                subTestTypeProperty.Value = value;
                RaisePropertyChangedEvent(SubTestTypePropertyName);
                DisplayTemplate();
                ReportSubTitle = GetReportHeaderFromDataProvider();
                RaisePropertyChangedEvent(ReportSubTitlePropertyName);
            }
        }

        /// <summary>
        /// Writes the observable property and raises the change by name.
        /// </summary>
        public string ReportSubTitle
        {
            get { return reportSubTitleProperty.Value; }
            set
            {
                reportSubTitleProperty.Value = value;
                RaisePropertyChangedEvent(ReportSubTitlePropertyName);
            }
        }

        /// <summary>
        /// Read-only. The child is created once in the constructor, and after that only its members
        /// change.
        /// </summary>
        public WideBandUserViewModel WideBandUser1ViewModel
        {
            get { return widebandUser1ViewModelProperty.Value; }
        }

        /// <summary>
        /// The display text is the LinguaFranca string of the configured Layout. The Layout
        /// callback registered in the constructor raises the notification for this property.
        /// </summary>
        public string Ear
        {
            get { return configurationHolder.Principal.Layout.LinguaFranca; }
        }

        /// <summary>
        /// Looks up the WideBandTympanometry tests for the configured ear and takes the first one.
        /// It then reads the saved tab matching the configured user tab and maps its standard type
        /// to a probe tone label: WBStandard226 gives Hz226, 678 gives Hz678, 800 gives Hz800 and
        /// 1000 gives Hz1000. It returns an empty string when there are no tests, when the
        /// configured type is not a user tab, or when the tab holds another type such as WBT,
        /// Absorbance or Diff.
        /// </summary>
        public string ProbeToneHeader
        {
            get
            {
                // Find the subtest context
                var test = dataProvider.Session?.FindTests<WideBandTympanometry>(x => Equals(x.Ear, configurationHolder.Principal.Layout));

                // A missing Session makes the null-conditional call yield null, which is handled
                // the same way as an empty result.
                if (test == null || !test.Any())
                {
                    return string.Empty;
                }

                // The null-conditionals below turn a null first test or a null saved tab into a
                // null comparison. That comparison matches no case and falls through to the empty
                // string.
                if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab1))
                {
                    if (Equals(test.First()?.WBUserTab1?.WideBandSubTestType, WideBandSubTestType.WBStandard226))
                    {
                        return ProbeTone.Hz226.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab1?.WideBandSubTestType, WideBandSubTestType.WBStandard678))
                    {
                        return ProbeTone.Hz678.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab1?.WideBandSubTestType, WideBandSubTestType.WBStandard800))
                    {
                        return ProbeTone.Hz800.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab1?.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                    {
                        return ProbeTone.Hz1000.LinguaFranca;
                    }
                }
                else if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab2))
                {
                    if (Equals(test.First()?.WBUserTab2?.WideBandSubTestType, WideBandSubTestType.WBStandard226))
                    {
                        return ProbeTone.Hz226.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab2?.WideBandSubTestType, WideBandSubTestType.WBStandard678))
                    {
                        return ProbeTone.Hz678.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab2?.WideBandSubTestType, WideBandSubTestType.WBStandard800))
                    {
                        return ProbeTone.Hz800.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab2?.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                    {
                        return ProbeTone.Hz1000.LinguaFranca;
                    }

                }
                else if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab3))
                {
                    if (Equals(test.First()?.WBUserTab3?.WideBandSubTestType, WideBandSubTestType.WBStandard226))
                    {
                        return ProbeTone.Hz226.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab3?.WideBandSubTestType, WideBandSubTestType.WBStandard678))
                    {
                        return ProbeTone.Hz678.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab3?.WideBandSubTestType, WideBandSubTestType.WBStandard800))
                    {
                        return ProbeTone.Hz800.LinguaFranca;
                    }
                    if (Equals(test.First()?.WBUserTab3?.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                    {
                        return ProbeTone.Hz1000.LinguaFranca;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Read directly from the configuration's option. The change notification comes from
        /// displayReferenceHolder.
        /// </summary>
        public bool DisplayReference
        {
            get { return configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference.IsSelected; }
        }

        #endregion Binding Properties



        #region ReportComponentViewModel Members

        /// <summary>
        /// Adds nothing to the base behaviour; it only forwards the new size.
        /// </summary>
        public override void OnResizeEnded(Size newSize)
        {
            base.OnResizeEnded(newSize);
        }

        #endregion ReportComponentViewModel Members

        #region Helper Methods

        /// <summary>
        /// Builds the subtitle from the single test found for the configured ear. Without a test,
        /// it returns the phrase for the user tab, or an empty string if the type is not a user
        /// tab. With a test, it returns a header chosen by the saved tab's type. Example:
        /// configured UserTab3, where WBUserTab3 holds Absorbance with graph type Reflectance,
        /// returns ReflectancePhrase.
        /// </summary>
        private string GetReportHeaderFromDataProvider()
        {
            var reportHeader = string.Empty;

            // Find the subtest context
            var test = dataProvider.Session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, configurationHolder.Principal.Layout));

            // Same mapping as the constructor: UserTab1..3 give 1..3, and anything else leaves -1.
            int userForTab = -1;
            if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab1))
            {
                userForTab = 1;
            }
            if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab2))
            {
                userForTab = 2;
            }
            if (configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab3))
            {
                userForTab = 3;
            }

            if (test == null)
            {
                if (userForTab == 1)
                {
                    return Resources.User1Phrase;
                }
                if (userForTab == 2)
                {
                    return Resources.User2Phrase;
                }
                if (userForTab == 3)
                {
                    return Resources.User3Phrase;
                }


                return string.Empty;
            }

            // For a non-user-tab type, userTab stays null and the phrase stays empty, so the check
            // below returns an empty string.
            WBUserTab userTab = null;
            var userTabPhrase = string.Empty;

            if (userForTab == 1)
            {
                userTab = test.WBUserTab1;
                userTabPhrase = Resources.User1Phrase;
            }
            if (userForTab == 2)
            {
                userTab = test.WBUserTab2;
                userTabPhrase = Resources.User2Phrase;
            }
            if (userForTab == 3)
            {
                userTab = test.WBUserTab3;
                userTabPhrase = Resources.User3Phrase;
            }

            // A user tab with nothing saved still gets its plain user phrase.
            if (userTab == null)
            {
                return userTabPhrase;
            }


            if (Equals(userTab.WideBandSubTestType, WideBandSubTestType.WBT))
            {
                // Create a suitable header
                return Resources.WideBandTympanogramReportHeaderPhrase;
            }
            if (Equals(userTab.WideBandSubTestType, WideBandSubTestType.Absorbance))
            {
                // A direct cast is used, so an Item of another type throws InvalidCastException. A
                // null Item gives a null graph type and therefore AbsorbancePhrase.
                var wbAbsGraphType = ((WBAbsData)userTab.Item)?.WbAbsGraphType;

                if (wbAbsGraphType == null)
                    return Resources.AbsorbancePhrase;

                if (Equals(wbAbsGraphType, WbAbsGraphType.Reflectance))
                {
                    return Resources.ReflectancePhrase;
                }

                return Resources.AbsorbancePhrase;
            }
            if (Equals(userTab.WideBandSubTestType, WideBandSubTestType.Diff))
            {
                // Create a suitable header
                return Resources.DifferenceReportHeaderPhrase;
            }
            // All four standard probe-tone types share one header. The specific tone is given
            // separately by ProbeToneHeader.
            if (Equals(userTab.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
                Equals(userTab.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
                Equals(userTab.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
                Equals(userTab.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
            {
                return Resources.WideBandUserTympanogramReportHeaderPhrase;
            }

            // reportHeader is never reassigned, so any saved type not matched above gives an empty
            // string.
            return reportHeader;
        }


        #endregion Helper Methods

        /// <summary>
        /// Acts only when the sender is a WideBandGraphConfiguration. On a SubTestType change it
        /// writes the value back to the principal and routes it through the SubTestType setter,
        /// which refreshes visibility and subtitle. It also sets the child's UserIndex to 1, 2 or 3
        /// for user tabs and leaves it unchanged otherwise, then copies the type to the child.
        /// </summary>
        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var wideBandConfiguration = sender as WideBandGraphConfiguration;
            if (wideBandConfiguration != null)
            {
                // Matches on the literal property name string, so only a notification named
                // exactly SubTestType takes this branch.
                if (propertyChangedEventArgs.PropertyName.Equals("SubTestType"))
                {
                    configurationHolder.Principal.SubTestType = wideBandConfiguration.SubTestType;
                    SubTestType = wideBandConfiguration.SubTestType;

                    if (wideBandConfiguration.SubTestType.Equals(WideBandSubTestType.UserTab1))
                    {
                        WideBandUser1ViewModel.UserIndex = 1;
                    }

                    if (wideBandConfiguration.SubTestType.Equals(WideBandSubTestType.UserTab2))
                    {
                        WideBandUser1ViewModel.UserIndex = 2;
                    }

                    if (wideBandConfiguration.SubTestType.Equals(WideBandSubTestType.UserTab3))
                    {
                        WideBandUser1ViewModel.UserIndex = 3;
                    }

                    if (!this.Equals(WideBandUser1ViewModel.SubTestType = wideBandConfiguration.SubTestType))
                    {
                        WideBandUser1ViewModel.SubTestType = wideBandConfiguration.SubTestType;
                    }
                }

                // Runs for every configuration property change, not only SubTestType. Each flag is
                // written only when it differs from the configuration's option, so an unchanged
                // flag is not assigned again.
                if (!Equals(WideBandUser1ViewModel.DisplayGraph, wideBandConfiguration.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected))
                {
                    WideBandUser1ViewModel.DisplayGraph = wideBandConfiguration.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected;
                }

                if (!Equals(WideBandUser1ViewModel.DisplayTympDetail, wideBandConfiguration.WideBandGraphOptions.WideBandTympInformation.IsSelected))
                {
                    WideBandUser1ViewModel.DisplayTympDetail = wideBandConfiguration.WideBandGraphOptions.WideBandTympInformation.IsSelected;
                }
            }
        }

        /// <summary>
        /// Called from the SubTestType setter. It uses the same user-tab rule as the constructor,
        /// so the child is hidden for any non-user-tab type.
        /// </summary>
        private void DisplayTemplate()
        {
            WideBandUser1ViewModel.IsDisplay =
                configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab1) ||
                configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab2) ||
                configurationHolder.Principal.SubTestType.Equals(WideBandSubTestType.UserTab3);
        }

        /// <summary>
        ///     Retrieves the property name from property expression.
        /// </summary>
        /// <param name="propertyExpression">Property expression.</param>
        /// <returns>Name of the property.</returns>
        private static string GetPropertyName(Expression<Func<WideBandUserComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The user index is derived from configuration.SubTestType, while subTestType is passed
        /// through unchanged. The constructor passes configuration.SubTestType for both, so they
        /// agree. Example: UserTab3 gives index 3, and a non-user-tab type gives index 1.
        /// </summary>
        private static WideBandUserViewModel CreateUserSavedWideBandTympanometryViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider, WideBandSubTestType subTestType)
        {
            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab1))
            {
                return new WideBandUserViewModel(configuration, dataProvider, subTestType, 1);
            }

            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab2))
            {
                return new WideBandUserViewModel(configuration, dataProvider, subTestType, 2);
            }

            if (configuration.SubTestType.Equals(WideBandSubTestType.UserTab3))
            {
                return new WideBandUserViewModel(configuration, dataProvider, subTestType, 3);
            }

            return new WideBandUserViewModel(configuration, dataProvider, subTestType, 1);
        }

        #region IDisposable Implementation

        /// <summary>
        /// Unhooks ConfigurationOnPropertyChanged first, so no configuration change reaches this
        /// instance during teardown. The holders, the child and the property factory are disposed
        /// afterwards, and base.Dispose runs last. configurationHolder is dereferenced before any
        /// null-conditional, which relies on the constructor having assigned it.
        /// </summary>
        public override void Dispose()
        {
            // Detach from configuration property change notifications
            configurationHolder.Principal.PropertyChanged -= ConfigurationOnPropertyChanged;
            configurationHolder?.Remove(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.Ear)));
            configurationHolder?.Remove(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));

            displayReferenceHolder?.Remove(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReference)));
            // Disposes whatever the shared static list holds, skipping null entries.
            foreach (var widebandUserViewModel in widebandUserViewModelList)
            {
                widebandUserViewModel?.Dispose();
            }
            
            // In design mode the configuration is left undisposed; only the holder around it is
            // disposed.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }
            configurationHolder?.Dispose();
            displayReferenceHolder?.Dispose();
            // The child is disposed before propertyFactory, whose property still refers to it.
            widebandUser1ViewModelProperty.Value?.Dispose();
            propertyFactory.Dispose();

            base.Dispose();
        }

        #endregion IDisposable Implementation
    }
}
