namespace ValbeLia.SyteRio.Views
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCoreReporting.Views;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic;

    /// <summary>
    /// The view model for a tympanometry graph report component.
    /// </summary>
    public class TympanometryGraphComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// The name of the <see cref="DiagnosticTympanometryViewModel"/> property.
        /// </summary>
        private static readonly string DiagnosticTympanometryViewModelPropertyName = GetPropertyName(p => p.DiagnosticTympanometryViewModel);

        /// <summary>
        /// The name of the <see cref="DiagnosticTympanometryCombinedViewModel"/> property.
        /// </summary>
        private static readonly string DiagnosticTympanometryCombinedViewModelPropertyName = GetPropertyName(p => p.DiagnosticTympanometryCombinedViewModel);

        /// <summary>
        /// The name of the <see cref="AdmittanceStatusHeader" /> property.
        /// </summary>
        private static readonly string AdmittanceStatusHeaderPropertyName = GetPropertyName(p => p.AdmittanceStatusHeader);

        /// <summary>
        /// The property that stores the <see cref = "DiagnosticTympanometryViewModel" />.
        /// </summary>
        private readonly Property<DiagnosticTympanometryViewModel> diagnosticTympanometryViewModelProperty;

        /// <summary>
        /// The property that stores the <see cref = "DiagnosticTympanometryCombinedViewModel" />.
        /// </summary>
        private readonly Property<DiagnosticTympanometryCombinedViewModel> diagnosticTympanometryCombinedViewModelProperty;

        /// <summary>
        /// The property that stores the <see cref = "AdmittanceStatusHeader" /> text.
        /// </summary>
        private readonly Property<string> admittanceStatusHeaderProperty;

        /// <summary>
        /// A factory that provides properties and hooks them up to the <see cref="ReportComponentViewModel.OnPropertyChangedEvent" />.
        /// </summary>
        private readonly PropertyFactory<TympanometryGraphComponentViewModel> propertyFactory;

        /// <summary>
        /// A principal holder for the tympanometry graph configuration
        /// </summary>
        private readonly PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;

        /// <summary>
        /// A principal holder for the reference option.
        /// </summary>
        private readonly PrincipalHolder<Option> displayReferenceHolder;

        /// <summary>
        /// Holds a list of the tests view models
        /// </summary>
        private System.Collections.Generic.List<DiagnosticTympanometryViewModel> diagTympViewModelList;

        /// <summary>
        /// Holds a list of the combined tests view models
        /// </summary>
        private System.Collections.Generic.List<DiagnosticTympanometryCombinedViewModel> diagTympCombinedViewModelList;

        /// <summary>
        /// Initializes a new instance of the <see cref="TympanometryGraphComponentViewModel" /> class.
        /// </summary>
        /// <param name="configuration">The configuration defining the component.</param>
        /// <param name="dataProvider">The data provider providing testing context data.</param>
        public TympanometryGraphComponentViewModel(TympanometryGraphConfiguration configuration, ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider)
        {
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            this.designMode = dataProvider.IsDesignTime;

            this.configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            // These handlers raise change notifications for the derived headers, so the bindings
            // refresh when the report settings are edited. EarHeader follows Layout,
            // ProbeToneHeader follows ProbeTone, and DisplayReference follows
            // TympReference.IsSelected.
            this.configurationHolder.Add(p => p.Layout, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)));
            this.configurationHolder.Add(p => p.ProbeTone, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.ProbeToneHeader)));
            // This watches the TympReference option object that the configuration holds at
            // construction time. If that option is replaced later, DisplayReference will no longer
            // get notifications.
            this.displayReferenceHolder = new PrincipalHolder<Option>(this.configurationHolder.Principal.TympanometryGraphOptions.TympReference);
            this.displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));

            // These lists belong to this instance. When the instance is disposed, it disposes and
            // clears the view models that it created itself.
            diagTympViewModelList = new System.Collections.Generic.List<DiagnosticTympanometryViewModel>();
            diagTympCombinedViewModelList = new System.Collections.Generic.List<DiagnosticTympanometryCombinedViewModel>();

            // The lists must be created before the CreateProperty calls below, because the Create
            // methods add to them. If the order were swapped, those calls would throw a
            // NullReferenceException.
            this.propertyFactory = new PropertyFactory<TympanometryGraphComponentViewModel>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(
                DiagnosticTympanometryViewModelPropertyName, 
                out this.diagnosticTympanometryViewModelProperty, 
                CreateDiagnosticTympanometryViewModel(configuration, dataProvider));
            this.propertyFactory.CreateProperty(
                DiagnosticTympanometryCombinedViewModelPropertyName, 
                out this.diagnosticTympanometryCombinedViewModelProperty, 
                CreateDiagnosticTympanometryCombinedViewModel(configuration, dataProvider));
            this.propertyFactory.CreateProperty(
                AdmittanceStatusHeaderPropertyName, 
                out this.admittanceStatusHeaderProperty, 
                GetAdmittanceStatusText(configuration, dataProvider));
        }

        /// <summary>
        /// Gets the ear header text.
        /// </summary>
        public string EarHeader
        {
            get
            {
                return this.configurationHolder.Principal.Layout.LinguaFranca;
            }
        }

        /// <summary>
        /// Gets the admittance status header text.
        /// </summary>
        public string AdmittanceStatusHeader
        {
            get
            {
                return this.admittanceStatusHeaderProperty.Value;
            }
        }

        /// <summary>
        /// Gets the probe tone header text.
        /// </summary>
        public string ProbeToneHeader
        {
            get
            {
                return this.configurationHolder.Principal.ProbeTone.LinguaFranca;
            }
        }

        /// <summary>
        /// Gets the display reference binding flag value.
        /// </summary>
        public bool DisplayReference
        {
            get
            {
                return this.configurationHolder.Principal.TympanometryGraphOptions.TympReference.IsSelected;
            }
        }

        /// <summary>
        /// Gets the diagnostic tympanometry view model control if applicable.
        /// </summary>
        public DiagnosticTympanometryViewModel DiagnosticTympanometryViewModel
        {
            get
            {
                return this.diagnosticTympanometryViewModelProperty.Value;
            }
        }

        /// <summary>
        /// Gets the diagnostic tympanometry combined view model control if applicable.
        /// </summary>
        public DiagnosticTympanometryCombinedViewModel DiagnosticTympanometryCombinedViewModel
        {
            get
            {
                return this.diagnosticTympanometryCombinedViewModelProperty.Value;
            }
        }

        /// <summary>
        /// create DiagnosticTympanometryViewModel instance
        /// </summary>
        /// <param name="configuration">report configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <returns>DiagnosticTympanometryViewModel instance</returns>
        private DiagnosticTympanometryViewModel CreateDiagnosticTympanometryViewModel(TympanometryGraphConfiguration configuration, ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider)
        {
            // Each view model is also recorded in the instance list, so that Dispose can release it.
            DiagnosticTympanometryViewModel moduleViewModel = new DiagnosticTympanometryViewModel(configuration, dataProvider);
            diagTympViewModelList.Add(moduleViewModel);

            return moduleViewModel;
        }

        /// <summary>
        /// create DiagnosticTympanometryCombinedViewModel instance
        /// </summary>
        /// <param name="configuration">report configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <returns>DiagnosticTympanometryCombinedViewModel instance</returns>
        private DiagnosticTympanometryCombinedViewModel CreateDiagnosticTympanometryCombinedViewModel(TympanometryGraphConfiguration configuration, ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider)
        {
            DiagnosticTympanometryCombinedViewModel moduleViewModel = new DiagnosticTympanometryCombinedViewModel(configuration, dataProvider);
            diagTympCombinedViewModelList.Add(moduleViewModel);

            return moduleViewModel;
        }

        /// <summary>
        /// Get property name
        /// </summary>
        /// <param name="propertyExpression">an expression that defines the property</param>
        /// <returns>the property name</returns>
        private static string GetPropertyName(Expression<Func<TympanometryGraphComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression); 
        }

        /// <summary>
        /// get status text
        /// </summary>
        /// <param name="configuration">tympanometry configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <returns>status text</returns>
        private static string GetAdmittanceStatusText(TympanometryGraphConfiguration configuration, ValbeLia.IxtadorCore.Domain.Model.IDataProvider dataProvider)
        {
            // Builds a short label from the session's tests at the configured probe tone, either
            // as a bare status or as the status plus "tm" or "a". It returns empty when there is
            // no session or no matching test. An empty label also comes back when the ear layout
            // is Both and more than two tests match, because only one or two tests are handled
            // below.
            System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry> tmList = new System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry>();
            System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry> wbList = new System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry>();

            // Diagnostic Tympanometry Test 
            if (!configuration.IsWideBand)
            {
                // get list of Tympanometry baseed on ear side otherwise test for the given probe tone
                tmList = Equals(configuration.Layout, Ear.Both) ? dataProvider.Session?.FindTests((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.ProbeTone, configuration.ProbeTone)) : dataProvider.Session?.FindTests((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.Ear, configuration.Layout) && Equals(x.ProbeTone, configuration.ProbeTone));
            }
            else if (configuration.IsWideBand)
            {
                // A null predicate is passed when the layout is Both, so every wide-band test in
                // the session is taken, whatever its ear. For a single ear, the tests are filtered
                // by ear only. The probe tone is picked later from each test's own standard
                // results.
                wbList = Equals(configuration.Layout, Ear.Both) ? dataProvider.Session?.FindTests<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry>(null) : dataProvider.Session?.FindTests((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry x) => Equals(x.Ear, configuration.Layout));

                // check list is valid
                if (wbList == null)
                {
                    return string.Empty;
                }

                // Diagnostic Wide Band Tympanometry Test 
                if (wbList.Count > 0)
                {
                    // For wide-band tests, only the first two tests found are read. The first is
                    // always used. The second is used only when the layout is Both, and it is
                    // taken as the other ear. Any further tests are ignored.
                    ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry stdWbTest = wbList[0];
                    ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry comWbTest = null;

                    // Keep the combined second one
                    if (wbList.Count > 1)
                    {
                        comWbTest = wbList[1];
                    }

                    // Add the right tests to the tm list
                    ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone tone = configuration.ProbeTone;
                    // At most one of these four checks can match the configured tone, so each
                    // wide-band test adds at most one standard result. A tone outside these four
                    // adds nothing, and the label comes back empty.
                    if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz226) && stdWbTest.StandardTympanometry226 != null)
                    {
                        tmList.Add(stdWbTest.StandardTympanometry226);
                    }

                    if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz678) && stdWbTest.StandardTympanometry678 != null)
                    {
                        tmList.Add(stdWbTest.StandardTympanometry678);
                    }

                    if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz800) && stdWbTest.StandardTympanometry800 != null)
                    {
                        tmList.Add(stdWbTest.StandardTympanometry800);
                    }

                    if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000) && stdWbTest.StandardTympanometry1000 != null)
                    {
                        tmList.Add(stdWbTest.StandardTympanometry1000);
                    }

                    // With layout Both and two wide-band tests present, tmList ends up holding up
                    // to two entries in list order: first test, then second test. The two-test
                    // branch below depends on that order.
                    if (Equals(configuration.Layout, Ear.Both) && comWbTest != null)
                    {
                        if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz226) && comWbTest.StandardTympanometry226 != null)
                        {
                            tmList.Add(comWbTest.StandardTympanometry226);
                        }

                        if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz678) && comWbTest.StandardTympanometry678 != null)
                        {
                            tmList.Add(comWbTest.StandardTympanometry678);
                        }

                        if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz800) && comWbTest.StandardTympanometry800 != null)
                        {
                            tmList.Add(comWbTest.StandardTympanometry800);
                        }

                        if (Equals(tone, ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000) && comWbTest.StandardTympanometry1000 != null)
                        {
                            tmList.Add(comWbTest.StandardTympanometry1000);
                        }
                    }
                }
            }

            // nothing to do
            if (tmList == null || !tmList.Any())
            {
                return string.Empty;
            }

            // short name for boolean
            bool isBothEarCheck = Equals(configuration.Layout, Ear.Both) && tmList.Count == 1;

            // When the layout is a single ear, every test matching the ear and tone is merged into
            // one label, even if there are several.
            if (Equals(configuration.Layout, Ear.Left) || Equals(configuration.Layout, Ear.Right) || isBothEarCheck)
            {
                // get specified ear status    
                ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y;
                // Statuses are ranked Y, then B, then G, then Bg. The first one present in any
                // test wins. If none of these four is present, status stays at its default of Y.
                // For example, statuses {G, B} give "B", while statuses {G, Y} give a Y label.
                if (!tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y)))
                {
                    // when no test has the Y status
                    if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B)))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B;
                    }
                    else if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G)))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G;
                    }
                    else if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg)))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg;
                    }
                }

                ValbeLia.IxtadorCore.Domain.Model.OnOff baselineStatus = ValbeLia.IxtadorCore.Domain.Model.OnOff.Off;
                if (Equals(ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y, status))
                {
                    // admittanceStatus with baseline status
                    baselineStatus = tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.BaselineStatus, ValbeLia.IxtadorCore.Domain.Model.OnOff.On)) ? ValbeLia.IxtadorCore.Domain.Model.OnOff.On : ValbeLia.IxtadorCore.Domain.Model.OnOff.Off;
                    // Only a Y status gets a suffix. It is "tm" if any test has its baseline
                    // status On, and "a" otherwise. For example, Y with one baseline On gives
                    // "Ytm".
                    return string.Format(Equals(ValbeLia.IxtadorCore.Domain.Model.OnOff.On, baselineStatus) ? "{0}tm" : "{0}a", status);
                }

                // Any status other than Y is shown bare, with no suffix.
                return status?.ToString() ?? string.Empty;
            }
            else if (Equals(configuration.Layout, Ear.Both) && tmList.Count == 2)
            {
                // get seperate status        
                ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus rightStatus = tmList[0].AdmittanceStatus;
                // Index 0 is read as the right ear and index 1 as the left. This depends on the
                // order in which FindTests, or the wide-band step above, filled the list.
                ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus leftStatus = tmList[1].AdmittanceStatus;
                ValbeLia.IxtadorCore.Domain.Model.OnOff rightBaselineStatus = tmList[0].BaselineStatus;
                ValbeLia.IxtadorCore.Domain.Model.OnOff leftBaselineStatus = tmList[1].BaselineStatus;

                // When both ears share a status, the ranking below gives back that same status.
                // The label then uses the baseline of either ear for the suffix.
                if (Equals(rightStatus, leftStatus))
                {
                    if (!tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y)))
                    {
                        if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B)))
                        {
                            rightStatus = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B;
                        }
                        else if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G)))
                        {
                            rightStatus = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G;
                        }
                        else if (tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.AdmittanceStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg)))
                        {
                            rightStatus = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg;
                        }
                    }

                    if (Equals(ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y, rightStatus))
                    {
                        // admittance status with baseline status
                        ValbeLia.IxtadorCore.Domain.Model.OnOff state = tmList.Any((ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry x) => Equals(x.BaselineStatus, ValbeLia.IxtadorCore.Domain.Model.OnOff.On)) ? ValbeLia.IxtadorCore.Domain.Model.OnOff.On : ValbeLia.IxtadorCore.Domain.Model.OnOff.Off;
                        return string.Format(Equals(ValbeLia.IxtadorCore.Domain.Model.OnOff.On, state) ? "{0}tm" : "{0}a", rightStatus);
                    }

                    return rightStatus?.ToString() ?? string.Empty;
                }
                else
                {
                    // When the ears differ, the label uses the higher-ranked of the two statuses,
                    // in the order Y, B, G, Bg. For example, right G and left B give "B". If
                    // neither status is in the ranking, the result stays at the default of Y.
                    ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y;
                    if (Equals(rightStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y) || Equals(leftStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y;
                    }
                    else if (Equals(rightStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B) || Equals(leftStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.B;
                    }
                    else if (Equals(rightStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G) || Equals(leftStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.G;
                    }
                    else if (Equals(rightStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg) || Equals(leftStatus, ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg))
                    {
                        status = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Bg;
                    }

                    // Admittance with baseline status
                    if (!Equals(rightBaselineStatus, leftBaselineStatus))
                    {
                        rightBaselineStatus = leftBaselineStatus = ValbeLia.IxtadorCore.Domain.Model.OnOff.On;
                    }

                    if (Equals(ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y, status))
                    {
                        // Only the right baseline is checked. This is enough because the step
                        // above has already made the two baselines equal.
                        return string.Format(Equals(ValbeLia.IxtadorCore.Domain.Model.OnOff.On, rightBaselineStatus) ? "{0}tm" : "{0}a", status);
                    }

                    return status?.ToString() ?? string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Releases the resources held by the view model.
        /// </summary>
        public override void Dispose()
        {
            // This is a bit tedious, but it's important to ensure that all held objects that are disposable are properly disposed, as we may have to explicitly release held references without waiting
            // for the GC to get around to it. As well, we have to be careful not to accidentally dispose anything directly referred to stored in the cache or principal.
            this.configurationHolder?.Remove(p => p.Layout, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)));
            this.configurationHolder?.Remove(p => p.ProbeTone, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.ProbeToneHeader)));
            // The configuration itself is disposed only at run time, never in design mode.
            if (!this.designMode)
            {
                this.configurationHolder?.Principal?.Dispose();
            }

            this.configurationHolder?.Dispose();
            this.displayReferenceHolder?.Remove(p => p.IsSelected, (sender, args) => this.RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));
            this.displayReferenceHolder?.Dispose();

            // dispose the view models
            this.DiagnosticTympanometryViewModel?.Dispose();
            this.DiagnosticTympanometryCombinedViewModel?.Dispose();
            foreach (DiagnosticTympanometryViewModel viewModel in diagTympViewModelList)
            {
                viewModel?.Dispose();
            }

            diagTympViewModelList.Clear();
            foreach (DiagnosticTympanometryCombinedViewModel viewModel in diagTympCombinedViewModelList)
            {
                viewModel?.Dispose();
            }
            diagTympCombinedViewModelList.Clear();

            // Then dispose the rest
            this.propertyFactory.Dispose();

            base.Dispose();
        }
    }
}
