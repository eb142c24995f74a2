/*
 * Keeps a cached copy of two audiometer channels' settings (output routing, input signal,
 * frequency, intensity, tone switch, presentation mode and pulsing) and pushes them to the virtual
 * channels of an IAudiometer. Most setters store the new value first and only reach the hardware
 * when an audiometer exists and is running, so Activate starts the device and then replays every
 * cached field in a fixed order, while RequestDeactivate puts the tone state back and stops it.
 * Output and input changes briefly mute the channel, adjust the filter type, call the subclass's
 * UpdateMaxIntensities and then re-clamp the stored intensity against the new maximum, which may
 * also toggle extended range. A list of calibrated outputs built once in the constructor answers
 * OutputSupported, Transducercalibrated and HighFrequencyCalibrated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Audiometer;
using ZALNERO.Common.GeneralHardware.Audiometer.Calibration;
using IXTADOR.Spirit.Audiometer.Enums;
using EarSide = IXTADOR.Common.EarSide;
using Transducer = IXTADOR.Spirit.Audiometer.Enums.Transducer;
using PulseType = ZALNERO.Common.GeneralHardware.Audiometer.PulseType;


namespace AudLogic
{
    public abstract class TestLogicBase
    {
        /// <summary>
        /// Assigned only in the constructor and only when the hardware reports itself connected;
        /// otherwise it stays null and most members below become no-ops or return early.
        /// </summary>
        protected readonly IAudiometer audiometer;

        public IAudiometer Audiometer
        {
            get { return audiometer; }
        }


        //Physical Output channel 1 (A, B or C)
        protected OutputChannel outputChannel1 = OutputChannel.Off;
        //Physical Output channel 1 (A, B or C)
        protected OutputChannel outputChannel1b = OutputChannel.Off;
        //Physical Output channel 1 (A, B or C)
        protected OutputChannel outputChannel1c = OutputChannel.Off;
        //physical input channel 1 (Tone, signal, noise)
        private InputChannel inputChannel1;
        //physical frequency channel 1
        private int frequencyChannel1 = 1000;
        //physical tone switch 1
        private bool toneSwitchChannel1;
        //physical tone switch 2
        private bool toneSwitchChannel2;

        //physical presentation state
        private PresentationState presentationStateChannel1;

        //physical presentation state
        private PresentationState presentationStateChannel2;


        //physical intensity
        private int intensictyChannel1;

        //physical intensity
        private int intensictyChannel2;

        //physical interval between the availble intensity
        private readonly int intensityStep;

        //physical Pulse on/off modes
        private bool isPulsedChannel1;

        //physical Pulse on/off modes
        private bool isPulsedChannel2;
        //Physical Output channel 2 (A, B or C)
        protected OutputChannel outputChannel2 = OutputChannel.Off;
        //Physical Output channel 2 (A, B or C)
        protected OutputChannel outputChannel2b = OutputChannel.Off;
        //Physical Output channel 2 (A, B or C)
        protected OutputChannel outputChannel2c = OutputChannel.Off;
        //physical input channel 2 (Tone, signal, noise)
        private InputChannel inputChannel2 = InputChannel.Noise1000;
        //physical frequency channel 2
        private int frequencyChannel2 = 1000;

        //physical maximum Intensity
        protected int maxIntensityChannel1;
        //physical maximum Intensity
        protected int maxIntensityChannel2;
        //Determines the L/R setting
        protected EarSide routingCh1 = 0;
        //Determines the R/L setting
        protected EarSide routingCh2 = 0;




        //help variable to find out if it current is already equivalent free filtered (true) or quad (false)
        private bool useEquivalentFreeFieldFilter;

        /// <summary>
        /// Like audiometer, only set for connected hardware; FreeFieldSpeakerCount treats null as
        /// zero speakers.
        /// </summary>
        protected readonly IFreeFieldSetup freeFieldSetup;
        

        /// <summary>
        /// Whitelist checked by the PresentationState setters: channel 1 accepts only plain
        /// ToneOff/ToneOn, channel 2 also accepts the two pulsed states.
        /// </summary>
        private readonly Dictionary<Channel, List<PresentationState>> availablePresentationStates =
            new Dictionary<Channel, List<PresentationState>>()
            {
                {
                    Channel.Channel1, new List<PresentationState>()
                    {
                        PresentationState.ToneOff,
                        PresentationState.ToneOn
                    }
                },
                {
                    Channel.Channel2, new List<PresentationState>()
                    {
                        PresentationState.ToneOff,
                        PresentationState.ToneOn,
                        PresentationState.PulsedToneOff,
                        PresentationState.PulsedToneOn
                    }
                }
            };

        private Dictionary<Channel, List<PresentationState>> AvailablePresnetationStates
        {
            get { return availablePresentationStates; }
        }

        /// <summary>
        /// Track whether this class last switched the virtual channel into extended range;
        /// UpdateIntensityChannel1/2 compare against these so ExtendedRange is written only on a
        /// change. Both start false.
        /// </summary>
        private bool extendedRangeChannel1 = false;
        private bool extendedRangeChannel2 = false;


        /// <summary>
        /// A disconnected or null hardware leaves audiometer and freeFieldSetup null, so the code
        /// after the null check below is skipped and the object then mostly just stores values.
        /// </summary>
        protected TestLogicBase(ZALNERO.Common.GeneralHardware.IGeneralHardware hardware, IAudiometer aud)
        {
            if (hardware != null && hardware.Connected)
            {
                this.audiometer = aud;
                this.freeFieldSetup = hardware.GetInterface<ICalibrationSetup>().FreeFieldSetup;
                this.audiometer.UseMultiFrequency = true;
            }
            // Receives the audiometer field, not aud, so when the hardware was not connected the
            // field is still null and the calibrated list stays empty.
            BuildCalibratedOutputList(hardware, audiometer);
            // The step is fixed at 1 here, which makes the rounding in UpdateIntensityChannel1/2
            // leave every value unchanged.
            intensityStep = 1;

            if (audiometer == null)
                return;

            // Pushes the initial cached routing and signal types (outputs default to Off) so the
            // device starts in a state that matches the fields.
            this.audiometer.VirtualChannel1.HardwareChannel1.Output = outputChannel1.GetAsOutputTransducer();
            this.audiometer.VirtualChannel2.HardwareChannel1.Output = outputChannel2.GetAsOutputTransducer();

            this.audiometer.VirtualChannel1.SignalType = inputChannel1.GetAsSignalType(outputChannel1.GetEarSide());
            this.audiometer.VirtualChannel2.SignalType = inputChannel2.GetAsSignalType(outputChannel2.GetEarSide());
        }


        /// <summary>
        /// The hardware frequency is written only while running, but the maximum and the intensity
        /// are always recomputed, because the allowed maximum depends on frequency and the stored
        /// intensity may have to come down.
        /// </summary>
        public int FrequencyChannel1
        {
            get { return frequencyChannel1; }
            set
            {
                if (frequencyChannel1 == value)
                    return;
                frequencyChannel1 = value;
                if (audiometer != null && audiometer.Running)
                    audiometer.VirtualChannel1.Frequency = value;
                UpdateMaxIntensities(Channel.Channel1);
                UpdateIntensity(Channel.Channel1);
            }
        }

        public int FrequencyChannel2
        {
            get { return frequencyChannel2; }
            set
            {
                if (frequencyChannel2 == value)
                    return;
                frequencyChannel2 = value;
                if (audiometer != null && audiometer.Running)
                    audiometer.VirtualChannel2.Frequency = value;
                UpdateMaxIntensities(Channel.Channel2);
                UpdateIntensity(Channel.Channel2);
            }
        }

        /// <summary>
        /// Unlike the other setters this re-applies both channels at once and does not check
        /// whether the audiometer is null or running, so it needs an audiometer to be present.
        /// </summary>
        public bool UseEquivalentFreeFieldFilter
        {
            get { return useEquivalentFreeFieldFilter; }

            set
            {
                useEquivalentFreeFieldFilter = value;

                SetOutputChannel(OutputChannel1, InputChannel1, audiometer.VirtualChannel1,
                    outputChannel1.GetAsOutputTransducer(), Channel.Channel1);
                SetOutputChannel(OutputChannel2, InputChannel2, audiometer.VirtualChannel2,
                    outputChannel2.GetAsOutputTransducer(), Channel.Channel2);
           }
        }

        /// <summary>
        /// Storing the value before the running check means a change made while stopped is kept and
        /// applied later by Activate.
        /// </summary>
        public OutputChannel OutputChannel1
        {
            get { return this.outputChannel1; }
            set
            {
                if (this.outputChannel1 == value)
                    return;

                this.outputChannel1 = value;

                if (audiometer == null || !audiometer.Running)
                    return;
                SetOutputChannel(value, InputChannel1, audiometer.VirtualChannel1,
                    outputChannel1.GetAsOutputTransducer(), Channel.Channel1);
            }
        }

        /// <summary>
        /// Sets the second hardware channel of virtual channel 1; the sub-channel copies the main
        /// channel's signal type and reuses channel 1's tone switch and intensity.
        /// </summary>
        public virtual OutputChannel OutputChannel1b
        {
            get { return this.outputChannel1b; }
            set
            {
                if (this.outputChannel1b == value)
                    return;

                this.outputChannel1b = value;

                if (audiometer == null || !audiometer.Running)
                    return;
                SetOutputSubChannel(value, audiometer.VirtualChannel1, audiometer.VirtualChannel1.HardwareChannel2,
                    ToneSwitchChannel1, Channel.Channel1, IntensityChannel1);
            }
        }

        public virtual OutputChannel OutputChannel1c
        {
            get { return this.outputChannel1c; }
            set
            {
                // Only free-field outputs or Off are accepted for the third hardware channel; any
                // other value is dropped without changing the field.
                if (this.outputChannel1c == value || (!value.IsFreeField() && value != OutputChannel.Off))
                    return;

                this.outputChannel1c = value;

                if (audiometer == null || !audiometer.Running)
                    return;

                SetOutputSubChannel(value, audiometer.VirtualChannel1, audiometer.VirtualChannel1.HardwareChannel3,
                    ToneSwitchChannel1, Channel.Channel1, IntensityChannel1);
            }
        }

        /// <summary>
        /// Same flow as OutputChannel1, applied to virtual channel 2.
        /// </summary>
        public OutputChannel OutputChannel2
        {
            get { return this.outputChannel2; }
            set
            {
                if (this.outputChannel2 == value)
                    return;

                this.outputChannel2 = value;

                if (audiometer == null || !audiometer.Running)
                    return;
                SetOutputChannel(value, InputChannel2, audiometer.VirtualChannel2,
                    outputChannel2.GetAsOutputTransducer(), Channel.Channel2);
            }
        }

        public virtual OutputChannel OutputChannel2b
        {
            get { return this.outputChannel2b; }
            set
            {
                if (this.outputChannel2b == value)
                    return;

                this.outputChannel2b = value;

                if (audiometer == null || !audiometer.Running)
                    return;
                SetOutputSubChannel(value, audiometer.VirtualChannel2, audiometer.VirtualChannel2.HardwareChannel2,
                    ToneSwitchChannel2, Channel.Channel2, IntensityChannel2);
            }
        }

        public virtual OutputChannel OutputChannel2c
        {
            get { return this.outputChannel2c; }
            set
            {
                // Same free-field-or-Off restriction as OutputChannel1c, for channel 2.
                if (this.outputChannel2c == value || (!value.IsFreeField() && value != OutputChannel.Off))
                    return;

                this.outputChannel2c = value;

                if (audiometer == null || !audiometer.Running)
                    return;

                SetOutputSubChannel(value, audiometer.VirtualChannel2, audiometer.VirtualChannel2.HardwareChannel3,
                    ToneSwitchChannel2, Channel.Channel2, IntensityChannel2);
            }
        }

        /// <summary>
        /// The signal type is derived together with the ear side of OutputChannel1, so a change
        /// here is pushed through SetInputChannel with the current output.
        /// </summary>
        public InputChannel InputChannel1
        {
            get
            {
                return this.inputChannel1;
            }
            set
            {
                if (this.inputChannel1 == value)
                    return;

                this.inputChannel1 = value;

                if (audiometer == null || !audiometer.Running)
                    return;

                SetInputChannel(value, OutputChannel1, audiometer.VirtualChannel1, Channel.Channel1);
            }
        }

        public InputChannel InputChannel2
        {
            get
            {
                return this.inputChannel2;
            }
            set
            {
                if (this.inputChannel2 == value)
                    return;

                this.inputChannel2 = value;

                if (audiometer == null || !audiometer.Running)
                    return;

                SetInputChannel(value, OutputChannel2, audiometer.VirtualChannel2, Channel.Channel2);
            }
        }

        /// <summary>
        /// Setting the same value is ignored; any other value goes through the rounding, clamping
        /// and extended-range logic rather than being stored as given.
        /// </summary>
        public virtual int IntensityChannel1
        {
            get
            {
                return intensictyChannel1;
            }
            set
            {
                if (intensictyChannel1 == value)
                    return;

                UpdateIntensityChannel1(value);
            }
        }

        /// <summary>
        /// Switches a virtual channel's main output while it is muted, keeps the filter type
        /// consistent with the new output and signal, then re-derives maximum and intensity before
        /// unmuting.
        /// </summary>
        private void SetOutputChannel(OutputChannel value, InputChannel inputChannel, IVirtualChannel vChannel,
            OutputTransducer newOutput, Channel currentChannel)
        {
            bool muteState = false;

            // muteState remembers whether the channel was already muted, so the unmute at the end
            // only undoes a mute that this method applied itself.
            if (!vChannel.Mute)
                vChannel.Mute = true;
            else
                muteState = true;

            // The filter is dropped to Pure before the output changes and raised to
            // PureEquivalentFreeField only after it, so the channel never holds the equivalent
            // free-field filter together with an output that was judged unable to support it.
            var effFilterSupported = DetermineEffFilterSupport(value, inputChannel);

            //quad
            if (!effFilterSupported && vChannel.FilterType == FilterType.PureEquivalentFreeField)
                vChannel.FilterType = FilterType.Pure;

            //set a new output
            vChannel.HardwareChannel1.Output = newOutput;

            // equivalent filter
            if (effFilterSupported && vChannel.FilterType != FilterType.PureEquivalentFreeField)
                vChannel.FilterType = FilterType.PureEquivalentFreeField;

            // Done while still muted so that a lower maximum for the new output pulls the level
            // down before sound can return.
            UpdateMaxIntensities(currentChannel);
            UpdateIntensity(currentChannel);

            // Any exception from unmuting is discarded, so a failure here does not escape from the
            // property setter.
            try
            {
                if (!muteState)
                    vChannel.Mute = false;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Configures the second or third hardware channel of a virtual channel; the caller passes
        /// in the channel's tone switch and intensity, although only the tone switch is written
        /// here.
        /// </summary>
        private void SetOutputSubChannel(OutputChannel value, IVirtualChannel vChannel, IHardwareChannel hwChannel,
            bool tswitch, Channel currentChannel, int intensity)
        {
            bool muteState = false;

            if (!vChannel.Mute)
                vChannel.Mute = true;
            else
                muteState = true;

            hwChannel.Output = value.GetAsOutputTransducer();
            // An Off sub-channel gets Silence; otherwise it plays the same signal type as the main
            // hardware channel, so the main signal has to be set before a sub-channel is enabled.
            hwChannel.SignalType = value == OutputChannel.Off ? SignalType.Silence : vChannel.HardwareChannel1.SignalType;
            hwChannel.ToneSwitch = tswitch;

            UpdateMaxIntensities(currentChannel);
            UpdateIntensity(currentChannel);

            // Unlike SetOutputChannel, an exception from unmuting here is not caught.
            if (!muteState)
                vChannel.Mute = false;
           
        }

        /// <summary>
        /// Same filter ordering as SetOutputChannel, wrapped around the signal-type change instead
        /// of the output change, and without muting the channel.
        /// </summary>
        private void SetInputChannel(InputChannel value, OutputChannel outputChannel, IVirtualChannel vChannel,
            Channel currentChannel)
        {
            var effFilterSupported = DetermineEffFilterSupport(outputChannel, value);

            //quad
            if (!effFilterSupported && vChannel.FilterType == FilterType.PureEquivalentFreeField)
                vChannel.FilterType = FilterType.Pure;

            // The signal type depends on the ear side of the current output, so the same input can
            // map to different signal types for left and right.
            vChannel.SignalType = value.GetAsSignalType(outputChannel.GetEarSide());

            // equivalent filter
            if (effFilterSupported && vChannel.FilterType != FilterType.PureEquivalentFreeField)
                vChannel.FilterType = FilterType.PureEquivalentFreeField;

            UpdateMaxIntensities(currentChannel);
            UpdateIntensity(currentChannel);
        }

        /// <summary>
        /// Re-applies the cached intensity through UpdateIntensityChannel1/2; after a maximum
        /// change this clamps it. Channel.Both updates both channels.
        /// </summary>
        private void UpdateIntensity(Channel channel)
        {
            if (channel == Channel.Channel1 || channel == Channel.Both)
                UpdateIntensityChannel1(IntensityChannel1);
            if (channel == Channel.Channel2 || channel == Channel.Both)
                UpdateIntensityChannel2(IntensityChannel2);
        }



        /*/
        *
        * UpdateMaxIntensities
        * The maximum intensity of the channels is now calculated/updated directly in the method 
        * UpdateMaxIntensities instead in the method CalculateMaxLevelChannel1/CalculateMaxLevelChannel2
        * 
        * */
        protected abstract void UpdateMaxIntensities(Channel channel);


        /*
         * CalculateMaxLevelChannel1
         * CalculateMaxLevelChannel2
         * Both methods shouldn't do anything anymore, maximum intensity-logic
         * will be done in UpdateMaxIntensities. These methods heancefort are useless
         * but we still need them for overridings
         * ->
         */
        protected virtual void CalculateMaxLevelChannel1()
        {
        }
        /*
        * CalculateMaxLevelChannel1
        * CalculateMaxLevelChannel2
        * Both methods shouldn't do anything anymore, maximum intensity-logic
        * will be done in UpdateMaxIntensities. These methods heancefort are useless
        * but we still need them for overridings
        * <--
        */
        protected virtual void CalculateMaxLevelChannel2()
        {
        }

        /// <summary>
        /// Rounds the value to the intensity step, clamps it to -10 up to the channel maximum,
        /// toggles extended range with a hysteresis band, then stores it and writes it to virtual
        /// channel 1 whenever an audiometer exists, running or not.
        /// </summary>
        protected void UpdateIntensityChannel1(int value)
        {
            // Rounds to the nearest step: a remainder below half a step is dropped, otherwise the
            // value is rounded up. With the step of 1 the remainder is always 0, so nothing
            // changes.
            if (value % this.intensityStep < this.intensityStep * (1 / 2.0))
            {
                value -= value % this.intensityStep;
            }
            else
            {
                value -= value % this.intensityStep;
                value += this.intensityStep;
            }

            // Example: with maxIntensityChannel1 = 120, an input of 130 becomes 120 and an input
            // of -15 becomes -10.
            if (value < -10)
            {
                value = -10;
            }
            else if (value > this.maxIntensityChannel1)
            {
                value = this.maxIntensityChannel1 - this.maxIntensityChannel1 % this.intensityStep;
            }

            //Extended Level
            var extLevelStart = Math.Max(this.maxIntensityChannel1 - 70 + 1,
                (int)(Math.Truncate(this.maxIntensityChannel1 * 0.2)));
            // With maxIntensityChannel1 = 120: extLevelStart = max(120 - 69, trunc(24)) = 51 and
            // extLevelEnd = 120 - 21 = 99. Extended range turns on at 99 or more and off below 51,
            // and values from 51 to 98 keep the current state.
            var extLevelEnd = this.maxIntensityChannel1 - 20 - 1;

            var setExtLevel = value >= extLevelEnd;
            var unsetExtLevel = value < extLevelStart;


            // Only one branch can run, and each one needs the tracked state to be on the opposite
            // side, so ExtendedRange is written only when it actually flips.
            if (audiometer != null && extendedRangeChannel1 && unsetExtLevel)
            {
                // Before extended range is switched off, the level is first parked at the lower
                // boundary, and before it is switched on (below) it is parked at the upper
                // boundary; the final level is written afterwards in either case.
                if (value < extLevelStart)
                    audiometer.VirtualChannel1.Level = extLevelStart;
                audiometer.VirtualChannel1.ExtendedRange = false;
                extendedRangeChannel1 = false;
            }
            else if (audiometer != null && !extendedRangeChannel1 && setExtLevel)
            {
                if (value > extLevelEnd)
                    audiometer.VirtualChannel1.Level = extLevelEnd;
                audiometer.VirtualChannel1.ExtendedRange = true;
                extendedRangeChannel1 = true;
            }

            this.intensictyChannel1 = value;

            // Written after the extended-range switch so the device gets the final level in its
            // new range.
            if (audiometer != null)            
                audiometer.VirtualChannel1.Level = this.intensictyChannel1;
        }

        /// <summary>
        /// Same contract as IntensityChannel1, going through UpdateIntensityChannel2.
        /// </summary>
        public virtual int IntensityChannel2
        {
            get
            {
                return intensictyChannel2;
            }
            set
            {
                if (intensictyChannel2 == value)
                    return;

                UpdateIntensityChannel2(value);
            }
        }

        /// <summary>
        /// Mirror of UpdateIntensityChannel1 for virtual channel 2, using maxIntensityChannel2 and
        /// extendedRangeChannel2.
        /// </summary>
        protected void UpdateIntensityChannel2(int value)
        {
            if (value % this.intensityStep < this.intensityStep * (1 / 2.0))
            {
                value -= value % this.intensityStep;
            }
            else
            {
                value -= value % this.intensityStep;
                value += this.intensityStep;
            }

            if (value < -10)
            {
                value = -10;
            }
            else if (value > this.maxIntensityChannel2)
            {
                value = this.maxIntensityChannel2 - this.maxIntensityChannel2 % this.intensityStep;
            }

            //Extended Level
            var extLevelStart = Math.Max(this.maxIntensityChannel2 - 70 + 1,
                (int)(Math.Truncate(this.maxIntensityChannel2 * 0.2)));
            var extLevelEnd = this.maxIntensityChannel2 - 20 - 1;

            var setExtLevel = value >= extLevelEnd;
            var unsetExtLevel = value < extLevelStart;


            if (audiometer != null && extendedRangeChannel2 && unsetExtLevel)
            {
                if (value < extLevelStart)
                    audiometer.VirtualChannel2.Level = extLevelStart;
                audiometer.VirtualChannel2.ExtendedRange = false;
                extendedRangeChannel2 = false;
            }
            else if (audiometer != null && !extendedRangeChannel2 && setExtLevel)
            {
                if (value > extLevelEnd)
                    audiometer.VirtualChannel2.Level = extLevelEnd;
                audiometer.VirtualChannel2.ExtendedRange = true;
                extendedRangeChannel2 = true;
            }

            this.intensictyChannel2 = value;

            // Writes the already-rounded value, which is the same as the stored field.
            if (audiometer != null)
                audiometer.VirtualChannel2.Level = value;
        }

        /// <summary>
        /// The hardware is written only on a change and without a running check; Activate writes
        /// the hardware switch directly as well, because this setter skips values equal to the
        /// cache.
        /// </summary>
        public virtual bool ToneSwitchChannel1
        {
            get
            {
                return toneSwitchChannel1;
            }
            set
            {
                if (toneSwitchChannel1 == value)
                    return;

                toneSwitchChannel1 = value;
                if (audiometer != null)
                    audiometer.VirtualChannel1.ToneSwitch = value;
            }
        }

        public virtual bool ToneSwitchChannel2
        {
            get
            {
                return toneSwitchChannel2;
            }
            set
            {
                if (toneSwitchChannel2 == value)
                    return;

                toneSwitchChannel2 = value;
                if (audiometer != null)
                    audiometer.VirtualChannel2.ToneSwitch = value;
            }
        }
        /// <summary>
        /// Maps the state to the virtual channel's tone switch mode: ToneOff selects PUSH and
        /// ToneOn selects CONSTANT.
        /// </summary>
        public virtual PresentationState PresentationStateChannel1
        {
            get
            {
                return presentationStateChannel1;
            }
            set
            {
                if (presentationStateChannel1 == value)
                    return;
                // With a wave input the state is stored without the whitelist check and without
                // touching the hardware mode.
                if (inputChannel1.IsWave())
                {
                    presentationStateChannel1 = value;
                    return;
                }
                // States outside the channel-1 whitelist, such as the pulsed ones, are ignored and
                // the previous state is kept.
                if (!AvailablePresnetationStates[Channel.Channel1].Contains(value))
                    return;

                presentationStateChannel1 = value;
                if (audiometer != null)
                    audiometer.VirtualChannel1.ToneSwitchMode = value == PresentationState.ToneOff
                        ? ToneSwitchMode.PUSH
                        : ToneSwitchMode.CONSTANT;
            }
        }

        /// <summary>
        /// Channel 2 also accepts the pulsed states: ToneOff and PulsedToneOff select PUSH, ToneOn
        /// and PulsedToneOn select CONSTANT. The pulse settings themselves come only from
        /// IsPulsedChannel2.
        /// </summary>
        public virtual PresentationState PresentationStateChannel2
        {
            get
            {
                return presentationStateChannel2;
            }
            set
            {
                if (presentationStateChannel2 == value)
                    return;
                if (!AvailablePresnetationStates[Channel.Channel2].Contains(value))
                    return;

                presentationStateChannel2 = value;
                if (audiometer != null)
                    audiometer.VirtualChannel2.ToneSwitchMode = value == PresentationState.ToneOff || value == PresentationState.PulsedToneOff
                        ? ToneSwitchMode.PUSH
                        : ToneSwitchMode.CONSTANT;
            }
        }

        /// <summary>
        /// Takes the low 16 bits of the free-field configuration's enum value as the speaker count,
        /// and 0 when there is no free-field setup.
        /// </summary>
        public int FreeFieldSpeakerCount
        {
            get
            {
                return freeFieldSetup == null ? 0 : (int)freeFieldSetup.FreeFieldConfiguration & 0xFFFF;
            }
        }

        /// <summary>
        /// True only when that count is exactly 4.
        /// </summary>
        public bool FourSpeakerMode
        {
            get
            {
                return FreeFieldSpeakerCount == 4;
            }
        }

        /// <summary>
        /// Without an audiometer the change is refused and the field keeps its old value, unlike
        /// most other setters, which still cache the value.
        /// </summary>
        public virtual bool IsPulsedChannel1
        {
            get
            {
                return isPulsedChannel1;
            }
            set
            {
                if (value == isPulsedChannel1 || audiometer == null)
                    return;
                isPulsedChannel1 = value;
                SetPulse(audiometer.VirtualChannel1.Pulse, isPulsedChannel1);
            }
        }

        public virtual bool IsPulsedChannel2
        {
            get
            {
                return isPulsedChannel2;
            }
            set
            {
                if (value == isPulsedChannel2 || audiometer == null)
                    return;
                isPulsedChannel2 = value;
                SetPulse(audiometer.VirtualChannel2.Pulse, isPulsedChannel2);
            }
        }


        //SpirithDBLogic --Start
        

        private bool DetermineEffFilterSupport(OutputChannel outputChannel, InputChannel inputChannel)
        {
            // True only when the flag is set and the audiometer supports equivalent free field for
            // this transducer and signal; the signal type is always derived for the left ear here.
            // It needs a non-null audiometer.
            return UseEquivalentFreeFieldFilter &&
                   audiometer.GetSupportsEquivalentFreeField(outputChannel.GetAsOutputTransducer(),
                       inputChannel.GetAsSignalType(EarSide.Left));
        }

        /// <summary>
        /// Pulsed means a 200 ms on and 200 ms off square pulse; switching to continuous changes
        /// only the presentation and leaves the previous type and times as they are.
        /// </summary>
        private void SetPulse(IPulseSettings pulse, bool isPulsed)
        {
            pulse.PulsePresentation = isPulsed ? PulsePresentation.PULSE_200 : PulsePresentation.CONTINUOUS;

            if (isPulsed == false)
                return;

            pulse.PulseType = PulseType.SQUARE;
            pulse.OnTime = 200;
            pulse.OffTime = 200;
        }

        /// <summary>
        /// The getter maps the main output back to a transducer. The setter first switches off both
        /// sub-channels, then picks a main output whose side depends on channel 2's current ear
        /// side; GetEarSide dereferences Audiometer, so this needs one to be present.
        /// </summary>
        public Transducer IXTADORTransducer1
        {
            get { return this.OutputChannel1.GetAsTransducer(); }
            set
            {
                //Shut down outputs of transducers that are not assigned in edits each transducer combo right
                if (this.OutputChannel1b != OutputChannel.Off)
                    this.OutputChannel1b = OutputChannel.Off;
                if (this.OutputChannel1c != OutputChannel.Off)
                    this.OutputChannel1c = OutputChannel.Off;


                // Transducer values without a case leave OutputChannel1 unchanged, although the
                // sub-channels have already been turned off.
                switch (value)
                {
                    case Transducer.TDH:
                        OutputChannel1 = GetEarSide(Channel.Channel2) == EarSide.Left ? OutputChannel.B : OutputChannel.A;
                        break;
                    case Transducer.EAR3A:
                        // When channel 2 also uses EAR3A the choice between C and D is reversed
                        // compared with the other case, so channel 1's pick depends on both
                        // channel 2's transducer and its ear side.
                        if (OutputChannel2.GetAsTransducer() == Transducer.EAR3A)
                            OutputChannel1 = (GetEarSide(Channel.Channel2) == EarSide.Left) ? OutputChannel.C : OutputChannel.D;
                        else
                            OutputChannel1 = (GetEarSide(Channel.Channel2) == EarSide.Left) ? OutputChannel.D : OutputChannel.C;
                        break;
                    case Transducer.BC:
                        OutputChannel1 = OutputChannel.L;
                        break;
                    case Transducer.SF:
                        OutputChannel1 = (GetEarSide(Channel.Channel2) == EarSide.Left) ? OutputChannel.H : OutputChannel.G;
                        break;
                    case Transducer.MLR:
                        OutputChannel1 = (GetEarSide(Channel.Channel2) == EarSide.Left) ? OutputChannel.F : OutputChannel.E;
                        break;
                    case Transducer.EarphoneHF:
                        OutputChannel1 = (GetEarSide(Channel.Channel2) == EarSide.Left) ? OutputChannel.Q : OutputChannel.R;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of IXTADORTransducer1: it clears the channel-2 sub-channels and chooses
        /// OutputChannel2 based on channel 1's ear side and transducer.
        /// </summary>
        public Transducer IXTADORTransducer2
        {
            get { return this.OutputChannel2.GetAsTransducer(); }
            set
            {
                //Shut down outputs of transducers that are not assigned in edits each transducer combo right
                if (this.OutputChannel2b != OutputChannel.Off)
                    this.OutputChannel2b = OutputChannel.Off;
                if (this.OutputChannel2c != OutputChannel.Off)
                    this.OutputChannel2c = OutputChannel.Off;

                switch (value)
                {
                    case Transducer.TDH:
                        // Mirrors IXTADORTransducer1, with the ear side read from channel 1.
                        OutputChannel2 = GetEarSide(Channel.Channel1) == EarSide.Left ? OutputChannel.B : OutputChannel.A;
                        break;
                    case Transducer.EAR3A:

                        if (OutputChannel1.GetAsTransducer() == Transducer.EAR3A)
                            OutputChannel2 = (GetEarSide(Channel.Channel1) == EarSide.Left) ? OutputChannel.C : OutputChannel.D;
                        else
                            OutputChannel2 = (GetEarSide(Channel.Channel1) == EarSide.Left) ? OutputChannel.D : OutputChannel.C;
                        break;
                    case Transducer.BC:
                        OutputChannel2 = OutputChannel.L;
                        break;
                    case Transducer.SF:
                        OutputChannel2 = (GetEarSide(Channel.Channel1) == EarSide.Left) ? OutputChannel.H : OutputChannel.G;
                        break;
                    case Transducer.MLR:
                        OutputChannel2 = (GetEarSide(Channel.Channel1) == EarSide.Left) ? OutputChannel.F : OutputChannel.E;
                        break;
                    case Transducer.EarphoneHF:
                        OutputChannel2 = (GetEarSide(Channel.Channel1) == EarSide.Left) ? OutputChannel.Q : OutputChannel.R;
                        break;
                }
            }
        }
        //SpirithDBLogic -- end

        protected readonly List<OutputTransducer> CalibratedOutputsList = new List<OutputTransducer>();

        /// <summary>
        /// Collects the outputs the audiometer supports that also have a transducer setup whose
        /// type is not NONE; Off is always kept. It stays empty when either the calibration
        /// interface or the audiometer is null.
        /// </summary>
        private void BuildCalibratedOutputList(IGeneralHardware hardware, IAudiometer aud)
        {
            var setup = hardware.GetInterface<ICalibrationSetup>();
            if (setup!=null && aud!=null)
            {
                foreach (var transducer in aud.SupportedOutputs)
                {
                    try
                    {
                        // An exception while reading one transducer's setup only leaves that
                        // transducer out, and the loop continues with the next one.
                        if (transducer == OutputTransducer.Off || setup.GetTransducerSetup(transducer).TransducerType != TransducerType.NONE)
                            CalibratedOutputsList.Add(transducer);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Checks if an OutputChannel is supported by the linked Audiometer
        /// </summary>
        /// <param name="outputchannel"></param>
        /// <returns></returns>
        public bool OutputSupported(OutputChannel outputchannel)
        {
            // Channels without a mapping in ConvertOutputChannel throw there and are reported as
            // unsupported instead of being passed on.
            OutputTransducer output;
            try
            {
                output = ConvertOutputChannel(outputchannel);
            }
            catch (Exception)
            {
                return false;
            }
            // Also false when there is no audiometer, even though the list would already be empty
            // in that case.
            if (Audiometer != null)
                return this.CalibratedOutputsList.Any(ot => ot == output);
            return false;
        }

        /// <summary>
        /// An empty list or a missing audiometer gives false. Most transducers need two outputs
        /// calibrated: EarphoneHF needs WAV_III and WAV_I, SF needs 6867A and 6867B, TDH needs TDH
        /// and TDH_MASK, MLR needs IS3 and IS4. EAR3A and BC need one each.
        /// </summary>
        public virtual bool Transducercalibrated(Transducer xducer)
        {
            try
            {
                if (CalibratedOutputsList.Count == 0)
                    return false;
                switch (xducer)
                {
                    case Transducer.EAR3A:
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.TDH_EAR3A));
                    case Transducer.BC:
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.BC));
                    case Transducer.EarphoneHF:
                        // The inner Any is evaluated once for each matching outer element, so the
                        // result is true only when both outputs are in the list.
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.WAV_III && CalibratedOutputsList.Any(ht => ht == OutputTransducer.WAV_I)));
                    case Transducer.SF:
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.WAV_6867A && CalibratedOutputsList.Any(sf => sf == OutputTransducer.WAV_6867B)));
                    case Transducer.TDH:
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.TDH && CalibratedOutputsList.Any(tm => tm == OutputTransducer.TDH_MASK)));
                    case Transducer.MLR:
                        return (Audiometer != null && CalibratedOutputsList.Any(ot => ot == OutputTransducer.IS3 && CalibratedOutputsList.Any(im => im == OutputTransducer.IS4)));
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Starts the device and replays all cached state, so it must be called before any setter's
        /// "running" branch can reach the hardware.
        /// </summary>
        public virtual void Activate()
        {
            if (audiometer == null)
                return;


            // Signal types are pushed before the outputs and frequency, matching the order used in
            // the constructor.
            audiometer.Start();


            //setLogic_Type
            audiometer.VirtualChannel1.SignalType = inputChannel1.GetAsSignalType(outputChannel1.GetEarSide());
            audiometer.VirtualChannel2.SignalType = inputChannel2.GetAsSignalType(outputChannel2.GetEarSide());

            //setLeftEarOut
            audiometer.VirtualChannel1.HardwareChannel1.Output = outputChannel1.GetAsOutputTransducer();

            //setLeftBC
            audiometer.VirtualChannel1.HardwareChannel2.Output = outputChannel1b.GetAsOutputTransducer();

            //setLeftEarPhone
            audiometer.VirtualChannel1.HardwareChannel3.Output = outputChannel1c.GetAsOutputTransducer();

            //setLeftFreq
            audiometer.VirtualChannel1.Frequency = frequencyChannel1;

            // The maximum is refreshed before the cached intensity is re-applied so the clamp uses
            // the limit for the current output and frequency.
            UpdateMaxIntensities(Channel.Channel1);
            //setLeftIntensity
            UpdateIntensityChannel1(intensictyChannel1);
            // After clamping, an intensity above 100 is lowered to 100 through the property.
            // Example: a maximum of 120 and a stored 110 give 110 from the clamp and then 100
            // here.
            if (IntensityChannel1 > 100)
            {
                IntensityChannel1 = 100;
            }


            //setRightEarOut
            audiometer.VirtualChannel2.HardwareChannel1.Output = outputChannel2.GetAsOutputTransducer();

            //setRightBC
            audiometer.VirtualChannel2.HardwareChannel2.Output = outputChannel2b.GetAsOutputTransducer();

            //setRightEarPhone
            audiometer.VirtualChannel2.HardwareChannel3.Output = outputChannel2c.GetAsOutputTransducer();

            //setRightFreq
            audiometer.VirtualChannel2.Frequency = frequencyChannel2;

            UpdateMaxIntensities(Channel.Channel2);
            UpdateIntensityChannel2(intensictyChannel2);
            if (IntensityChannel2 > 100)
            {
                IntensityChannel2 = 100;
            }

            // Both channels are unmuted only after routing and levels are in place.
            audiometer.VirtualChannel1.Mute = false;
            audiometer.VirtualChannel2.Mute = false;
            ToneSwitchChannel1 = false;
            ToneSwitchChannel2 = false;
            // Written directly because the property setters above skip a value equal to the cache,
            // and the cache may already be false while the device is not.
            audiometer.VirtualChannel1.ToneSwitch = false;
            audiometer.VirtualChannel2.ToneSwitch = false;

        }


        /// <summary>
        /// Presentation is reset through the properties, which with an audiometer present switches
        /// a whitelisted state to PUSH mode; the tone-switch fields are cleared without a hardware
        /// write before the device is stopped. It always returns true.
        /// </summary>
        public virtual bool RequestDeactivate()
        {
            if (audiometer != null)
            {
                PresentationStateChannel1 = PresentationState.ToneOff;
                PresentationStateChannel2 = PresentationState.ToneOff;
                // Only the cached flags are cleared here; the device is stopped right after.
                toneSwitchChannel1 = false;
                toneSwitchChannel2 = false;

                audiometer.Stop();
            }

            return true;
        }


        /// <summary>
        /// Turns the audiometer's supported signal types into selectable inputs; it returns null
        /// rather than an empty list when there is no audiometer.
        /// </summary>
        public virtual IEnumerable<InputChannel> AvailebelSignals(Channel channel)
        {

            if (audiometer == null)
                return null;

            var inputs = new List<InputChannel>();

            foreach (var availableSignal in audiometer.SupportedSignals)
            {
                switch (availableSignal)
                {
                    case SignalType.Tone:
                        inputs.Add(InputChannel.Tone);
                        break;
                    case SignalType.CombinedWarbledTone:
                        inputs.Add(InputChannel.Signal);
                        break;
                    case SignalType.NarrowBandNoise:
                        inputs.Add(InputChannel.Noise1000);
                        break;
                    case SignalType.WhiteNoise:
                        inputs.Add(InputChannel.Noise4000);
                        break;
                    case SignalType.WaveFile:
                        // Wave files are offered only on channel 2.
                        if (channel == Channel.Channel2)
                            inputs.Add(InputChannel.Wav);
                        break;
                    case SignalType.Silence:
                    case SignalType.PureTone:
                    case SignalType.FrequencyModulatedTone:
                    case SignalType.MultiTone:
                    case SignalType.SilenceEnd:
                    case SignalType.HighPassNoise:
                    case SignalType.PinkNoise:
                    case SignalType.PinkNoiseLow:
                    case SignalType.PinkNoiseHigh:
                    case SignalType.SSINoise:
                    case SignalType.SpeechShapedNoise:
                    case SignalType.DynamicSignal:
                        break;
                    // A SignalType value not named in any case throws, so a new signal type has to
                    // be added to this switch.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return inputs;
        }

        /// <summary>
        /// Checks the high-frequency earphone first (any calibrated tone frequency counts), then
        /// TDH with at least one calibrated frequency above 12000 Hz. The audiometer is
        /// dereferenced only after Transducercalibrated, which already returned false when it is
        /// null.
        /// </summary>
        public bool HighFrequencyCalibrated()
        {
            if (Transducercalibrated(Transducer.EarphoneHF))
            {
                return audiometer.GetCalibratedFrequencies(OutputTransducer.WAV_III, SignalType.Tone, FilterType.Pure).Any();
            }
            else if (Transducercalibrated(Transducer.TDH))
            {
                return audiometer.GetCalibratedFrequencies(OutputTransducer.TDH, SignalType.Tone,
                    FilterType.Pure).Any(x => x > 12000);
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the hardware's second output rather than the cached outputChannel1b/2b field, so
        /// it reflects what has actually been applied to the device. It needs Audiometer to be
        /// non-null.
        /// </summary>
        public EarSide GetEarSide(Channel channel)
        {
            if (channel == Channel.Channel1)
            {
                //special option in the list requires you to set 2 channels with different sides
                if (this.Audiometer.VirtualChannel1.HardwareChannel2.Output != OutputTransducer.Off)
                    return EarSide.Both;
                return outputChannel1.GetEarSide();

            }
            else if (channel == Channel.Channel2)
            {
                //special option in the list requires you to set 2 channels with different sides
                if (this.Audiometer.VirtualChannel2.HardwareChannel2.Output != OutputTransducer.Off)
                    return EarSide.Both;
                return outputChannel2.GetEarSide();
            }
            else
            {
                // Channel.Both and any other value are rejected; only single channels have an ear
                // side here.
                throw new NotImplementedException("The channel specifier was not defined!");
            }
        }

        /// <summary>
        /// Its own channel-to-transducer table, used only by OutputSupported. C and D both map to
        /// TDH_EAR3A, and F and O both map to IS4; unmapped channels throw.
        /// </summary>
        private OutputTransducer ConvertOutputChannel(OutputChannel outputchannel)
            {
                switch (outputchannel)
                {
                    case OutputChannel.A:
                        return OutputTransducer.TDH_MASK;
                    case OutputChannel.B:
                        return OutputTransducer.TDH;
                    case OutputChannel.C:
                        return OutputTransducer.TDH_EAR3A;
                    case OutputChannel.D:
                        return OutputTransducer.TDH_EAR3A;
                    case OutputChannel.E:
                        return OutputTransducer.IS3;
                    case OutputChannel.F:
                        return OutputTransducer.IS4;
                    case OutputChannel.S:
                        return OutputTransducer.BC_II;
                    case OutputChannel.T:
                        return OutputTransducer.TDH_II;
                    case OutputChannel.G:
                        return OutputTransducer.WAV_6867B;
                    case OutputChannel.H:
                        return OutputTransducer.WAV_6867A;
                    case OutputChannel.Off:
                        return OutputTransducer.Off;
                    case OutputChannel.L:
                        return OutputTransducer.BC;
                    case OutputChannel.Q:
                        return OutputTransducer.WAV_III;
                    case OutputChannel.R:
                        return OutputTransducer.WAV_I;
                    case OutputChannel.O:
                        return OutputTransducer.IS4;
                    default:
                        throw new NotImplementedException("OutputChannel needs to be mapped to a OutputTransducer");
                }
            }

        /// <summary>
        /// Read-only for callers; the value is set by the subclass in UpdateMaxIntensities and is 0
        /// until then.
        /// </summary>
        public int MaxIntensityChannel1
        {
            get
            {
                return maxIntensityChannel1;
            }
        }

        public int MaxIntensityChannel2
        {
            get
            {
                return maxIntensityChannel2;
            }
        }

    }
}
