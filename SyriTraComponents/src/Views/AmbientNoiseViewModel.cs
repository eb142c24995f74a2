/*
 * Keeps the ambient noise table in step with the session: it listens to a session holder, and any
 * change reloads every value from the session's NoiseMonitoring test into properties made by a
 * property factory. The four Show flags start from the configuration's table options and can then
 * be set by the view. The factory reports whether any property has changed since the last reset,
 * and Dispose tears down the factory and the session listeners while keeping a shared holder
 * alive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// The ambient noise table: the noise monitoring results of the current session (average noise
    /// level per frequency, noise limits, maximum noise level and distraction alert) and which of
    /// them the table shows.
    /// </summary>
    public class AmbientNoiseViewModel : ViewModel
    {
        /// <summary>
        /// Taken from the property expressions so they follow a rename; each names one property
        /// that the constructor creates through the factory.
        /// </summary>
        public static readonly string AverageNoiseLevelsPropertyName = GetPropertyName(x => x.AverageNoiseLevels);
        public static readonly string LimitsPropertyName = GetPropertyName(x => x.Limits);
        public static readonly string MaxLimitPropertyName = GetPropertyName(x => x.MaxLimit);
        public static readonly string MaxCountPropertyName = GetPropertyName(x => x.MaxCount);
        public static readonly string MaxPercentPropertyName = GetPropertyName(x => x.MaxPercent);
        public static readonly string DistractionAlertPropertyName = GetPropertyName(x => x.DistractionAlert);
        public static readonly string ShowAverageNoiseLevelPropertyName = GetPropertyName(x => x.ShowAverageNoiseLevel);
        public static readonly string ShowLimitsPropertyName = GetPropertyName(x => x.ShowLimits);
        public static readonly string ShowMaxNoiseLevelPropertyName = GetPropertyName(x => x.ShowMaxNoiseLevel);
        public static readonly string ShowDistractionAlertPropertyName = GetPropertyName(x => x.ShowDistractionAlert);

        /// <summary>
        /// Kept only so Dispose can tell the provider's own holder from one made here.
        /// </summary>
        private readonly IDataProvider dataProvider;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly PropertyFactory<AmbientNoiseViewModel> propertyFactory;

        private readonly Property<List<AverageNoiseLevel>> averageNoiseLevelsProperty;
        private readonly Property<List<NoiseLimit>> limitsProperty;
        private readonly Property<double> maxLimitProperty;
        private readonly Property<int> maxCountProperty;
        private readonly Property<double> maxPercentProperty;
        private readonly Property<DistractionAlert> distractionAlertProperty;
        private readonly Property<bool> showAverageNoiseLevelProperty;
        private readonly Property<bool> showLimitsProperty;
        private readonly Property<bool> showMaxNoiseLevelProperty;
        private readonly Property<bool> showDistractionAlertProperty;

        public AmbientNoiseViewModel(AmbientTableConfiguration configuration, IDataProvider dataProvider)
        {
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            var options = ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration)).AmbientTableOptions;

            // As in the AMCLASS table, the provider's holder is followed while it has no session,
            // so a session set later still fills the table.
            sessionHolder = dataProvider.Session == null ? dataProvider.SessionHolder : new PrincipalHolder<Session>(dataProvider.Session);
            // Two triggers reload the table: a change registered for the session's Tests, and any
            // property change raised by the holder itself.
            sessionHolder.Add(x => x.Tests, OnSessionChanged);
            sessionHolder.PropertyChanged += OnSessionChanged;

            // Every property must exist before UpdateData runs below, since it writes through each
            // property's Value.
            propertyFactory = new PropertyFactory<AmbientNoiseViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AverageNoiseLevelsPropertyName, out averageNoiseLevelsProperty);
            propertyFactory.CreateProperty(LimitsPropertyName, out limitsProperty);
            propertyFactory.CreateProperty(MaxLimitPropertyName, out maxLimitProperty);
            propertyFactory.CreateProperty(MaxCountPropertyName, out maxCountProperty);
            propertyFactory.CreateProperty(MaxPercentPropertyName, out maxPercentProperty);
            propertyFactory.CreateProperty(DistractionAlertPropertyName, out distractionAlertProperty);
            // Only the Show flags take an initial value, the IsSelected state of the matching
            // table option.
            propertyFactory.CreateProperty(ShowAverageNoiseLevelPropertyName, out showAverageNoiseLevelProperty, options.ShowAverageNoiseLevel.IsSelected);
            propertyFactory.CreateProperty(ShowLimitsPropertyName, out showLimitsProperty, options.ShowLimits.IsSelected);
            propertyFactory.CreateProperty(ShowMaxNoiseLevelPropertyName, out showMaxNoiseLevelProperty, options.ShowMaxNoiseLevel.IsSelected);
            propertyFactory.CreateProperty(ShowDistractionAlertPropertyName, out showDistractionAlertProperty, options.ShowDistractionAlert.IsSelected);

            // Fills the table right away, so a session already present shows without waiting for a
            // change event.
            UpdateData();
        }

        public List<AverageNoiseLevel> AverageNoiseLevels => averageNoiseLevelsProperty.Value;

        public List<NoiseLimit> Limits => limitsProperty.Value;

        public double MaxLimit => maxLimitProperty.Value;

        public int MaxCount => maxCountProperty.Value;

        public double MaxPercent => maxPercentProperty.Value;

        public DistractionAlert DistractionAlert => distractionAlertProperty.Value;

        /// <summary>
        /// Writable so the view can hide a part of the table; the configuration option is read only
        /// at construction and is not written back here.
        /// </summary>
        public bool ShowAverageNoiseLevel
        {
            get => showAverageNoiseLevelProperty.Value;
            set => showAverageNoiseLevelProperty.Value = value;
        }

        public bool ShowLimits
        {
            get => showLimitsProperty.Value;
            set => showLimitsProperty.Value = value;
        }

        public bool ShowMaxNoiseLevel
        {
            get => showMaxNoiseLevelProperty.Value;
            set => showMaxNoiseLevelProperty.Value = value;
        }

        public bool ShowDistractionAlert
        {
            get => showDistractionAlertProperty.Value;
            set => showDistractionAlertProperty.Value = value;
        }

        /// <summary>
        /// Answers from the property factory, which created all ten properties; ResetIsChanged
        /// clears the same state.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Ignores which property changed: any event reloads all six values.
        /// </summary>
        private void OnSessionChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Shows the session's noise monitoring test; without one the table is empty.
        /// </summary>
        private void UpdateData()
        {
            // No session, or a session without a NoiseMonitoring test, leaves noiseMonitoring null
            // and every value below falls back: empty lists, 0 for MaxLimit, MaxCount and
            // MaxPercent, and a null DistractionAlert.
            var noiseMonitoring = sessionHolder?.Principal?.FindTest<NoiseMonitoring>(null);

            // ToList makes a new list on every update, so the table holds its own list rather than
            // the test's collection; a found test with a missing collection also gives an empty
            // list.
            averageNoiseLevelsProperty.Value = noiseMonitoring?.AverageNoiseLevels?.ToList() ?? new List<AverageNoiseLevel>();
            limitsProperty.Value = noiseMonitoring?.Limits?.ToList() ?? new List<NoiseLimit>();
            maxLimitProperty.Value = noiseMonitoring?.MaxLimit ?? 0;
            maxCountProperty.Value = noiseMonitoring?.MaxCount ?? 0;
            maxPercentProperty.Value = noiseMonitoring?.MaxPercent ?? 0;
            distractionAlertProperty.Value = noiseMonitoring?.DistractionAlert;
        }

        /// <summary>
        /// Fixes the lambda's parameter type to this view model so the static name fields can be
        /// written as short lambdas.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AmbientNoiseViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            // Removed for both kinds of holder, since the constructor subscribed to either one.
            sessionHolder.PropertyChanged -= OnSessionChanged;
            // The provider's holder is shared: only this view's listener leaves it. A holder made
            // here for a fixed session is owned and disposed.
            if (sessionHolder == dataProvider.SessionHolder)
            {
                sessionHolder.Remove(x => x.Tests, OnSessionChanged);
            }
            else
            {
                sessionHolder.Dispose();
            }
        }
    }
}
