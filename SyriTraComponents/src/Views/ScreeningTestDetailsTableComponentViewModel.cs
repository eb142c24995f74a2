using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Screening (non-CB748) test details table component
    /// </summary>
    public class ScreeningTestDetailsTableComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Screening test details view model property name
        /// </summary>
        public static readonly string ScreeningTestDetailsTableViewModelPropertyName = GetPropertyName(p => p.ScreeningTestDetailsTableViewModel);

        /// <summary>
        /// Screening test details table view model property
        /// </summary>
        private readonly Property<ScreeningTestDetailsTableViewModel> screeningTestDetailsViewModelProperty;

        /// <summary>
        /// Non-CB748 test details table configuration holder
        /// </summary>
        private PrincipalHolder<ScreeningTestDetailsTableConfiguration> configurationHolder;

        /// <summary>
        /// Property factory
        /// </summary>
        private PropertyFactory<ScreeningTestDetailsTableComponentViewModel> propertyFactory;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Screening test details table configuration</param>
        /// <param name="dataProvider">Data provider</param>
        public ScreeningTestDetailsTableComponentViewModel(ScreeningTestDetailsTableConfiguration configuration, IDataProvider dataProvider)
        {
            // The design-time flag decides in Dispose whether the configuration is also disposed.
            designMode = dataProvider.IsDesignTime;

            // The holder only keeps the configuration for disposal; no handlers are registered on
            // it.
            configurationHolder = new PrincipalHolder<ScreeningTestDetailsTableConfiguration>(configuration);

            propertyFactory = new PropertyFactory<ScreeningTestDetailsTableComponentViewModel>(OnPropertyChangedEvent);
            // The table view model is built from the data provider alone and raises change notices
            // through OnPropertyChangedEvent under the name computed above.
            propertyFactory.CreateProperty(ScreeningTestDetailsTableViewModelPropertyName,
                                            out screeningTestDetailsViewModelProperty,
                                            new ScreeningTestDetailsTableViewModel(dataProvider));
        }

        /// <summary>
        /// Screening (non-CB748) test details table view model data binding.
        /// </summary>
        public ScreeningTestDetailsTableViewModel ScreeningTestDetailsTableViewModel
        {
            get { return screeningTestDetailsViewModelProperty.Value; }
            // Assigning a new table view model goes through the property so bindings are notified;
            // the old one is not disposed here.
            set { screeningTestDetailsViewModelProperty.Value = value; }
        }

        /// <summary>
        /// Gets the name of the property using an expression.
        /// </summary>
        /// <param name="propertyExpression">Expression referencing a property.</param>
        /// <returns>String representation of the property's name.</returns>
        private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<ScreeningTestDetailsTableComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <inheritdoc />
        public override bool IsChanged()
        {
            // The changed state comes only from the table view model; configuration edits are not
            // counted.
            return screeningTestDetailsViewModelProperty.Value.IsChanged();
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
            ScreeningTestDetailsTableViewModel?.Dispose();
        }
    }
}
