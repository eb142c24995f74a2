using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Screening hearing range table component
    /// </summary>
    public class ScreeningHearingRangeTableComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Screening hearing range view model property name
        /// </summary>
        public static readonly string ScreeningHearingRangeTableViewModelPropertyName = GetPropertyName(x => x.ScreeningHearingRangeTableViewModel);

        /// <summary>
        /// Screening hearing range table view model property
        /// </summary>
        private readonly Property<ScreeningHearingRangeTableViewModel> screeningHearingRangeTableViewModelProperty;

        /// <summary>
        /// Screening hearing range table configuration holder
        /// </summary>
        private PrincipalHolder<ScreeningHearingRangeTableConfiguration> configurationHolder;

        /// <summary>
        /// Property factory
        /// </summary>
        private PropertyFactory<ScreeningHearingRangeTableComponentViewModel> propertyFactory;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Screening hearing range table configuration</param>
        /// <param name="dataProvider">Data provider</param>
        public ScreeningHearingRangeTableComponentViewModel(ScreeningHearingRangeTableConfiguration configuration, IDataProvider dataProvider)
        {
            // The design-time flag decides in Dispose whether the configuration is also disposed.
            designMode = dataProvider.IsDesignTime;

            // The holder only keeps the configuration for disposal; no handlers are registered on
            // it.
            configurationHolder = new PrincipalHolder<ScreeningHearingRangeTableConfiguration>(configuration);

            propertyFactory = new PropertyFactory<ScreeningHearingRangeTableComponentViewModel>(OnPropertyChangedEvent);
            // The table view model is built from the data provider alone and raises change notices
            // through OnPropertyChangedEvent under the name computed above.
            propertyFactory.CreateProperty(ScreeningHearingRangeTableViewModelPropertyName,
                                            out screeningHearingRangeTableViewModelProperty,
                                            new ScreeningHearingRangeTableViewModel(dataProvider));
        }

        /// <summary>
        /// Screening hearing range table view model data binding.
        /// </summary>
        public ScreeningHearingRangeTableViewModel ScreeningHearingRangeTableViewModel
        {
            get { return screeningHearingRangeTableViewModelProperty.Value; }
            // Assigning a new table view model goes through the property so bindings are notified;
            // the old one is not disposed here.
            set { screeningHearingRangeTableViewModelProperty.Value = value; }
        }

        /// <summary>
        /// Gets the name of the property using an expression.
        /// </summary>
        /// <param name="propertyExpression">Expression referencing a property.</param>
        /// <returns>String representation of the property's name.</returns>
        private static string GetPropertyName(Expression<System.Func<ScreeningHearingRangeTableComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <inheritdoc />
        public override bool IsChanged()
        {
            // The changed state comes only from the table view model; configuration edits are not
            // counted.
            return screeningHearingRangeTableViewModelProperty.Value.IsChanged();
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            base.Dispose();

            // The factory is disposed before the view model, so later notices from the property
            // are no longer forwarded.
            propertyFactory.Dispose();

            // Outside design time the configuration is disposed; the null checks cover a missing
            // holder or configuration.
            if (!designMode)
            {
                // Reset property in suite session configuration that shouldn't with next graphics view focus shift.
                configurationHolder?.Principal?.Dispose();
            }

            // The table view model is read through the property after the factory is disposed, so
            // the null check guards against an empty value.
            ScreeningHearingRangeTableViewModel?.Dispose();
        }
    }
}
