/*
 * Abstract base for report components that show a table of test information: a sorted, filtered
 * list of configured options, each paired with a value provider that formats one field of the
 * chosen test or patient. The constructor picks the test that matches the given
 * TestInformationType and reads the patient. It then relabels four options from the configurable
 * field labels, builds the property collection and wraps it in the default collection view. A
 * change to any option's properties refreshes that view, so the sort and the visibility filter are
 * applied again. Dispose releases the holders, the properties and, outside design mode, the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ModelEntity = ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    public abstract class TestInformationComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Backing list of option properties; the UI binds to the view in the field below, not to
        /// this list.
        /// </summary>
        protected ObservableCollection<IViewModelConfigurationProperty> testInformationPropertiesCollection;
        protected ICollectionView testInformationProperties;

        protected PrincipalHolder<ModelEntity.Test> testHolder;
        protected PrincipalHolder<ModelEntity.Patient> patientHolder;

        protected TestInformationConfiguration testInformationConfiguration;

        /// <summary>
        /// Order matters here. CreateTestInformationPropertiesCollection reads
        /// testInformationConfiguration and, through GetValueProvider, both holders, so those must
        /// be set first. The view can only be built once the collection exists. dataProvider must
        /// not be null, because IsDesignTime is read from it directly.
        /// </summary>
        protected TestInformationComponentViewModel(IReportComponentConfiguration componentConfiguration,
            TestInformationConfiguration configuration, IDataProvider dataProvider, TestInformationType testInformationType)
            : base(componentConfiguration)
        {
            designMode = dataProvider.IsDesignTime;

            testHolder = new PrincipalHolder<ModelEntity.Test>
            {
                Principal = GetTest<ModelEntity.Test>(dataProvider)
            };

            // Replaces the principal with the test chosen for testInformationType; this can be
            // null when the session holds no matching test.
            testHolder.Principal = GetTest(dataProvider, testInformationType);

            patientHolder = new PrincipalHolder<ModelEntity.Patient>(GetPatient(dataProvider));

            testInformationConfiguration = GetConfiguredTestInformation(configuration);

            CreateTestInformationPropertiesCollection();

            // GetDefaultView returns the view WPF shares for this collection instance, so the sort
            // and filter set below apply wherever the collection is bound through its default
            // view.
            testInformationProperties = CollectionViewSource.GetDefaultView(testInformationPropertiesCollection);

            // sort the options by Position so that they appear in a consistent order.
            testInformationProperties.SortDescriptions.Add(new
                SortDescription(OrderedOption.PositionPropertyName, ListSortDirection.Ascending));

            // Only display the ones that are visible
            testInformationProperties.Filter = item => ((ViewModelConfigurationOptionProperty) item).IsVisible;
        }

        #region Data Bound

        public ICollectionView TestInformationProperties => testInformationProperties;

        /* This is intentionally not configurable. The proper header value can be made to appear by making the
         * VM.Definition -- the Caption property -- configurable.
         *
         * This is necessary because a report can contain multiple views, and so the global report will
         * never have anything other than a blank string for a TI view.
         */
        public string Header => string.Empty;

        #endregion Data Bound

        /// <summary>
        /// Select is lazy, but the ObservableCollection constructor enumerates it at once, so each
        /// option is subscribed once per call. An option whose name has no mapping in
        /// GetValueProvider gets a null value provider.
        /// </summary>
        protected virtual void CreateTestInformationPropertiesCollection()
        {
            testInformationPropertiesCollection =
                new ObservableCollection<IViewModelConfigurationProperty>(
                    testInformationConfiguration.TestInformationOptions.OrderedOptions
                        .Select(option =>
                        {
                            option.PropertyChanged += OnOptionPropertyChanged;
                            return new ViewModelConfigurationOrderedOptionProperty(option, GetValueProvider(option.Name), option.IsSelected);
                        }));
        }

        /// <summary>
        /// configured is the same object as configuration, so the labels are changed on the
        /// caller's instance, not on a copy, and that instance is returned.
        /// </summary>
        private TestInformationConfiguration GetConfiguredTestInformation(TestInformationConfiguration configuration)
        {
            var configured = configuration;

            // Label properties are configurable, in order to substitute the field names (configurable fields) we want;
            // thus the "weird" curly braces here
            { configured.TestInformationOptions.Examiner.Label = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Examiner).Label; }
            { configured.TestInformationOptions.Location.Label = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Location).Label; }
            { configured.TestInformationOptions.Reliability.Label = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Reliability).Label; }
            { configured.TestInformationOptions.PhysicianName.Label = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Physician).Label; }

            return configured;
        }

        /// <summary>
        /// Maps an option name to a provider whose ValueFunc formats one field and gives an empty
        /// string when the principal is null; any other name returns null. Each provider is given
        /// the holder's Principal as it stands when this runs, so the test must be set before the
        /// collection is built.
        /// </summary>
        protected IPropertyValueProvider GetValueProvider(string propertyMoniker)
        {
            if (propertyMoniker == TestInformationOptions.TestDatePropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    // the value is pulled when called
                    ValueFunc = test => test == null ? "" : DateUtil.FormatDatePart(test.CreationDate)
                };

            if (propertyMoniker == TestInformationOptions.TestTimePropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : DateUtil.FormatTimePart(test.CreationDate)
                };

            if (propertyMoniker == TestInformationOptions.InstrumentPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.InstrumentDescription
                };

            if (propertyMoniker == TestInformationOptions.InstrumentSNPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.InstrumentSerialNumber
                };

            if (propertyMoniker == TestInformationOptions.InstrumentLastCalibrationPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : DateUtil.FormatDatePart(test.InstrumentCalibrationDate)
                };

            if (propertyMoniker == TestInformationOptions.LocationPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.FacilityName
                };

            if (propertyMoniker == TestInformationOptions.ExaminerPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.ExaminerName
                };

            if (propertyMoniker == TestInformationOptions.ReliabilityPropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.Reliability
                };

            if (propertyMoniker == TestInformationOptions.PhysicianNamePropertyName)
                return new PrincipalValueProvider<ModelEntity.Test>(testHolder.Principal)
                {
                    ValueFunc = test => test == null ? "" : test.PhysicianName
                };

            // Age is computed against the test's creation date, not today. This lambda reads
            // testHolder.Principal each time it is evaluated, and gives an empty string if either
            // the patient or the test is missing.
            if (propertyMoniker == TestInformationOptions.AgeAtTimeOfTestPropertyName)
                return new PrincipalValueProvider<ModelEntity.Patient>(patientHolder.Principal)
                {
                    ValueFunc = patient =>
                        patient == null || testHolder.Principal == null
                            ? ""
                            : DateUtil.FormatAge(patient.Birthdate, testHolder.Principal.CreationDate)
                };

            return null;
        }

        /// <summary>
        /// With null-conditional access, a null provider yields null instead of throwing; the two
        /// helpers below do the same for a null Session.
        /// </summary>
        protected ModelEntity.Patient GetPatient(IDataProvider dataProvider)
        {
            return dataProvider?.Patient;
        }

        protected ModelEntity.Test GetTest<T>(IDataProvider dataProvider) where T : ModelEntity.Test
        {
            return dataProvider?.Session?.FindTest<T>();
        }

        protected List<T> GetTests<T>(IDataProvider dataProvider) where T : ModelEntity.Test
        {
            return dataProvider?.Session?.FindTests<T>();
        }

        /// <summary>
        /// For audiometry, the first non-null among SoundAudiometry, Speech,
        /// AudiometryClassification and NoiseMonitoring wins. This branch reads
        /// dataProvider.Session.IsCompareSession directly, so it requires a non-null Session.
        /// </summary>
        private ModelEntity.Test GetTest(IDataProvider dataProvider, TestInformationType testInformationType)
        {
            if (testInformationType == TestInformationType.Audiometry)
            {
                // In a compare session, the first SoundAudiometry whose IsSecondary is not true is
                // used; both null and false qualify. For example, with tests [IsSecondary = true,
                // IsSecondary = null], the second one is picked. If none qualifies, or the list is
                // null, the other test kinds are tried.
                if (dataProvider.Session.IsCompareSession)
                {
                    return GetTests<SoundAudiometry>(dataProvider)?.Find(x => x.IsSecondary != true)
                           ?? GetTest<Speech>(dataProvider)
                           ?? GetTest<AudiometryClassification>(dataProvider)
                           ?? GetTest<NoiseMonitoring>(dataProvider);
                }

                return GetTest<SoundAudiometry>(dataProvider)
                       ?? GetTest<Speech>(dataProvider)
                       ?? GetTest<AudiometryClassification>(dataProvider)
                       ?? GetTest<NoiseMonitoring>(dataProvider);
            }

            if (testInformationType == TestInformationType.Tympanometry)
                return GetTest<IxtadorTympanometry.Domain.ModelEntities.Tympanometry>(dataProvider);

            if (testInformationType == TestInformationType.OAE)
                return GetTest<OAEScreenerTest>(dataProvider);

            if (testInformationType == TestInformationType.Otoscopy)
                return GetTest<IxtadorOtoscopy.Domain.ModelEntities.Otoscopy>(dataProvider);

            // Any other type uses FindTest for the base Test type.
            return GetTest<ModelEntity.Test>(dataProvider);
        }

        /// <summary>
        /// Refresh sorts by Position and applies the IsVisible filter again, so a moved or hidden
        /// option shows in the table at once.
        /// </summary>
        protected void OnOptionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            testInformationProperties.Refresh();
        }

        /// <summary>
        /// The holders and any disposable properties are released before the collection is cleared,
        /// which drops their references. The configuration is disposed only outside design mode,
        /// and base.Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            testHolder?.Dispose();
            patientHolder?.Dispose();
            
            foreach (var prop in testInformationPropertiesCollection)
            {
                (prop as IDisposable)?.Dispose();
            }
            
            testInformationPropertiesCollection?.Clear();
            testInformationProperties?.SortDescriptions.Clear();

            if (!designMode)
            {
                testInformationConfiguration?.Dispose();
            }
            
            base.Dispose();
        }
    }
}
