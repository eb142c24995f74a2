/*
 * Builds a report component that exposes two tympanometry screening view models, a single one and
 * a combined one, along with ear and probe-tone header texts and a flag for whether the reference
 * is displayed. Through PrincipalHolder registrations, changes to the configuration's Layout and
 * ProbeTone and to the TympReference option's IsSelected are raised again under the names
 * EarHeader, ProbeToneHeader and DisplayReference. Both child view models are built once in the
 * constructor by helper methods that also record them in lists. They are then stored in
 * factory-made properties that report changes through OnPropertyChangedEvent. Dispose detaches the
 * handlers and disposes the holders, the child view models, the configuration (outside design
 * mode) and the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.SyteRio.Views
{
    public class TympanometryScreeningComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// The name is computed once from the expression, so the key given to the property factory
        /// matches the public property it backs.
        /// </summary>
        public static readonly string ScreeningTympViewModelPropertyName =
            GetPropertyName(p => p.ScreeningTympViewModel);

        public static readonly string ScreeningTympanometryCombinedViewModelPropertyName =
            GetPropertyName(p => p.ScreeningTympanometryCombinedViewModel);

        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        /// <summary>
        /// This separate holder watches the nested TympReference option, so that its IsSelected
        /// changes can be forwarded as DisplayReference.
        /// </summary>
        private readonly PrincipalHolder<Option> displayReferenceHolder;
        private readonly Property<ScreeningTympViewModel> screeningTympViewModelProperty;
        private readonly Property<ScreeningTympanometryCombinedViewModel> screeningTympanometryCombinedViewModelProperty;
        private readonly PropertyFactory<TympanometryScreeningComponentViewModel> propertyFactory;
        /// <summary>
        /// Every child view model made by the Create methods is recorded here so that Dispose can
        /// reach it.
        /// </summary>
        private List<ScreeningTympViewModel> screeningTympVMList;
        private List<ScreeningTympanometryCombinedViewModel> screeningTympCombinedVMList;

        public TympanometryScreeningComponentViewModel(ScreeningConfiguration configuration, IDataProvider dataProvider)
        {
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));

            // Dispose uses this flag to decide whether the configuration object itself gets
            // disposed.
            designMode = dataProvider.IsDesignTime;

            configurationHolder = new PrincipalHolder<ScreeningConfiguration>(configuration);
            configurationHolder.Add(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.EarHeader)));
            configurationHolder.Add(p => p.ProbeTone, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.ProbeToneHeader)));

            displayReferenceHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.TympReference);
            displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.DisplayReference)));

            screeningTympVMList = new List<ScreeningTympViewModel>();
            screeningTympCombinedVMList = new List<ScreeningTympanometryCombinedViewModel>();

            propertyFactory = new PropertyFactory<TympanometryScreeningComponentViewModel>(OnPropertyChangedEvent);

            // The configurationHolder must already be assigned at this point, because both Create
            // methods read configurationHolder.Principal.
            propertyFactory.CreateProperty(ScreeningTympViewModelPropertyName, out this.screeningTympViewModelProperty, CreateScreeningTympViewModel(dataProvider));
            propertyFactory.CreateProperty(ScreeningTympanometryCombinedViewModelPropertyName, out this.screeningTympanometryCombinedViewModelProperty, CreateScreeningTympanometryCombinedViewModel(dataProvider));
        }

        /// <summary>
        /// The value is read fresh from the configuration on every access, and the Layout handler
        /// registered in the constructor raises the change for it.
        /// </summary>
        public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

        public string ProbeToneHeader => configurationHolder.Principal.ProbeTone.LinguaFranca;

        public bool DisplayReference => configurationHolder.Principal.ScreeningGraphOptions.TympReference.IsSelected;

        public ScreeningTympViewModel ScreeningTympViewModel
        {
            get { return this.screeningTympViewModelProperty.Value; }
        }

        public ScreeningTympanometryCombinedViewModel ScreeningTympanometryCombinedViewModel
        {
            get { return this.screeningTympanometryCombinedViewModelProperty.Value; }
        }


        /// <summary>
        /// Builds the view model from the holder's configuration and records it in the list before
        /// returning it to the property factory.
        /// </summary>
        private ScreeningTympViewModel CreateScreeningTympViewModel(IDataProvider dataProvider)
        {
            var vm = new ScreeningTympViewModel(configurationHolder.Principal, dataProvider);
            screeningTympVMList.Add(vm);
            return vm;

        }
        private ScreeningTympanometryCombinedViewModel CreateScreeningTympanometryCombinedViewModel(IDataProvider dataProvider)
        {
            var vm = new ScreeningTympanometryCombinedViewModel(configurationHolder.Principal, dataProvider);
            screeningTympCombinedVMList.Add(vm);
            return vm;

        }
        #region Helper

        /// <summary>
        /// The Func&lt;..., object&gt; signature lets value-type properties such as
        /// DisplayReference be passed as well, with the compiler wrapping the bool in a conversion
        /// inside the expression tree.
        /// </summary>
        private static string GetPropertyName(
            Expression<Func<TympanometryScreeningComponentViewModel, object>> propertyExpression)
        {
            return ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion
        #region Dispose
        public override void Dispose()
        {
            configurationHolder.Remove(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.EarHeader)));
            configurationHolder.Remove(p => p.ProbeTone, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.ProbeToneHeader)));
            displayReferenceHolder.Remove(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((TympanometryScreeningComponentViewModel x) => x.DisplayReference)));
            configurationHolder?.Dispose();
            displayReferenceHolder?.Dispose();
            ScreeningTympViewModel?.Dispose();
            ScreeningTympanometryCombinedViewModel?.Dispose();

            // At design time the configuration object is left undisposed.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }
            // Disposes each view model recorded by CreateScreeningTympViewModel, then empties the
            // list so that no references remain.
            foreach (var vm in screeningTympVMList)
            {
                vm?.Dispose();
            }
            screeningTympVMList.Clear();
            foreach (var vm1 in screeningTympCombinedVMList)
            {
                vm1?.Dispose();
            }
            screeningTympCombinedVMList.Clear();
            propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion
    }
}
