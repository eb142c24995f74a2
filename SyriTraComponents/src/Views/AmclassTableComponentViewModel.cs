/*
 * Exposes an AmclassTableViewModel, built from the data provider alone, as one bindable property
 * of a report component, and keeps the table configuration in a PrincipalHolder for disposal.
 * Change detection is delegated to the inner view model, and Dispose releases the base, factory,
 * holder, configuration (outside design mode) and inner view model in that order.
 */
#region using Directives

using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;

#endregion

namespace ValbeLia.SyriTra.Views
{
    public class AmclassTableComponentViewModel : ReportComponentViewModel
    {
        #region Properties

        public static readonly string AmclassTableViewModelPropertyName = GetPropertyName(x => x.AmclassTableViewModel);

        #endregion Properties

        #region Fields

        /// <summary>
        /// Holds the configuration only so it can be released in Dispose; nothing here reads its
        /// contents.
        /// </summary>
        private PrincipalHolder<AmclassTableConfiguration> configurationHolder;

        private readonly Property<AmclassTableViewModel> amclassTableViewModelProperty;

        private PropertyFactory<AmclassTableComponentViewModel> propertyFactory;
        #endregion Fields

        #region Constructors

        public AmclassTableComponentViewModel(AmclassTableConfiguration configuration, IDataProvider dataProvider)
        {
            // Design mode decides later whether Dispose also disposes the configuration.
            designMode = dataProvider.IsDesignTime;
            configurationHolder = new PrincipalHolder<AmclassTableConfiguration>(configuration);
            propertyFactory = new PropertyFactory<AmclassTableComponentViewModel>(OnPropertyChangedEvent);
            // The inner view model gets only the data provider, not the configuration; its change
            // state is reset next, so IsChanged starts from the reset state.
            propertyFactory.CreateProperty(AmclassTableViewModelPropertyName, out amclassTableViewModelProperty, new AmclassTableViewModel(dataProvider));
            amclassTableViewModelProperty.Value?.ResetIsChanged();
        }

        #endregion Constructors

        public AmclassTableViewModel AmclassTableViewModel
        {
            get => amclassTableViewModelProperty.Value;
            set => amclassTableViewModelProperty.Value = value;
        }

        #region Private Methods

        private static string GetPropertyName(Expression<Func<AmclassTableComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion Private Methods

        /// <summary>
        /// Result is entirely the inner view model's change state.
        /// </summary>
        public override bool IsChanged()
        {
            return amclassTableViewModelProperty.Value.IsChanged();
        }
        #region IDisposable interface

        /// <summary>
        /// The base class is disposed first here; the inner view model is read through its property
        /// after the factory has been disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            configurationHolder.Dispose();
            // The configuration is disposed only outside design mode.
            if (!designMode)
            {
                configurationHolder.Principal?.Dispose();
            }

            AmclassTableViewModel?.Dispose();
        }

        #endregion
    }
}
