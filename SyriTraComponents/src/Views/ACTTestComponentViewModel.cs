/*
 * Wraps an ACT test view model so it can sit in a report as a component. The constructor wraps the
 * configuration in a principal holder, builds the inner view model from that configuration and the
 * data provider, loads its data, and stores it in a property created through a property factory,
 * which is what ACTTestViewModel reads. Dispose tears these parts down in turn and keeps the
 * configuration itself alive only at design time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;

namespace ValbeLia.SyriTra.Views
{
    public class ACTTestComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Resolved once for the type from the lambda, giving the name of the ACTTestViewModel
        /// property; this name is passed to CreateProperty in the constructor.
        /// </summary>
        private static readonly string ACTTestViewModelPropertyName
            = GetPropertyName(x => x.ACTTestViewModel);

        private readonly Property<ACTTestViewModel> actTestViewModelProperty;
        private readonly PrincipalHolder<ACTTestConfiguration> configurationHolder;
        private readonly MappedViewModelPrincipalProperty<ACTTestConfiguration, string, Ear> headerProperty;
        private readonly IDataProvider dataProvider;
        private readonly bool designMode;
        private PropertyFactory<AudiogramComponentViewModel> propertyFactory;

        public ACTTestComponentViewModel(
            ACTTestConfiguration configuration,
            IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider.VerifyMandatoryArgument(nameof(dataProvider));
            // Read once here; Dispose uses it to decide whether the configuration object itself
            // gets disposed.
            this.designMode = this.dataProvider.IsDesignTime;
            this.configurationHolder = new PrincipalHolder<ACTTestConfiguration>(configuration);
            this.propertyFactory = new PropertyFactory<AudiogramComponentViewModel>(OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(
                ACTTestViewModelPropertyName,
                out this.actTestViewModelProperty,
                this.CreateACTTestViewModel());
        }

        public ACTTestViewModel ACTTestViewModel => this.actTestViewModelProperty.Value;

        private ACTTestViewModel CreateACTTestViewModel()
        {
            // Built for TestType.ACT with left horizontal alignment, and UpdateData runs before
            // returning so the component starts out with loaded data.
            var viewModel = new ACTTestViewModel(
                this.configurationHolder.Principal,
                this.dataProvider,
                TestType.ACT,
                this.designMode,
                HorizontalAlignment.Left);

            viewModel.UpdateData();

            return viewModel;
        }


        private static string GetPropertyName(
            Expression<Func<ACTTestComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();
            this.configurationHolder.Dispose();
            this.ACTTestViewModel.Dispose();

            // At design time the configuration is not disposed, so it stays usable after this
            // component goes away.
            if (!this.designMode)
            {
                this.configurationHolder.Principal.Dispose();
            }
        }
    }
}
