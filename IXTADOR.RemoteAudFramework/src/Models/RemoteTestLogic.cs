/*
 * Adapts the base test logic for remote control. It sets default outputs, inputs and frequencies
 * for both channels, then lets callers change routing, stimulus, presentation and calibration
 * through small methods. SetRouting and OutputCount share the primary, b and c output properties
 * of each channel and the FourSpeakerMode flag, so OutputCount counts whatever SetRouting last
 * assigned. Maximum intensities are recomputed per channel from the three hardware outputs of that
 * virtual channel. Routing changes are published through the optional event aggregator, and extra
 * log lines are written only when EnhancedLogging is on.
 */
using IXTADOR.RemoteAudFramework.Events;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using IXTADOR.RemoteAudFramework.enums;
using IXTADOR.Spirit.Audiometer.Enums;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Audiometer;
using Microsoft.Practices.Prism.PubSubEvents;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using AUDCommonCE;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using Transducer = IXTADOR.Spirit.Audiometer.Enums.Transducer;

namespace IXTADOR.RemoteAudFramework.Models
{
    public class RemoteTestLogic : AudLogic.TestLogicBase
    {
        /// <summary>
        /// Headset transducer types: UpdateWillRequireHeadsetChange reports a change only when both
        /// transducers are in this list.
        /// </summary>
        private readonly List<Transducer> headsetTransducers = new List<Transducer>()
        {
            Transducer.HighFrequencyPhone,
            Transducer.Insert,
            Transducer.Phone
        };

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sets start-up defaults after the base constructor: phones left and right, tone and
        /// informative inputs, 1000 Hz on both channels, and the speaker routing strings that
        /// SetRouting reads for both-sided four-speaker free field.
        /// </summary>
        public RemoteTestLogic(IGeneralHardware hardware, IAudiometer aud) : base(hardware, aud)

        {
            OutputChannel1 = OutputChannel.PhoneLeft;
            OutputChannel2 = OutputChannel.PhoneRight;

            InputChannel1 = InputChannel.Tone;
            InputChannel2 = InputChannel.Informative2;

            FrequencyChannel1 = 1000;
            FrequencyChannel2 = 1000;
            
            // SetRouting indexes the first three entries of RoutingList, so any routing assigned
            // here must yield at least three outputs or the List indexer throws
            // ArgumentOutOfRangeException.
            Channel1MultiSpeakerRouting = new SpeakerRouting("12--");
            Channel2MultiSpeakerRouting = new SpeakerRouting("--34");
        }

        /// <summary>
        /// Optional; when null, SetRouting skips publishing RoutingChangedEvent.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Returns the side that SetRouting last recorded for channel 1.
        /// </summary>
        public EarSide Channel1Routing => routingCh1;

        public EarSide Channel2Routing => routingCh2;

        /// <summary>
        /// Writes three input calibrations: external A to the left external input, external B to
        /// the right external input, and the microphone level to the mono microphone.
        /// </summary>
        public void SetExtLevels(double extAlevel, double extBlevel ,double micLevel)
        {
            audiometer.SetInputCalibration(SignalType.ExternalLeft, extAlevel); 
            audiometer.SetInputCalibration(SignalType.ExternalRight, extBlevel);
            audiometer.SetInputCalibration(SignalType.MicMono, micLevel);
        }


        /// <summary>
        /// BothSame recalculates both channels, and Channel1 or Channel2 recalculates only that
        /// channel. Any other value leaves both maxima unchanged.
        /// </summary>
        protected override void UpdateMaxIntensities(AUDCommonCE.Enums.Channel channel)
        {
            
            if (channel == AUDCommonCE.Enums.Channel.Channel1 || channel == AUDCommonCE.Enums.Channel.BothSame)
            {
                CalculateMaxLevelChannel1();
            }
            if (channel == AUDCommonCE.Enums.Channel.Channel2 || channel == AUDCommonCE.Enums.Channel.BothSame)
            {
                CalculateMaxLevelChannel2();
            }

        }

        /// <summary>
        /// Takes the highest MaxLevel among the non-Off hardware outputs of virtual channel 1. An
        /// Off output contributes double.MinValue, so it never wins. Example: levels 100.0, Off and
        /// 90.5 give 100.0, stored as 100. The int cast truncates, so 95.7 would become 95.
        /// </summary>
        protected override void CalculateMaxLevelChannel1()
        {

            var maxTransducer1LevelCh1 = audiometer.VirtualChannel1.HardwareChannel1.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off
                ? audiometer.VirtualChannel1.HardwareChannel1.MaxLevel
                : double.MinValue;

            var maxTransducer2LevelCh1 = audiometer.VirtualChannel1.HardwareChannel2.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off 
                ? audiometer.VirtualChannel1.HardwareChannel2.MaxLevel 
                : double.MinValue;

            var maxTransducer3LevelCh1 = audiometer.VirtualChannel1.HardwareChannel3.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off
                ? audiometer.VirtualChannel1.HardwareChannel3.MaxLevel
                : double.MinValue;

            var maxIntensity1 = Math.Max(maxTransducer1LevelCh1, Math.Max(maxTransducer2LevelCh1, maxTransducer3LevelCh1));

            maxIntensityChannel1 = (int)maxIntensity1;
        }

        /// <summary>
        /// Applies the same rule as CalculateMaxLevelChannel1 to the three hardware outputs of
        /// virtual channel 2.
        /// </summary>
        protected override void CalculateMaxLevelChannel2()
        {
            var maxTransducer1LevelCh2 = audiometer.VirtualChannel2.HardwareChannel1.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off
                ? audiometer.VirtualChannel2.HardwareChannel1.MaxLevel
                : double.MinValue; ;

            var maxTransducer2LevelCh2 = audiometer.VirtualChannel2.HardwareChannel2.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off
                ? audiometer.VirtualChannel2.HardwareChannel2.MaxLevel
                : double.MinValue; ;

            var maxTransducer3LevelCh2 = audiometer.VirtualChannel2.HardwareChannel3.Output != ZALNERO.Common.GeneralHardware.Audiometer.OutputTransducer.Off
                ? audiometer.VirtualChannel2.HardwareChannel3.MaxLevel
                : double.MinValue; ;

            var maxIntensity2 = Math.Max(maxTransducer1LevelCh2, Math.Max(maxTransducer2LevelCh2, maxTransducer3LevelCh2));
            
            maxIntensityChannel2 = (int)maxIntensity2;
        }

        public SpeakerRouting Channel1MultiSpeakerRouting { get; set; }

        public SpeakerRouting Channel2MultiSpeakerRouting { get; set; }

        /// <summary>
        /// Gates EnhancedLog; when this is false, those messages are dropped.
        /// </summary>
        public bool EnhancedLogging { get; set; }

        /// <summary>
        /// Calculate how many outs are changed by this transaction
        /// </summary>
        public int OutputCount(AUDCommonCE.Enums.Channel channel,
            OutputChannel outputChannel,
            EarSide routing)
        {
            // One-sided routing counts 1. Both counts 2, unless the output is free field in
            // four-speaker mode. In that mode it counts the channel's primary, b and c outputs
            // that are not None. For example, Channel1 with 1b set to None gives 2. In that mode a
            // channel value other than Channel1 or Channel2 leaves 0. Routing values other than
            // Left, Right and Both return 0.
            int count = 0;

            switch (routing)
            {
                case EarSide.Right:
                case EarSide.Left:
                    count = 1;
                    break;
                case EarSide.Both:
                    {
                        if (OutputChannelExtensions.IsFreeField(outputChannel) == true && FourSpeakerMode == true)
                        {
                            switch (channel)
                            {
                                case AUDCommonCE.Enums.Channel.Channel1:
                                {
                                    if (OutputChannel1 != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }

                                    if (OutputChannel1b != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }

                                    if (OutputChannel1c != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }
                                        break;
                                }

                                case AUDCommonCE.Enums.Channel.Channel2:
                                {
                                    if (OutputChannel2 != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }

                                    if (OutputChannel2b != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }

                                    if (OutputChannel2c != OutputChannel.None)
                                    {
                                        count = count + 1;
                                    }

                                    break;
                                }
                            }
                        }
                        else
                        {
                            count = 2;
                        }
                            
                    }
                    break;
                default:
                    return 0;
            }
            return count;
        }

        public void SetRouting(AUDCommonCE.Enums.Channel channel, EarSide requestedRoutingSide)
        {
            // For a one-sided request, the channel's b and c outputs are cleared first so that
            // only the primary output stays routed. Both-sided requests keep them, because the
            // switch below reassigns them.
            if (requestedRoutingSide != EarSide.Both)
            {
                //Both has to be treated special in Free Field 
                if ((channel == AUDCommonCE.Enums.Channel.Channel1))
                {
                    if (outputChannel1b != OutputChannel.None)
                        OutputChannel1b = OutputChannel.None;

                    if (outputChannel1c != OutputChannel.None)
                        OutputChannel1c = OutputChannel.None;
                }
                if (channel == AUDCommonCE.Enums.Channel.Channel2)
                {
                    OutputChannel2b = OutputChannel.None;
                    if (outputChannel2c != OutputChannel.None)
                        OutputChannel2c = OutputChannel.None;
                }
            }


            // A channel value other than Channel1 or Channel2 changes no outputs and no stored
            // routing, but the event below is still published.
            switch (channel)
            {
                case AUDCommonCE.Enums.Channel.Channel1:

                    if (requestedRoutingSide == EarSide.Both)
                    {
                        // The free-field test uses the primary output as it is before this call.
                        // In four-speaker mode, the first three entries of the multi-speaker
                        // routing become the primary, b and c outputs. Otherwise b becomes the
                        // opposite of the primary, giving one output per ear.
                        if (OutputChannelExtensions.IsFreeField(OutputChannel1) && FourSpeakerMode == true)
                        {
                            var freefieldOutputChannels = Channel1MultiSpeakerRouting.RoutingList.ToList();
                            OutputChannel1 = freefieldOutputChannels[0];
                            OutputChannel1b = freefieldOutputChannels[1];
                            OutputChannel1c = freefieldOutputChannels[2];
                        }
                        else
                        {
                            OutputChannel1b = OutputChannelExtensions.GetOppesiteOutputChannel(OutputChannel1);
                        }
                    }
                    else
                    {
                        // A primary output on the other side is swapped for its opposite; one
                        // already on the requested side is kept.
                        if (OutputChannel1.GetEarSide() != requestedRoutingSide)
                        {
                            OutputChannel1 = OutputChannelExtensions.GetOppesiteOutputChannel(OutputChannel1);
                        }
                    }

                    // Recorded after the outputs change; Channel1Routing returns this value.
                    routingCh1 = requestedRoutingSide;
                    break;
                case AUDCommonCE.Enums.Channel.Channel2:

                    if (requestedRoutingSide == EarSide.Both)
                    {
                        // Same rule as channel 1, using Channel2MultiSpeakerRouting.
                        if (OutputChannelExtensions.IsFreeField(OutputChannel2) && FourSpeakerMode == true)
                        {
                            var freefieldOutputChannels = Channel2MultiSpeakerRouting.RoutingList.ToList();
                            OutputChannel2 = freefieldOutputChannels[0];
                            OutputChannel2b = freefieldOutputChannels[1];
                            OutputChannel2c = freefieldOutputChannels[2];
                        }
                        else
                        {
                            OutputChannel2b = OutputChannelExtensions.GetOppesiteOutputChannel(OutputChannel2);
                        }
                    }
                    else
                    {
                        if (OutputChannel2.GetEarSide() != requestedRoutingSide)
                        {
                            OutputChannel2 = OutputChannelExtensions.GetOppesiteOutputChannel(OutputChannel2);
                        }
                    }
                    routingCh2 = requestedRoutingSide;
                    break;
            }

            if (EventAggregator != null)
            {
                // The payload is the channel enum's name as text.
                EventAggregator.GetEvent<RoutingChangedEvent>().Publish(channel.ToString());
            }
        }

        /// <summary>
        /// Any channel value other than Channel1 updates channel 2. The signal type is converted to
        /// an input channel and stored with the pulsed flag; nothing is played here.
        /// </summary>
        public void SetStimulus(enums.Channel channel, SignalType stim, bool isPulsed)
        {
            if (channel == enums.Channel.Channel1)
            {
                IsPulsedChannel1 = isPulsed;
                InputChannel1 =stim.SignalType2InputChannel();
            }
            else
            {
                IsPulsedChannel2 = isPulsed;
                InputChannel2 = stim.SignalType2InputChannel();
            }
        }

        /// <summary>
        /// A wave input starts playback before the tone switch is set. Channel 2 starts the wave
        /// only when channel 1 is not also on a wave input, so a wave used by both channels is
        /// started through channel 1. Any channel value other than Channel1 goes to channel 2.
        /// </summary>
        public void SetPresent(enums.Channel channel,bool inState)
        {
            if (channel == enums.Channel.Channel1)
            {

                if (InputChannel1.IsWave())
                {
                    Audiometer.PlayWave();
                }
                ToneSwitchChannel1 = inState;
                
            }
            else
            {
                if (InputChannel2.IsWave() && !InputChannel1.IsWave())
                {
                    Audiometer.PlayWave();
                }
                ToneSwitchChannel2 = inState;
            }
        }


        /// <summary>
        /// Does nothing when Audiometer is null. Both wave-file inputs get the same calibration
        /// level before the file at path is loaded.
        /// </summary>
        public void LoadWaveFile(string path, double level)
        {
            if (Audiometer != null)
            {
                Audiometer.SetInputCalibration(SignalType.WaveFileLeft, level);
                Audiometer.SetInputCalibration(SignalType.WaveFileRight, level);
                
                Audiometer.LoadWaveFile(path, false);
            }
        }


        /// <summary>
        /// Returns true only when both transducers are headsets and they differ. Phone with Insert
        /// gives true, Phone with Phone gives false, and Phone with BoneMastoid gives false because
        /// bone is not in the headset list.
        /// </summary>
        public bool UpdateWillRequireHeadsetChange(Transducer newTransducer, Transducer altChannelTransducer)
        {
            //only if we are switching headsets will we require the user to make a change
            if (!headsetTransducers.Contains(newTransducer) || !headsetTransducers.Contains(altChannelTransducer))
            {
                return false;
            }

            return newTransducer != altChannelTransducer;
        }

        /// <summary>
        /// A frequency is valid when it is one of the calibrated tone frequencies for the channel's
        /// current output transducer, or lies between the first and last of them inclusive. The
        /// range check treats the list as ascending. Example: with calibrated 125 to 8000 Hz, 3100
        /// passes by range and 10000 fails. A null audiometer or an empty list gives false.
        /// </summary>
        public bool CheckForValidFrequency(enums.Channel channel, int frequency)
        {
            bool valid = false;

            if (audiometer == null) return valid;

            OutputTransducer transducer = channel == enums.Channel.Channel1 ?
                       OutputChannel1.GetAsOutputTransducer() : OutputChannel2.GetAsOutputTransducer();

            var frequencies = audiometer.GetCalibratedFrequencies(transducer,
                SignalType.Tone, FilterType.Linear);

            // Materialises the sequence once so that Any, Contains, First and Last do not
            // enumerate it repeatedly.
            var frequencyList = frequencies as IList<int> ?? frequencies.ToList();

            if (!frequencyList.Any()) return valid;

            if (frequencyList.Contains(frequency))
            {
                valid = true;
            }
            else if (frequency <= frequencyList.Last() && frequency >= frequencyList.First())
            {
                //Check for validation against a range
                //as code currently exist in Spirit GUI
                valid = true;
            }

            return valid;
        }

        public void EnhancedLog(string msg)
        {
            if(!EnhancedLogging) return;
            log.Info(msg);
        }
    }
}
