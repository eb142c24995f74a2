/*
 * Builds the report view model for reflex tables from a reflex table configuration: it holds four
 * child table view models (ipsi and contra, for threshold and for decay) and exposes flags and
 * grid positions for a view to bind to. The constructor wraps the configuration, listens for its
 * property changes and for IsSelected changes on the threshold and decay options, then creates the
 * backing properties and fills them once. Every configuration change reruns
 * UpdateConfigurationProperties. That method derives the ipsi and contra flags from the stimulus
 * ear option, and the contra row and column from the layout. Dispose detaches the configuration
 * listener and disposes the holders, the child view models, the property factory and, outside
 * design time, the configuration itself.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.SyteRio.Views
{
    public class ReflexTableComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// The names are computed once from lambda expressions. They are the keys the backing
        /// properties are created under, so they follow any rename of the properties.
        /// </summary>
        public static readonly string ContraTableRowPropertyName = GetPropertyName(x => x.ContraTableRow);
        public static readonly string IpsiEnabledPropertyName = GetPropertyName(x => x.IpsiEnabled);
        public static readonly string ContraEnabledPropertyName = GetPropertyName(x => x.ContraEnabled);
        public static readonly string ContraColumnPropertyName = GetPropertyName(x => x.ContraColumn);
        public static readonly string IpsiAndContraEnabledPropertyName = GetPropertyName(x => x.IpsiAndContraEnabled);


        /// <summary>
        /// Types the lambda parameter as this class, so expressions such as x =&gt; x.ContraColumn
        /// compile against this view model's members before being passed on to TypeUtil.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexTableComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private readonly PrincipalHolder<ReflexTableConfiguration> configurationHolder;

        private readonly Property<int> contraTableRowProperty;        
        private readonly Property<bool> ipsiEnabledProperty;
        private readonly Property<bool> contraEnabledProperty;
        private readonly Property<int> contraColumnProperty;
        private readonly Property<bool> ipsiAndContraEnabledProperty;

        private readonly ReflexTableViewModel<ReflexThresholdTympanometry> ipsiThresholdReflexTableViewModel;
        private readonly ReflexTableViewModel<ReflexThresholdTympanometry> contraThresholdReflexTableViewModel;
        private readonly ReflexTableViewModel<DecayTympanometry> ipsiDecayReflexTableViewModel;
        private readonly ReflexTableViewModel<DecayTympanometry> contraDecayReflexTableViewModel;
        private readonly PropertyFactory<ReflexTableComponentViewModel> propertyFactory;
        /// <summary>
        /// Keeps the two option holders together so Dispose can dispose them in one pass.
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;
        private PrincipalHolder<Option> displayGraphHolder;
        private PrincipalHolder<Option> displayDetailHolder;

        public ReflexTableComponentViewModel(ReflexTableConfiguration configuration, IDataProvider dataProvider)
        {
            designMode = dataProvider.IsDesignTime;

            configurationHolder = new PrincipalHolder<ReflexTableConfiguration>(configuration);
            configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;

            displayGraphHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ReflexOptions.Threshold);
            // ThresholdEnabled has no backing property and reads the option directly. This handler
            // raises its change notice whenever the threshold option's IsSelected changes.
            displayGraphHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.ThresholdEnabled));
            });

            displayDetailHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ReflexOptions.Decay);
            displayDetailHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DecayEnabled));
            });

            optionHolders = new List<PrincipalHolder<Option>>
            {
                displayGraphHolder,
                displayDetailHolder,
            };

            // The ipsi-named instances receive true and the contra-named ones false. All four
            // share the same configuration object and data provider.
            ipsiThresholdReflexTableViewModel = new ReflexTableViewModel<ReflexThresholdTympanometry>(configuration, dataProvider, true);
            contraThresholdReflexTableViewModel = new ReflexTableViewModel<ReflexThresholdTympanometry>(configuration, dataProvider, false);

            ipsiDecayReflexTableViewModel = new ReflexTableViewModel<DecayTympanometry>(configuration, dataProvider, true);            
            contraDecayReflexTableViewModel = new ReflexTableViewModel<DecayTympanometry>(configuration, dataProvider, false);

            propertyFactory = new PropertyFactory<ReflexTableComponentViewModel>(OnPropertyChangedEvent);           

            // The backing properties must exist before UpdateConfigurationProperties runs at the
            // end of the constructor, because that method writes their Value directly.
            propertyFactory.CreateProperty(ContraTableRowPropertyName, out contraTableRowProperty);
            propertyFactory.CreateProperty(IpsiEnabledPropertyName, out ipsiEnabledProperty);
            propertyFactory.CreateProperty(ContraEnabledPropertyName, out contraEnabledProperty);
            propertyFactory.CreateProperty(ContraColumnPropertyName, out contraColumnProperty);            
            propertyFactory.CreateProperty(IpsiAndContraEnabledPropertyName, out ipsiAndContraEnabledProperty);            

            UpdateConfigurationProperties();
        }        

        public ReflexTableViewModel<ReflexThresholdTympanometry> IpsiThresholdReflexTableViewModel
        {
            get { return ipsiThresholdReflexTableViewModel; }
        }


        public ReflexTableViewModel<ReflexThresholdTympanometry> ContraThresholdReflexTableViewModel
        {
            get { return contraThresholdReflexTableViewModel; }
        }

        public ReflexTableViewModel<DecayTympanometry> IpsiDecayReflexTableViewModel
        {
            get { return ipsiDecayReflexTableViewModel; }
        }

        public ReflexTableViewModel<DecayTympanometry> ContraDecayReflexTableViewModel
        {
            get { return contraDecayReflexTableViewModel; }
        }

        #region View Properties

        /// <summary>
        /// Computed on each read from the configuration, not cached. Its change event comes from
        /// the display graph holder's callback.
        /// </summary>
        public bool ThresholdEnabled
        {
            get { return configurationHolder.Principal.ReflexOptions.Threshold.IsSelected; }
        }

        public bool DecayEnabled
        {
            get { return configurationHolder.Principal.ReflexOptions.Decay.IsSelected; }
        }

        /// <summary>
        /// Only UpdateConfigurationProperties sets this value; the view can read it but not write
        /// it.
        /// </summary>
        public int ContraTableRow
        {
            get { return contraTableRowProperty.Value; }
        }

        public int ContraColumn
        {
            get { return contraColumnProperty.Value; }
        }

        public bool IpsiEnabled
        {
            get { return ipsiEnabledProperty.Value; }
        }

        public bool ContraEnabled
        {
            get { return contraEnabledProperty.Value; }
        }

        public bool IpsiAndContraEnabled
        {
            get { return ipsiAndContraEnabledProperty.Value; }
        }


        #endregion View Properties

        /// <summary>
        /// With layout Horizontal and ear option Both, the result is Ipsi, Contra and IpsiAndContra
        /// all true, row 0 and column 1. With Horizontal and Ipsi only, contra is false, row 0 and
        /// column 0. With any other layout, row is 1 and column is 0 whatever the ear option.
        /// </summary>
        private void UpdateConfigurationProperties()
        {            
            ipsiEnabledProperty.Value = ObjectUtil.EqualsOneOf(configurationHolder.Principal.StimulusEarOption, StimulusEarOption.Ipsi, StimulusEarOption.Both);
            contraEnabledProperty.Value = ObjectUtil.EqualsOneOf(configurationHolder.Principal.StimulusEarOption, StimulusEarOption.Contra, StimulusEarOption.Both);
            // Both also counts toward each single-ear flag above, so all three flags are true for
            // Both.
            ipsiAndContraEnabledProperty.Value = Equals(configurationHolder.Principal.StimulusEarOption, StimulusEarOption.Both);
            // Horizontal places the contra table on the same row as ipsi. Any other layout value
            // puts it on a second row.
            if (Equals(configurationHolder.Principal.ReflexIpsiContraLayout, ReflexIpsiContraLayout.Horizontal))
            {
                contraTableRowProperty.Value = 0;
                // Reads IpsiAndContraEnabled, which was written just above. That line must come
                // first, or the column would reflect the previous ear option.
                contraColumnProperty.Value = IpsiAndContraEnabled ? 1 : 0;
            }
            else
            {
                contraTableRowProperty.Value = 1;
                contraColumnProperty.Value= 0;
            }
        }      

        /// <summary>
        /// Reacts to every property change on the configuration regardless of its name, recomputing
        /// all derived values each time.
        /// </summary>
        private void PrincipalOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateConfigurationProperties();
        }

        public override void Dispose()
        {
            displayGraphHolder.Remove(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.ThresholdEnabled));
            });

            displayDetailHolder.Remove(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DecayEnabled));
            });

            // Stops configuration changes from reaching UpdateConfigurationProperties once
            // disposal has begun.
            configurationHolder.Principal.PropertyChanged -= PrincipalOnPropertyChanged;
            optionHolders.ForEach(o => o?.Dispose());
            optionHolders?.Clear();
            configurationHolder?.Dispose();
            ipsiThresholdReflexTableViewModel?.Dispose();
            contraThresholdReflexTableViewModel?.Dispose();
            ipsiDecayReflexTableViewModel?.Dispose();
            contraDecayReflexTableViewModel?.Dispose();

            // In design mode the configuration is left undisposed, so only a runtime instance
            // disposes the configuration object it was given.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }
            // The property factory is disposed after the child view models, and the base class
            // last.
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
