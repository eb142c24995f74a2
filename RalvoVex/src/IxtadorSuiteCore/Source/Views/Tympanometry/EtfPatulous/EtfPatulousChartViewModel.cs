/*
 * Holds the state for one patulous tympanometry chart: the ear, the measured points and the two
 * axis ranges. Each value lives in a Property created by the PropertyFactory, which is given
 * OnPropertyChangedEvent. UpdateData fills all four values from one EtfPatulousTympanometry,
 * taking points only from its first data entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous
{
    public class EtfPatulousChartViewModel : ViewModel
    {
        /// <summary>
        /// Property names are resolved once from lambda expressions, so they follow renames of the
        /// properties instead of relying on hand-typed strings.
        /// </summary>
        private static readonly string EarPropertyName = GetPropertyName(p => p.Ear);
        private static readonly string PointsProperty = GetPropertyName(p => p.Points);
        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);
        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);

        private readonly Property<Ear> earProperty;
        private readonly Property<ObservableCollection<XyPair>> pointsProperty;
        private readonly Property<DoubleRange> xAxisRangeProperty;
        private readonly Property<DoubleRange> yAxisRangeProperty;
        private PropertyFactory<EtfPatulousChartViewModel> propertyFactory;

        public EtfPatulousChartViewModel()
        {
            // The factory gets OnPropertyChangedEvent first, and each CreateProperty binds a
            // backing field to a name. Ear starts as Right and Points as an empty collection, so
            // Points is not null before UpdateData runs. The axis ranges get no initial value
            // here.
            propertyFactory = new PropertyFactory<EtfPatulousChartViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, Ear.Right);
            propertyFactory.CreateProperty(PointsProperty, out pointsProperty, new ObservableCollection<XyPair>());
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty);
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty);
        }

        /// <summary>
        /// Returns the instance itself so a binding can pass the view model on as an object, for
        /// example to the series provider's AddSeries, which draws only for this type.
        /// </summary>
        public EtfPatulousChartViewModel DataSeriesProvider => this;

        public Ear Ear
        {
            get => earProperty.Value;
            set => earProperty.Value = value;
        }

        public ObservableCollection<XyPair> Points => pointsProperty.Value;

        public DoubleRange XAxisRange => xAxisRangeProperty.Value;

        public DoubleRange YAxisRange => yAxisRangeProperty.Value;

        /// <summary>
        /// Kept public and static so other code, such as the Stroke binding in the series provider,
        /// can name this class's properties in the same checked way.
        /// </summary>
        public static string GetPropertyName(Expression<Func<EtfPatulousChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The axis ranges are copied from the test's minimum and maximum values. For example,
        /// minimum -400 and maximum 200 give a DoubleRange from -400 to 200.
        /// </summary>
        public void UpdateData(EtfPatulousTympanometry etfPatulousTympanometry)
        {
            xAxisRangeProperty.Value = new DoubleRange(etfPatulousTympanometry.XAxisMinimum, etfPatulousTympanometry.XAxisMaximum);
            yAxisRangeProperty.Value = new DoubleRange(etfPatulousTympanometry.YAxisMinimum, etfPatulousTympanometry.YAxisMaximum);
            earProperty.Value = etfPatulousTympanometry.Ear;
            // A new collection is built and assigned instead of editing the current one, so any
            // consumer of Points receives a whole new set.
            var points = new ObservableCollection<XyPair>();
            // Only the first EtfPatulousData entry is charted. When there are no entries, or that
            // entry has null Points, an empty collection is assigned.
            var patulousPoints = etfPatulousTympanometry.EtfPatulousData.FirstOrDefault()?.Points;

            if (patulousPoints != null)
            {
                foreach (var patulousPoint in patulousPoints)
                {
                    points.Add(patulousPoint.ToXyPair());
                }
            }

            pointsProperty.Value = points;
        }
    }
}
