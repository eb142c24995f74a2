/*
 * Presents one patulous tympanometry test as display text for one graph cell, and owns the
 * EtfPatulousChartViewModel that draws its curve. UpdateData derives the status, pressure, probe
 * tone and test condition strings from the test's first data entry. UpdateNoMatchingData sets
 * these strings to a no-data phrase. The chart view model is created in the constructor, updated
 * whenever data is present or empty, and disposed together with this object.
 */
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous
{
    public class EtfPatulousDataViewModel : VariableGraphViewModel
    {
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.Ear);
        public static readonly string ImmittanceStatusPropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.ImmittanceStatus);
        public static readonly string IsTestedPropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.IsTested);
        public static readonly string PressurePropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.Pressure);
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.ProbeTone);
        public static readonly string TestConditionPropertyName = TypeUtil.GetPropertyName<EtfPatulousDataViewModel>(p => p.TestCondition);

        private readonly Property<Ear> earProperty;
        private readonly Property<string> immittanceStatusProperty;
        private readonly Property<bool> isTestedProperty;
        private readonly Property<string> pressureProperty;
        private readonly Property<string> probeToneProperty;
        private readonly Property<string> testConditionProperty;
        private readonly PropertyFactory<EtfPatulousDataViewModel> propertyFactory;
        private readonly EtfPatulousChartViewModel etfPatulousChartViewModel;

        public EtfPatulousDataViewModel()
        {
            // Every property is registered with the factory so that a change raises
            // OnPropertyChangedEvent. Only IsTested is given an explicit initial value (false).
            propertyFactory = new PropertyFactory<EtfPatulousDataViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty);
            propertyFactory.CreateProperty(ImmittanceStatusPropertyName, out immittanceStatusProperty);
            propertyFactory.CreateProperty(IsTestedPropertyName, out isTestedProperty, false);
            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty);
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty);
            propertyFactory.CreateProperty(TestConditionPropertyName, out testConditionProperty);
            etfPatulousChartViewModel = new EtfPatulousChartViewModel();
        }

        public Ear Ear
        {
            get => earProperty.Value;
            set => earProperty.Value = value;
        }

        /// <summary>
        /// The chart view model is created once and reused across UpdateData calls; it is never
        /// replaced.
        /// </summary>
        public EtfPatulousChartViewModel EtfPatulousChartViewModel => etfPatulousChartViewModel;

        public string ImmittanceStatus => immittanceStatusProperty.Value;

        public bool IsTested => isTestedProperty.Value;

        public string Pressure => pressureProperty.Value;

        public string ProbeTone
        {
            get => probeToneProperty.Value;
            set => probeToneProperty.Value = value;
        }

        public string TestCondition
        {
            get => testConditionProperty.Value;
            set => testConditionProperty.Value = value;
        }
        
        /// <summary>
        /// UpdateData is called once per test by the list view model when it builds its graphs.
        /// </summary>
        public void UpdateData(EtfPatulousTympanometry tympanometry)
        {
            // A null test only clears IsTested and returns early. The ear, the strings and the
            // chart keep whatever values they had before.
            if (tympanometry == null)
            {
                isTestedProperty.Value = false;
                return;
            }
            
            earProperty.Value = tympanometry.Ear;
            // When the test has no data entries, the text fields show the no-data phrase. The
            // chart is still updated so that its ear and axis ranges match the test and its points
            // become empty.
            if (!tympanometry.EtfPatulousData.Any())
            {
                UpdateNoMatchingData();
                etfPatulousChartViewModel.UpdateData(tympanometry);
                return;
            }

            // Every text field reads the first data entry only. The status adds the first letter
            // of the ear's enum name, so Ear.Right gives "<moniker> - R".
            immittanceStatusProperty.Value = $"{tympanometry.EtfPatulousData.First().Immittance.Moniker} - {tympanometry.Ear.ToString().Substring(0, 1)}";
            isTestedProperty.Value = true;
            // The pressure value is followed by the localized daPa phrase from Resources.
            pressureProperty.Value = $"{tympanometry.EtfPatulousData.First().Pressure} {Resources.daPaPhrase}";
            probeToneProperty.Value = tympanometry.ProbeTone.ToString();
            testConditionProperty.Value = tympanometry.EtfPatulousData.First().PatulousTestConditionType.Label;

            etfPatulousChartViewModel.UpdateData(tympanometry);
        }
        
        /// <summary>
        /// Sets IsTested to false and sets all four text fields to the localized no-data phrase.
        /// ProbeTone is overwritten as well, even when it was set just before through the object
        /// initializer.
        /// </summary>
        public void UpdateNoMatchingData()
        {
            isTestedProperty.Value = false;
            var noDataPhrase = Resources.NoDataPhrase;

            probeToneProperty.Value = noDataPhrase;
            immittanceStatusProperty.Value = noDataPhrase;
            pressureProperty.Value = noDataPhrase;
            testConditionProperty.Value = noDataPhrase;
        }

        /// <summary>
        /// Disposes the owned chart view model after the factory, because this object created the
        /// chart view model and nothing else releases it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
            etfPatulousChartViewModel.Dispose();
        }
    }
}
