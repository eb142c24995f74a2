/*
 * Produces the air-conduction PTA, bone-conduction PTA and SII strings for one ear, plus the
 * visibility of each and of the panel holding them, for an audiogram view. The constructor
 * subscribes to the SiiPta option and to the session holder, sets initial visibilities from the
 * Display checks, then calls LoadData. Later session changes and UpdateData rerun LoadData, which
 * skips high-frequency audiograms and otherwise calls SetPtaValues. SetPtaValues reads pure-tone
 * data from the session, rounds values and drops negatives through GetFormattedShelbyPta, and also
 * reads the other ear so that a value missing only on this ear can leave its slot Hidden rather
 * than Collapsed. Dispose removes the three subscriptions the constructor made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class PtaSiiViewModel : ViewModel
    {
        /// <summary>
        ///   Constructor
        /// </summary>
        ///
        /// <param name="ear">          The ear to display</param>
        /// <param name="configuration">The audiogram's configuration</param>
        /// <param name="sessionHolder">The holder of the session model objects</param>
        /// <param name="designMode">   Indicates whether the display is in design mode.</param>
        public PtaSiiViewModel(Ear ear, AudiogramConfiguration configuration,
                               PrincipalHolder<Session> sessionHolder,
                               bool designMode = true)
        {
            this.designMode = designMode;
            this.configuration = configuration;
            
            // Toggling the SiiPta option recomputes only the visibilities, through
            // OnSiiPtaPropertyChanged, without reloading values; Dispose unsubscribes.
            configuration.AudiogramOptions.SiiPta.PropertyChanged += OnSiiPtaPropertyChanged;

            this.sessionHolder = sessionHolder;
            // Both the Tests registration and the holder's own PropertyChanged route to LoadData,
            // and Dispose removes both.
            this.sessionHolder.Add(x => x.Tests, OnSessionTestsChangedEvent);
            this.sessionHolder.PropertyChanged += OnSessionTestsChangedEvent;

            Ear = ear;

            // The PTA and SII strings are still null here, so outside design mode these checks
            // yield Collapsed until LoadData sets real values.
            AirTestPureToneAverageVisibility = DisplayAirTestPureToneAverage() ? Visibility.Visible : Visibility.Collapsed;
            BoneTestPureToneAverageVisibility = DisplayBoneTestPureToneAverage() ? Visibility.Visible : Visibility.Collapsed;
            SiiValueVisibility = DisplaySiiValue() ? Visibility.Visible : Visibility.Collapsed;

            // The panel is Visible when at least one of its three slots is Visible.
            PtaSiiVisibility = airTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                boneTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                siiValueVisibility.Equals(Visibility.Visible)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // Runs last because it reads the session holder, Ear and configuration assigned above.
            LoadData();
        }

        public Ear Ear
        {
            get => ear;
            set => SetProperty(ref ear, value);
        }

        public Visibility AirTestPureToneAverageVisibility
        {
            get => airTestPureToneAverageVisibility;
            set => SetProperty(ref airTestPureToneAverageVisibility, value);
        }

        public Visibility BoneTestPureToneAverageVisibility
        {
            get => boneTestPureToneAverageVisibility;
            set => SetProperty(ref boneTestPureToneAverageVisibility, value);
        }

        public Visibility SiiValueVisibility
        {
            get => siiValueVisibility;
            set => SetProperty(ref siiValueVisibility, value);
        }

        public Visibility PtaSiiVisibility
        {
            get => ptaSiiVisibility;
            set => SetProperty(ref ptaSiiVisibility, value);
        }

        public string AirTestPureToneAverage
        {
            get => airTestPureToneAverage;
            set => SetProperty(ref airTestPureToneAverage, value);
        }

        public string BoneTestPureToneAverage
        {
            get => boneTestPureToneAverage;
            set => SetProperty(ref boneTestPureToneAverage, value);
        }

        public string SiiValue
        {
            get => siiValue;
            set => SetProperty(ref siiValue, value);
        }

        /// <summary>
        ///   Event handler. Called when the session's tests change.
        /// </summary>
        ///
        /// <param name="sender"> Source of the event</param>
        /// <param name="e">      Property Changed event information</param>
        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // Any change reported by the holder triggers a full reload, not only changes to Tests.
            LoadData();
        }

        /// <summary>
        ///   Reloads this object.
        /// </summary>
        public void UpdateData()
        {
            LoadData();
        }

        /// <summary>
        /// For a high-frequency audiogram nothing is recomputed, so the strings and visibilities
        /// keep their previous values.
        /// </summary>
        private void LoadData()
        {
            if (configuration.AudiogramFormat.Equals(AudiogramFormat.HighFrequency))
            {
                return;
            }

            SetPtaValues();
        }

        /// <summary>
        ///   Display air test pure tone average.
        /// </summary>
        ///
        /// <returns>true if it should be displayed, false otherwise.</returns>
        private bool DisplayAirTestPureToneAverage()
        {
            // A session without a SoundAudiometry test never shows the value; otherwise design
            // mode shows it whenever the option is selected, and live mode also needs a non-empty
            // string. Example: live mode, option selected, AirTestPureToneAverage empty, so the
            // result is false.
            if (sessionHolder.Principal?.Tests.Find<SoundAudiometry>() == null)
            {
                return false;
            }

            return configuration.AudiogramOptions.SiiPta.IsSelected && (designMode || !string.IsNullOrEmpty(AirTestPureToneAverage));
        }

        /// <summary>
        ///   Display bone test pure tone average.
        /// </summary>
        ///
        /// <returns>true if it should be displayed, false otherwise.</returns>
        private bool DisplayBoneTestPureToneAverage()
        {
            if (sessionHolder.Principal?.Tests.Find<SoundAudiometry>() == null)
            {
                return false;
            }

            return configuration.AudiogramOptions.SiiPta.IsSelected && (designMode || !string.IsNullOrEmpty(BoneTestPureToneAverage));
        }

        /// <summary>
        ///   Display siivalue.
        /// </summary>
        ///
        /// <returns>true if it should be displayed, false otherwise.</returns>
        private bool DisplaySiiValue()
        {
            if (sessionHolder.Principal?.Tests.Find<SoundAudiometry>() == null)
            {
                return false;
            }

            return configuration.AudiogramOptions.SiiPta.IsSelected && (designMode || !string.IsNullOrEmpty(SiiValue));
        }

        /// <summary>
        ///   Sets the PTA and SII string values.
        /// </summary>
        private void SetPtaValues()
        {
            // Without a SoundAudiometry test every slot and the panel are collapsed, and the
            // strings keep their previous values.
            if (sessionHolder.Principal?.Tests.Find<SoundAudiometry>() == null)
            {
                AirTestPureToneAverageVisibility = Visibility.Collapsed;
                BoneTestPureToneAverageVisibility = Visibility.Collapsed;
                SiiValueVisibility = Visibility.Collapsed;
                PtaSiiVisibility = Visibility.Collapsed;
                return;
            }

            // Any missing link in this chain gives null, and each getter below then returns null
            // for both ears.
            var pureToneData = sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession?.AudData?.PureToneData;
            // Converts the ear to the EarSide used by the PTA and SII entries so they can be
            // matched.
            var shelbyEar = Ear.ToShelbyEarSide();

            var airPtaValue = GetAirPtaValue(pureToneData, shelbyEar);
            var airPta = airPtaValue == null ? null : new Decibel(airPtaValue.Value);
            AirTestPureToneAverage = Decibel.Format(airPta);

            var bonePtaValue = GetBonePtaValue(pureToneData, shelbyEar);
            var bonePta = bonePtaValue == null ? null : new Decibel(bonePtaValue.Value);
            BoneTestPureToneAverage = Decibel.Format(bonePta);

            var siiValueValue = GetSiiValue(pureToneData, shelbyEar);
            var siiValueNullable = siiValueValue == null ? null : new Decibel(siiValueValue.Value);
            // The SII is already a rounded whole percentage, so a value under 0.5 means 0 and
            // gives an empty string. Example: a raw SII of 0.876 becomes 87.6, is rounded to 88,
            // and is shown as "88 %".
            SiiValue = siiValueNullable == null || siiValueNullable < 0.5 ? string.Empty : $@"{siiValueNullable.Value:##} %";

            // The other ear's values are read only to choose between Hidden and Collapsed below
            // and are never displayed.
            var otherEarSide = EarUtil.GetOtherEar(Ear).ToShelbyEarSide();
            var otherAirPtaValue = GetAirPtaValue(pureToneData, otherEarSide);
            var otherBonePtaValue = GetBonePtaValue(pureToneData, otherEarSide);
            var otherSiiValueValue = GetSiiValue(pureToneData, otherEarSide);

            // Hidden keeps its layout space while Collapsed does not, so a slot keeps its space
            // whenever the other ear has that value. In design mode this step is skipped and the
            // visibilities keep their previous values.
            if (designMode == false)
            {
                AirTestPureToneAverageVisibility = otherAirPtaValue == null ? Visibility.Collapsed : Visibility.Hidden;
                BoneTestPureToneAverageVisibility = otherBonePtaValue == null ? Visibility.Collapsed : Visibility.Hidden;
                SiiValueVisibility = otherSiiValueValue == null ? Visibility.Collapsed : Visibility.Hidden;
                PtaSiiVisibility = otherAirPtaValue == null && otherBonePtaValue == null && otherSiiValueValue == null ? Visibility.Collapsed : Visibility.Hidden;
            }

            // With the option off, the visibilities set above stand and no slot becomes Visible.
            if (configuration.AudiogramOptions.SiiPta.IsSelected == false)
            {
                return;
            }

            // Only values present for this ear are raised to Visible, and the rest keep the state
            // chosen above.
            if (airPta != null)
            {
                AirTestPureToneAverageVisibility = Visibility.Visible;
            }

            if (bonePta != null)
            {
                BoneTestPureToneAverageVisibility = Visibility.Visible;
            }

            if (siiValueNullable != null)
            {
                SiiValueVisibility = Visibility.Visible;
            }

            // Design mode always shows the panel; if no slot is Visible outside design mode,
            // PtaSiiVisibility keeps the value set above.
            if (AirTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                BoneTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                SiiValueVisibility.Equals(Visibility.Visible) || designMode)
            {
                PtaSiiVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///   Gets formatted double siivalue
        /// </summary>
        ///
        /// <param name="pureToneData"> Information describing the pure tone.</param>
        /// <param name="earSide">      The ear side.</param>
        ///
        /// <returns>The siivalue.</returns>
        private static double? GetSiiValue(EvnoVik.PureToneData pureToneData, EvnoVik.EarSide earSide)
        {
            // Takes the first non-null SII entry for the ear, treats its value as a fraction, and
            // scales it to a percentage before rounding.
            var siiValue = (pureToneData?.SIIs?.FirstOrDefault(p => p != null && p.EarSide == earSide)?.SiiValue);

            if (siiValue != null)
            {
                siiValue = siiValue * 100;
            }

            siiValue = GetFormattedShelbyPta(siiValue);

            return siiValue;
        }

        /// <summary>
        ///   Gets the air PTA value.
        /// </summary>
        ///
        /// <param name="pureToneData"> Information describing the pure tone.</param>
        /// <param name="earSide">      The ear side.</param>
        ///
        /// <returns>The air PTA value or null.</returns>
        private static double? GetAirPtaValue(EvnoVik.PureToneData pureToneData, EvnoVik.EarSide earSide)
        {
            // Returns the first entry for the ear, in list order, whose output is one of the three
            // air types.
            var ptaValues = pureToneData?.PTAs?.Where(x => x != null && x.EarSide == earSide);
            return GetFormattedShelbyPta(ptaValues?.FirstOrDefault(x => x.StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.AirConductor || x.StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.AirWithMasking || x.StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.AirWithoutMasking)?.PtaValue);
        }

        /// <summary>
        ///   Gets the bone PTA value.
        /// </summary>
        ///
        /// <param name="pureToneData"> Information describing the pure tone.</param>
        /// <param name="earSide">      The ear side.</param>
        ///
        /// <returns>The bone pta value.</returns>
        private static double? GetBonePtaValue(EvnoVik.PureToneData pureToneData, EvnoVik.EarSide earSide)
        {
            // Materialised once because the list is searched twice, and BoneWithMasking is
            // preferred over BoneWithoutMasking wherever each appears in the list.
            var ptaValues = pureToneData?.PTAs?.Where(x => x != null && x.EarSide == earSide)?.ToList();
            var ptaValue = ptaValues?.FirstOrDefault(x => x.StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.BoneWithMasking)?.PtaValue;

            if (ptaValue == null)
            {
                ptaValue = ptaValues?.FirstOrDefault(x => x.StimulusSignalOutput == EvnoVik.SignalOutputTypeDevice.BoneWithoutMasking)?.PtaValue;
            }

            ptaValue = GetFormattedShelbyPta(ptaValue);

            return ptaValue;
        }

        /// <summary>
        ///   Gets the formatted shelby PTA.
        /// </summary>
        ///
        /// <param name="pta">The PTA.</param>
        ///
        /// <returns>The formatted shelby PTA.</returns>
        private static double? GetFormattedShelbyPta(double? pta)
        {
            // Null stays null and negative values become null. Other values are rounded with
            // Math.Round's default to-even rule, so 12.5 becomes 12, 13.5 becomes 14 and 40.4
            // becomes 40.
            if (pta != null)
            {
                if (pta < 0)
                {
                    pta = null;
                }
                else
                {
                    pta = Math.Round(pta.Value);
                }
            }

            return pta;
        }

        /// <summary>
        ///   Event handler. Called when the Pta Siis property changes.
        /// </summary>
        ///
        /// <param name="sender">   Source of the event</param>
        /// <param name="args">Property Changed event information</param>
        private void OnSiiPtaPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Uses only the Display rules on the current strings, so after the option is toggled
            // each slot is Visible or Collapsed, and the Hidden state set by SetPtaValues is
            // replaced.
            AirTestPureToneAverageVisibility = DisplayAirTestPureToneAverage() ? 
                                                               Visibility.Visible : 
                                                               Visibility.Collapsed;

            BoneTestPureToneAverageVisibility = DisplayBoneTestPureToneAverage() ? 
                                                               Visibility.Visible : 
                                                               Visibility.Collapsed;

            SiiValueVisibility = DisplaySiiValue() ? 
                                             Visibility.Visible : 
                                             Visibility.Collapsed;

            // Unlike SetPtaValues, design mode alone does not make the panel Visible here.
            PtaSiiVisibility = AirTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                             BoneTestPureToneAverageVisibility.Equals(Visibility.Visible) ||
                             SiiValueVisibility.Equals(Visibility.Visible)
                                 ? Visibility.Visible
                                 : Visibility.Collapsed;
        }

        /// <summary>
        /// Removes the same three handlers the constructor added, so the holder and the option stop
        /// calling into a disposed instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            sessionHolder.Remove(x => x.Tests, OnSessionTestsChangedEvent);
            sessionHolder.PropertyChanged -= OnSessionTestsChangedEvent;
            configuration.AudiogramOptions.SiiPta.PropertyChanged -= OnSiiPtaPropertyChanged;
        }
        
        private Ear ear;
        private string airTestPureToneAverage;
        private string boneTestPureToneAverage;
        private string siiValue;
        private Visibility siiValueVisibility;
        private Visibility airTestPureToneAverageVisibility;
        private Visibility boneTestPureToneAverageVisibility;
        private Visibility ptaSiiVisibility;
        /// <summary>
        /// When true, slots are shown even without values and the other-ear visibility logic is
        /// skipped.
        /// </summary>
        private readonly bool designMode;
        /// <summary>
        /// Supplies the audiogram format, which stops loading for high-frequency audiograms, and
        /// the SiiPta option that decides whether values can be shown.
        /// </summary>
        private readonly AudiogramConfiguration configuration;
        /// <summary>
        /// Supplies the session whose tests and pure-tone data are read on every load.
        /// </summary>
        private readonly PrincipalHolder<Session> sessionHolder;
    }
}
