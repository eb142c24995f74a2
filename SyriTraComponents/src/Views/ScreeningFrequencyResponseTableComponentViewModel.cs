using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    ///     Screening Frequency Response (audiogram) Table View Model
    /// </summary>
    public class ScreeningFrequencyResponseTableComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Screening frequency response property name
        /// </summary>
        public static readonly string ScreeningFrequencyResponseTableViewModelPropertyName =
            GetPropertyName(p => p.ScreeningFrequencyResponseTableViewModel);

        /// <summary>
        /// Screening frequency response table view model property
        /// </summary>
        private readonly Property<ScreeningFrequencyResponseTableViewModel> screeningFrequencyResponseViewModelProperty;

        /// <summary>
        /// Screening frequency response table configuration holder
        /// </summary>
        private PrincipalHolder<ScreeningFrequencyResponseTableConfiguration> configurationHolder;

        /// <summary>
        /// Property factory
        /// </summary>
        private PropertyFactory<ScreeningFrequencyResponseTableComponentViewModel> propertyFactory;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Screening frequency response table configuration</param>
        /// <param name="dataProvider">Data provider</param>
        public ScreeningFrequencyResponseTableComponentViewModel(ScreeningFrequencyResponseTableConfiguration configuration, IDataProvider dataProvider)
        {
            // The design-time flag decides in Dispose whether the configuration is also disposed.
            designMode = dataProvider.IsDesignTime;

            // The holder only keeps the configuration for disposal; no handlers are registered on
            // it.
            configurationHolder = new PrincipalHolder<ScreeningFrequencyResponseTableConfiguration>(configuration);

            propertyFactory = new PropertyFactory<ScreeningFrequencyResponseTableComponentViewModel>(OnPropertyChangedEvent);
            // The table view model is built from the data provider alone and raises change notices
            // through OnPropertyChangedEvent under the name computed above.
            propertyFactory.CreateProperty(ScreeningFrequencyResponseTableViewModelPropertyName,
                                            out screeningFrequencyResponseViewModelProperty,
                                            new ScreeningFrequencyResponseTableViewModel(dataProvider));
        }

        /// <summary>
        /// Property for the screening frequency response table view model.
        /// </summary>
        public ScreeningFrequencyResponseTableViewModel ScreeningFrequencyResponseTableViewModel => screeningFrequencyResponseViewModelProperty.Value;

        /// <summary>
        /// Gets the name of the property using an expression.
        /// </summary>
        /// <param name="propertyExpression">Expression referencing a property.</param>
        /// <returns>String representation of the property's name.</returns>
        private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<ScreeningFrequencyResponseTableComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <inheritdoc />
        public override bool IsChanged()
        {
            // The changed state comes only from the table view model; configuration edits are not
            // counted.
            return screeningFrequencyResponseViewModelProperty.Value.IsChanged();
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
            ScreeningFrequencyResponseTableViewModel?.Dispose();
        }
    }
}
