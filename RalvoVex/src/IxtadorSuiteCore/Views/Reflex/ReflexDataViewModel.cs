/*
 * Turns one reflex threshold tympanometry record into display state for one reflex cell:
 * show-threshold-seek and asterisk flags, a tested flag, a stimulus label and a deflection text.
 * Its observable values live in Property objects that a PropertyFactory creates with
 * OnPropertyChangedEvent as the callback, and they are read through getter-only properties.
 * UpdateData copies record fields into these and inherited properties, then derives the tested
 * flag before building the label and the deflection string, since both read it.
 * ReflexPairViewModel bundles an ipsilateral and a contralateral model and disposes both together.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

#pragma warning disable 1591

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class ReflexDataViewModel : BaseReflexDataViewModel
    {
        protected Property<int> rowCountProperty;
        protected Property<OnOff> thresholdSeekProperty;
        protected Property<string> reflexDeflectionStringProperty;
        protected Property<bool> showThresholdSeekProperty;
        protected Property<bool> showAsteriskProperty;
        /// <summary>
        /// Owned by this instance and disposed in Dispose after the base class is disposed.
        /// </summary>
        private PropertyFactory<ReflexDataViewModel> propertyFactory;
        protected Property<bool> isTestedProperty;

        public ReflexDataViewModel(ITympanometryBaseConfiguration configuration, bool designMode)
            : base(configuration, designMode)
        {
            CtorHelper();
        }

        public ReflexDataViewModel(ReflexDataViewModel copy)
            : base(copy)
        {
            // The property fields are null until CtorHelper creates them, so it has to run before
            // any copied value is assigned.
            CtorHelper();
            rowCountProperty.Value = copy.RowCount;
            thresholdSeekProperty.Value = copy.ThresholdSeek;
            reflexDeflectionStringProperty.Value = copy.ReflexDeflectionString;
            showThresholdSeekProperty.Value = copy.ShowThresholdSeek;
            showAsteriskProperty.Value = copy.ShowAsterisk;
            isTestedProperty.Value = copy.IsTested;
            // ReflexResult is a plain auto-property, not a factory Property, so copying it goes
            // through no property object.
            ReflexResult = copy.ReflexResult;
        }

        private void CtorHelper()
        {
            propertyFactory = new PropertyFactory<ReflexDataViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(RowCountPropertyName, out rowCountProperty);
            // ThresholdSeek is the only property here created with an explicit initial value,
            // OnOff.Off.
            propertyFactory.CreateProperty(ThresholdSeekPropertyName, out thresholdSeekProperty, OnOff.Off);
            propertyFactory.CreateProperty(ReflexDeflectionStringPropertyName, out reflexDeflectionStringProperty);
            propertyFactory.CreateProperty(ShowThresholdSeekPropertyName, out showThresholdSeekProperty);
            propertyFactory.CreateProperty(ShowAsteriskPropertyName, out showAsteriskProperty);
            propertyFactory.CreateProperty(IsTestedPropertyName, out isTestedProperty);
        }

        public int RowCount { get { return rowCountProperty.Value; } }

        public OnOff ThresholdSeek { get { return thresholdSeekProperty.Value; } }

        public string ReflexDeflectionString { get { return reflexDeflectionStringProperty.Value; } }
        public ReflexTestResults ReflexResult { get; private set; }
        public bool ShowThresholdSeek { get { return showThresholdSeekProperty.Value; } }

        public bool ShowAsterisk { get { return showAsteriskProperty.Value; } }

        /// <summary>
        /// The setter stores the value and then raises a change event for IsTested by name.
        /// </summary>
        public bool IsTested { get { return isTestedProperty.Value; } protected set { isTestedProperty.Value = value; RaisePropertyChangedEvent(IsTestedPropertyName); } }
        /// <summary>
        /// IsNr and IsNs are set only as side effects of GetReflexDeflectionString, so they reflect
        /// the last record passed to it.
        /// </summary>
        protected bool IsNr { get; private set; }
        protected bool IsNs { get; private set; }

        public virtual void UpdateData(ReflexThresholdTympanometry threshold)
        {
            stimulusEarProperty.Value = threshold.StimulusEarStatus;
            immittanceProperty.Value = threshold.AdmittanceStatus;
            intensityProperty.Value = threshold.SelectedTrace?.Intensity;
            pressureProperty.Value = threshold.Pressure;
            thresholdSeekProperty.Value = threshold.ThresholdSeek;
            originalDeviceProperty.Value = threshold.OriginatingDevice;
            // A null device takes the same branch as TympStar. Example: ThresholdSeek On with
            // TraceType Asterisk gives ShowThresholdSeek false, because only AsteriskTs or NrTs
            // qualify, and ShowAsterisk true. Other devices show threshold seek whenever it is On
            // and never show the asterisk.
            if (threshold.OriginatingDevice == null ||
                Equals(threshold.OriginatingDevice, TympanometerTypes.TympStar))
            {
                showThresholdSeekProperty.Value = Equals(thresholdSeekProperty.Value, OnOff.On) &&
                   threshold.TraceType.EqualsOneOf(TraceType.AsteriskTs, TraceType.NrTs);
                showAsteriskProperty.Value = threshold.TraceType.EqualsOneOf(TraceType.Asterisk, TraceType.AsteriskTs);
            }
            else
            {
                showThresholdSeekProperty.Value = Equals(thresholdSeekProperty.Value, OnOff.On);
                showAsteriskProperty.Value = false;
            }

            // A null result becomes NoData, which is not in the untested list below, so a record
            // with no result still counts as tested.
            ReflexResult = threshold.ReflexResult ?? ReflexTestResults.NoData;
            IsTested = !ReflexResult.EqualsOneOf(ReflexTestResults.DNT, ReflexTestResults.NT,
                ReflexTestResults.NotTested, ReflexTestResults.CNTITH, ReflexTestResults.CNTTNF,
                ReflexTestResults.ERROR);
            // IsTested must be set before these two lines, because the label is built from it and
            // the deflection string reads it.
            stimulusLabelProperty.Value = GetStimlusLabelString(isTestedProperty.Value);
            reflexDeflectionStringProperty.Value = GetReflexDeflectionString(threshold);
        }

        /// <summary>
        /// Only the label is replaced, and every other property keeps the value from the last
        /// UpdateData.
        /// </summary>
        public virtual void UpdateNoMatchingData()
        {
            stimulusLabelProperty.Value = Resources.NoDataPhrase;
        }

        public string GetReflexDeflectionString(ReflexThresholdTympanometry threshold)
        {
            var deflectionResult = string.Empty;


            // NS takes precedence: when it matches, the text is the NS moniker whatever IsNr turns
            // out to be.
            IsNs = threshold.ReflexResult != null && threshold.ReflexResult.Equals(ReflexTestResults.NS);
            // Unlike UpdateData, a null device does not take the TympStar branch here. On
            // TympStar, a missing selected trace or an Nr or NrTs trace type means no response. On
            // other devices with a trace, there is no response unless the trace or the record
            // reports Yes.
            if (threshold.OriginatingDevice != null &&
                threshold.OriginatingDevice.Equals(TympanometerTypes.TympStar))
            {
                IsNr = threshold.SelectedTrace == null ||
                       (threshold.TraceType != null &&
                        threshold.TraceType.EqualsOneOf(TraceType.Nr, TraceType.NrTs));
            }
            else if (threshold.SelectedTrace != null)
            {
                IsNr = !Equals(threshold.SelectedTrace.ReflexResult, ReflexTestResults.Yes)
                       && !Equals(threshold.ReflexResult, ReflexTestResults.Yes);
            }
            else
            {
                IsNr = true;
            }

            if (IsNs)
            {
                deflectionResult = ReflexTestResults.NS.Moniker;
            }
            else if (IsNr)
            {
                if (threshold.OriginatingDevice != null &&
                    threshold.OriginatingDevice.Equals(TympanometerTypes.TympStar))
                {
                    deflectionResult = ReflexTestResults.NR.Moniker;
                }
                else
                {
                    // Outside TympStar, a tested no-response record shows NR only if its own
                    // result is NR and otherwise leaves the text empty. An untested one always
                    // shows NR.
                    if (IsTested)
                    {
                        deflectionResult = Equals(threshold.ReflexResult, ReflexTestResults.NR) ? ReflexTestResults.NR.Moniker : string.Empty;
                    }
                    else
                    {
                        deflectionResult = ReflexTestResults.NR.Moniker;
                    }
                }

            }
            else if (threshold.SelectedTrace != null)
            {
                // This branch is reached only with a response, and every path that sets IsNr false
                // has a selected trace. Units are ml for TympStar at 226 Hz or for Allegro, and
                // mmho otherwise. For an amplitude of -0.45, the text is the immittance moniker,
                // then " - .450 " and the unit.
                var deflectionValue = Math.Abs(threshold.SelectedTrace.Amplitude);
                string units = Equals(threshold.OriginatingDevice, TympanometerTypes.TympStar) && Equals(threshold.ProbeTone, ProbeTone.Hz226) ? Unit.Ml.ToString() : Unit.Mmho.ToString();
                if (Equals(threshold.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    units = Unit.Ml.ToString();
                }
                deflectionResult = string.Format(deflectionValue < 1 ? "{0} - {1:.000} {2}" : "{0} - {1:#.000} {2}", immittanceProperty.Value.Moniker, deflectionValue, units);
            }

            // Laterality is the first character of Ear's string form, set only for Left or Right.
            string laterality = string.Empty;
            if (Ear != null)
            {
                if (Ear.Equals(Ear.Left) || Ear.Equals(Ear.Right))
                {
                    laterality = Ear.ToString().Substring(0, 1);
                }
            }
            // The ear letter is added only after a numeric deflection, and only when
            // OriginalDevice is TympStarPro or null.
            if (!IsNs && !IsNr && !laterality.Equals(string.Empty))
            {
                if ((OriginalDevice != null && OriginalDevice.Equals(TympanometerTypes.TympStarPro)) || OriginalDevice == null)
                {
                    deflectionResult += " - " + laterality;
                }
            }

            return deflectionResult;
        }

        /// <summary>
        /// Gets the name of a property from an expression for type safe definition
        /// </summary>
        /// <param name="propertyExpression">Property expression</param>
        /// <returns>Property name as string</returns>
        public static string GetPropertyName(Expression<Func<ReflexDataViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        /// <summary>
        /// Base resources are released first, then the factory this class created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }

        #region Property Names

        /// <summary>RowCount property name</summary>
        public static readonly string RowCountPropertyName = GetPropertyName(p => p.RowCount);
        /// <summary>ThresholdSeek property name</summary>
        public static readonly string ThresholdSeekPropertyName = GetPropertyName(p => p.ThresholdSeek);
        /// <summary>ReflexDeflectionString property name</summary>
        public static readonly string ReflexDeflectionStringPropertyName = GetPropertyName(p => p.ReflexDeflectionString);
        /// <summary>ShowThresholdSeek property name</summary>
        public static readonly string ShowThresholdSeekPropertyName = GetPropertyName(p => p.ShowThresholdSeek);
        /// <summary>ShowAsterisk property name</summary>
        public static readonly string ShowAsteriskPropertyName = GetPropertyName(p => p.ShowAsterisk);
        /// <summary>IsTested property name</summary>
        public static readonly string IsTestedPropertyName = GetPropertyName(p => p.IsTested);
        #endregion
    }

    /// <summary>
    /// Holds the ipsilateral and contralateral reflex view models.
    /// </summary>
    public class ReflexPairViewModel<T> : IDisposable where T : BaseReflexDataViewModel
    {
        /// <summary>
        /// Constructor which accepts instances for <see cref="IpsiViewModel"/> and <see cref="ContraViewModel"/>
        /// </summary>
        public ReflexPairViewModel(T ipsi, T contra)
        {
            // No null check is made here. Dispose tolerates either side being null.
            IpsiViewModel = ipsi;
            ContraViewModel = contra;
        }

        /// <summary>
        /// ReflexDataViewModel for ipsilateral reflexes.
        /// </summary>
        public T IpsiViewModel { get; set; }

        /// <summary>
        /// ReflexDataViewModel for contralateral reflexes.
        /// </summary>
        public T ContraViewModel { get; set; }

        /// <summary>
        /// Both models are disposed, including ones assigned after construction through the public
        /// setters.
        /// </summary>
        public void Dispose()
        {
            IpsiViewModel?.Dispose();
            ContraViewModel?.Dispose();
        }
    }

    #pragma warning restore 1591
}
