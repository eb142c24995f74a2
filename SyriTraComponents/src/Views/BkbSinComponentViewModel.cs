/*
 * Presents BKB-SIN results for one ear as a report component. The constructor wraps the
 * configuration in a principal holder, subscribes to its Layout, builds and loads the ear view
 * model, and records the ear from the layout. A layout change swaps in a freshly loaded ear view
 * model and announces EarHeader. Dispose detaches that handler before tearing down the holder and
 * the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

namespace ValbeLia.SyriTra.Views
{
    public class BkbSinComponentViewModel : IxtadorCoreReporting.Views.ReportComponentViewModel
    {
        private readonly PrincipalHolder<BkbSinConfiguration> configurationHolder;
        private readonly IDataProvider dataProvider;
        private readonly bool designMode;
        private BkbEarViewModel bkbSinEarViewModel;

        public BkbSinComponentViewModel(
            BkbSinConfiguration configuration,
            IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider.VerifyMandatoryArgument("dataProvider");
            this.designMode = this.dataProvider.IsDesignTime;
            this.configurationHolder = new PrincipalHolder<BkbSinConfiguration>(configuration);
            // Layout is hooked here so later changes reach OnLayoutChanged, and the same
            // expression and handler are passed to Remove in Dispose.
            this.configurationHolder.Add((Expression<Func<BkbSinConfiguration, object>>)(p => p.Layout), this.OnLayoutChanged);
            this.BkbSinEarViewModel = this.CreateBkbSinEarViewModel();
            // Ear is get-only and set once here, so it keeps the constructor's layout even after
            // OnLayoutChanged runs.
            this.Ear = configuration.Layout.ToEar();
        }

        public BkbEarViewModel BkbSinEarViewModel
        {
            get
            {
                return this.bkbSinEarViewModel;
            }
            set
            {
                this.SetProperty(ref this.bkbSinEarViewModel, value);
            }
        }

        /// <summary>
        /// Computed on each read from the current layout, so raising a change notification for it
        /// is enough to refresh the header.
        /// </summary>
        public string EarHeader => this.configurationHolder.Principal.Layout.LinguaFranca;

        public Ear Ear { get; }

        private BkbEarViewModel CreateBkbSinEarViewModel()
        {
            var viewModel = new BkbEarViewModel(
                configurationHolder.Principal,
                dataProvider,
                designMode);

            // Data is loaded before the view model is returned, both at construction and on each
            // layout change.
            viewModel.UpdateData();
            return viewModel;
        }

        private void OnLayoutChanged(
            object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.BkbSinEarViewModel = this.CreateBkbSinEarViewModel();
            this.RaisePropertyChangedEvent(nameof(this.EarHeader));
        }

        public override void Dispose()
        {
            base.Dispose();

            this.configurationHolder.Remove(
                (Expression<Func<BkbSinConfiguration, object>>)(p => p.Layout),
                this.OnLayoutChanged);
            this.configurationHolder.Dispose();
            this.BkbSinEarViewModel.Dispose();
            
            // At design time the configuration is left undisposed.
            if (!designMode)
            {
                this.configurationHolder.Principal.Dispose();
            }
        }
    }
}
