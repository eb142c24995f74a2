/*
 * Maps output channels to the ear they serve, their conduction type, the channel for the other
 * ear, and the hardware transducer enums, and declares a flag enum of masking conduction kinds.
 * Each mapping is its own switch, and the switches do not cover the same channels: GetEarSide
 * knows the remote and lettered channels, GetConductionType only the original ones, and
 * GetAsTransducer falls back to Undefined. The one-argument GetAsOutputTransducer hands off to the
 * ear-side overload. Every HF branch there reads the shared static IsBellProduct flag, so its
 * value at call time chooses between headphone and HLS transducers.
 */
using System;
using ZALNERO.Common.GeneralHardware.Audiometer;
using IXTADOR.Spirit.Audiometer.Enums;

using IXTADOR.Common;

namespace AUDCommonCE.Enums
{
    /// <summary>
    /// Flag values so that several conduction kinds can be combined, for example AC | BC gives 3.
    /// </summary>
    [Flags]
    public enum Masking
    {
        /// <summary>
        /// None is zero and so sets no bit: with [Flags], HasFlag(Masking.None) is true for any
        /// value, so a check for no masking must compare with None directly.
        /// </summary>
        None = 0,
        AC = 1,
        BC = 2,
        FF = 4,
        /// <summary>
        /// Each kind owns one bit, so all four together give 15 and every subset has its own sum; a
        /// further kind needs the next power of two, 16.
        /// </summary>
        IP = 8
    }

    /// <summary>
    /// All members are static and hold no state except IsBellProduct, which every caller in the
    /// process shares.
    /// </summary>
    public static class OutputChannelExtensions
    {
        /// <summary>
        /// Maps an output channel to the ear it serves; FF1 counts as right and FF2 as left.
        /// </summary>
        public static EarSide GetEarSide(this OutputChannel outputChannel)
        {
            switch (outputChannel)
            {
                case OutputChannel.Undefined:
                    return EarSide.None;
                case OutputChannel.Right:
                    return EarSide.Right;
                case OutputChannel.Left:
                    return EarSide.Left;
                case OutputChannel.Bone_Right:
                    return EarSide.Right;
                case OutputChannel.Bone_Left:
                    return EarSide.Left;
                case OutputChannel.FF1:
                    return EarSide.Right;
                case OutputChannel.FF2:
                    return EarSide.Left;
                // FF3 and FF4 convert to Speaker1And2 and FFLineRAndL in GetAsOutputTransducer,
                // outputs that reach both ears.
                case OutputChannel.FF3:
                case OutputChannel.FF4:
                    return EarSide.Both;
                case OutputChannel.InsertRight:
                    return EarSide.Right;
                case OutputChannel.InsertLeft:
                    return EarSide.Left;
                case OutputChannel.Insert_Mask:
                    return EarSide.Both;
                // Off returns Both rather than None, so the side alone cannot show that a channel
                // is switched off; IsOn answers that.
                case OutputChannel.Off:
                    return EarSide.Both;
                case OutputChannel.Both:
                    return EarSide.Both;
                // The unsided Bone channel is forehead bone conduction in GetConductionType, so it
                // reaches both ears.
                case OutputChannel.Bone:
                    return EarSide.Both;
                // AudiometricHeadPhones, HF_HLS_Sockets and FF report no ear, because the side is
                // given separately where it is needed.
                case OutputChannel.AudiometricHeadPhones:
                    return EarSide.None;
                case OutputChannel.HF_HLS_Sockets:
                    return EarSide.None;
                case OutputChannel.HF_Left:
                    return EarSide.Left;
                case OutputChannel.HF_Right:
                    return EarSide.Right;
                case OutputChannel.FF:
                    return EarSide.None;
                // Soundfield1 and Soundfield2 side like FF1 and FF2. Of each lettered pair the
                // first socket is the left one (A, C, E, G; R of the HF pair), as
                // TestLogicBase.IXTADORTransducer1 picks them for the ear opposite the other channel.
                case OutputChannel.MonauralRight:
                case OutputChannel.Soundfield1:
                case OutputChannel.SoundfieldRight:
                case OutputChannel.SoundfieldDirectRight:
                case OutputChannel.SpeakerRight:
                case OutputChannel.B:
                case OutputChannel.D:
                case OutputChannel.F:
                case OutputChannel.H:
                case OutputChannel.Q:
                    return EarSide.Right;
                case OutputChannel.MonauralLeft:
                case OutputChannel.Soundfield2:
                case OutputChannel.SoundfieldLeft:
                case OutputChannel.SoundfieldDirectLeft:
                case OutputChannel.SpeakerLeft:
                case OutputChannel.A:
                case OutputChannel.C:
                case OutputChannel.E:
                case OutputChannel.G:
                case OutputChannel.R:
                    return EarSide.Left;
                // Mastoid and 250 bone, the front and rear speakers and socket L have no side.
                case OutputChannel.BoneMastoid:
                case OutputChannel.Bone250:
                case OutputChannel.SpeakerFront:
                case OutputChannel.SpeakerRear:
                case OutputChannel.L:
                    return EarSide.Both;
                // InsertBoth has no case here and throws, as do values outside the enum.
                default:
                    // O, S and T have no case either, so asking for their side also throws.
                    throw new ArgumentOutOfRangeException("outputChannel");
            }
        }

        /// <summary>
        /// Plain FF and all numbered speakers count as free field.
        /// </summary>
        public static bool IsFreeField(this OutputChannel outputChannel)
        {
            // Of the lettered sockets only G and H count, the pair GetAsTransducer maps to SF. The
            // Soundfield channels count here, yet GetAsTransducer has no case for them and returns
            // Undefined, so the two checks can disagree on one channel.
            return outputChannel == OutputChannel.FF || outputChannel == OutputChannel.FF1 || outputChannel == OutputChannel.FF2
                || outputChannel == OutputChannel.FF3 || outputChannel == OutputChannel.FF4
                || outputChannel == OutputChannel.Soundfield1 || outputChannel == OutputChannel.Soundfield2
                || outputChannel == OutputChannel.SoundfieldLeft || outputChannel == OutputChannel.SoundfieldRight
                || outputChannel == OutputChannel.SoundfieldDirectLeft || outputChannel == OutputChannel.SoundfieldDirectRight
                || outputChannel == OutputChannel.SpeakerFront || outputChannel == OutputChannel.SpeakerRight
                || outputChannel == OutputChannel.SpeakerLeft || outputChannel == OutputChannel.SpeakerRear
                || outputChannel == OutputChannel.G || outputChannel == OutputChannel.H;
        }

        public static bool IsBone(this OutputChannel outputChannel)
        {
            // Only the three original bone channels count; BoneMastoid, Bone250 and socket L
            // return false.
            return outputChannel == OutputChannel.Bone || outputChannel == OutputChannel.Bone_Left || outputChannel == OutputChannel.Bone_Right;
        }

        /// <summary>
        /// Only Off counts as off, so Undefined counts as on.
        /// </summary>
        public static bool IsOn(this OutputChannel outputChannel)
        {
            // None and NotAssigned are aliases with Off's value, so they count as off too.
            return outputChannel != OutputChannel.Off;
        }

        /// <summary>
        /// Maps the output channel to a conduction type; the single Bone channel is forehead bone
        /// conduction, unlike the sided bone channels.
        /// </summary>
        public static ConductionTypes GetConductionType(this OutputChannel outputChannel)
        {
            // Both sides of a pair share one result, for example Right and Left both give AC, so
            // the side has to come from GetEarSide.
            switch (outputChannel)
            {
                case OutputChannel.Undefined:
                    return ConductionTypes.None;
                case OutputChannel.Right:
                case OutputChannel.Left:
                    return ConductionTypes.AC;
                case OutputChannel.Bone_Right:
                case OutputChannel.Bone_Left:
                    return ConductionTypes.BC;
                case OutputChannel.FF1:
                case OutputChannel.FF2:
                case OutputChannel.FF3:
                case OutputChannel.FF4:
                    return ConductionTypes.FF;
                case OutputChannel.InsertRight:
                case OutputChannel.InsertLeft:
                case OutputChannel.Insert_Mask:
                    // Insert_Mask counts as an insert phone, like the sided inserts.
                    return ConductionTypes.IP;
                case OutputChannel.Off:
                    return ConductionTypes.None;
                // Both names no single transducer, so it has no conduction type.
                case OutputChannel.Both:
                    return ConductionTypes.None;
                case OutputChannel.Bone:
                    return ConductionTypes.BCForeHead;
                // AudiometricHeadPhones is air conduction, although GetEarSide gives it no side.
                case OutputChannel.AudiometricHeadPhones:
                    return ConductionTypes.AC;
                // The HF socket channel returns None, while its sided forms HF_Left and HF_Right
                // give HiFreqPhone.
                case OutputChannel.HF_HLS_Sockets:
                    return ConductionTypes.None;
                case OutputChannel.HF_Left:
                case OutputChannel.HF_Right:
                    return ConductionTypes.HiFreqPhone;
                case OutputChannel.FF:
                    return ConductionTypes.FF;
                // InsertBoth throws here as well.
                default:
                    throw new ArgumentOutOfRangeException("outputChannel");
            }
        }

        /// <summary>
        /// Gives the channel for the other ear. FF3 and FF4 map back to FF1 and FF2, and Bone maps
        /// to Off.
        /// </summary>
        public static OutputChannel GetOppesiteOutputChannel(this OutputChannel outputChannel)
        {
            // Each sided pair maps both ways, so two calls return the start channel. FF3 and FF4
            // do not come back, and neither does Bone, because its result Off throws.
            switch (outputChannel)
            {
                case OutputChannel.Right:
                    return OutputChannel.Left;
                case OutputChannel.Left:
                    return OutputChannel.Right;
                case OutputChannel.Bone_Right:
                    return OutputChannel.Bone_Left;
                case OutputChannel.Bone_Left:
                    return OutputChannel.Bone_Right;
                case OutputChannel.FF1:
                    return OutputChannel.FF2;
                case OutputChannel.FF2:
                    return OutputChannel.FF1;
                case OutputChannel.FF3:
                    // Example: FF3 gives FF1, and FF1 gives FF2, not FF3.
                    return OutputChannel.FF1;
                case OutputChannel.FF4:
                    return OutputChannel.FF2;
                case OutputChannel.InsertRight:
                    return OutputChannel.InsertLeft;
                case OutputChannel.InsertLeft:
                    return OutputChannel.InsertRight;
                case OutputChannel.HF_Left:
                    return OutputChannel.HF_Right;
                case OutputChannel.HF_Right:
                    return OutputChannel.HF_Left;
                case OutputChannel.Bone:
                    return OutputChannel.Off;
                // Lettered pairs A/B, C/D, E/F, G/H and Q/R swap; L, O, S and T have no partner.
                case OutputChannel.A:
                    return OutputChannel.B;
                case OutputChannel.B:
                    return OutputChannel.A;
                case OutputChannel.C:
                    return OutputChannel.D;
                case OutputChannel.D:
                    return OutputChannel.C;
                case OutputChannel.E:
                    return OutputChannel.F;
                case OutputChannel.F:
                    return OutputChannel.E;
                case OutputChannel.G:
                    return OutputChannel.H;
                case OutputChannel.H:
                    return OutputChannel.G;
                case OutputChannel.Q:
                    return OutputChannel.R;
                case OutputChannel.R:
                    return OutputChannel.Q;
                // Every channel without a sided counterpart throws, including InsertBoth through
                // the default branch.
                default:
                    // The Soundfield, speaker, monaural and mastoid channels reach this default
                    // too, though GetEarSide gives most of them a side.
                    throw new ArgumentOutOfRangeException("outputChannel");
                // These explicit cases throw the same exception as the default; C# allows the
                // default label to come before other cases.
                case OutputChannel.Undefined:
                case OutputChannel.Insert_Mask:
                case OutputChannel.Off:
                case OutputChannel.Both:
                case OutputChannel.AudiometricHeadPhones:
                case OutputChannel.HF_HLS_Sockets:
                case OutputChannel.FF:
                    throw new ArgumentOutOfRangeException("outputChannel");
            }
        }

        /// <summary>
        /// Uses EarSide.Both, so AudiometricHeadPhones and HF_HLS_Sockets resolve to the right-side
        /// transducer.
        /// </summary>
        public static OutputTransducer GetAsOutputTransducer(this OutputChannel outputChannel)
        {
            // Handing off keeps one switch and one read of IsBellProduct for both overloads.
            return GetAsOutputTransducer(outputChannel, EarSide.Both);
        }

        /// <summary>
        /// A global switch read by every HF transducer mapping; set it before any conversion,
        /// because the result depends on it.
        /// </summary>
        public static bool IsBellProduct { get; set; }

        /// <summary>
        /// Converts an output channel to the hardware transducer; the ear side is used only for the
        /// headphone and HF socket channels.
        /// </summary>
        public static OutputTransducer GetAsOutputTransducer(this OutputChannel outputChannel,EarSide earSide)
        {
            // Sided channels carry their own ear, so earSide cannot override them: Right with
            // earSide Left still gives HpRight.
            switch (outputChannel)
            {
                case OutputChannel.Undefined:
                    return OutputTransducer.None;
		        case OutputChannel.Right:
                    return OutputTransducer.HpRight;
                case OutputChannel.Left:
                    return OutputTransducer.HpLeft;
                case OutputChannel.Bone_Right:
                    // The sided bone channels give the sided BcForhead transducers, while the
                    // unsided Bone gives BcForHeadMask further down.
                    return OutputTransducer.BcForheadRight;
                case OutputChannel.Bone_Left:
                    return OutputTransducer.BcForheadLeft;
                case OutputChannel.FF1:
                    return OutputTransducer.Speaker1;
                case OutputChannel.FF2:
                    return OutputTransducer.Speaker2;
                case OutputChannel.FF3:
                    return OutputTransducer.Speaker1And2;
                case OutputChannel.FF4:
                    return OutputTransducer.FFLineRAndL;
                case OutputChannel.InsertRight:
                    return OutputTransducer.InsertPhoneRight;
                case OutputChannel.InsertLeft:
                    return OutputTransducer.InsertPhoneLeft;
                case OutputChannel.Insert_Mask:
                    // Insert_Mask drives both insert phones, in line with GetEarSide reporting
                    // Both for it.
                    return OutputTransducer.InsertPhoneDuallLeftAndRight;
		        case OutputChannel.HF_Left:
                    // With IsBellProduct set, the HF channels reuse the ordinary headphone
                    // transducers, so HF_Left and Left then both give HpLeft.
                    return IsBellProduct ? OutputTransducer.HpLeft : OutputTransducer.HLSLeft;
                case OutputChannel.HF_Right:
                    return IsBellProduct ? OutputTransducer.HpRight : OutputTransducer.HLSRight;
		        case OutputChannel.Off:
                    return OutputTransducer.Off;
                case OutputChannel.Both:
                    // Both gives None, not Off, so it stays apart from a switched-off channel.
                    return OutputTransducer.None;
                case OutputChannel.Bone:
                    return OutputTransducer.BcForHeadMask;
                case OutputChannel.AudiometricHeadPhones:
                    // Any side other than Left, including Both and None, gives the right
                    // transducer.
                    return earSide == EarSide.Left ? OutputTransducer.HpLeft : OutputTransducer.HpRight;
                case OutputChannel.HF_HLS_Sockets:
                    // Same IsBellProduct choice as HF_Left and HF_Right, with the side taken from
                    // the earSide argument.
                    var hfRightTransducer = IsBellProduct ? OutputTransducer.HpRight : OutputTransducer.HLSRight;
                    var hfLeftTransducer = IsBellProduct ? OutputTransducer.HpLeft : OutputTransducer.HLSLeft;
                    // Example: with IsBellProduct false and earSide Right or None, the result is
                    // HLSRight.
                    return earSide == EarSide.Left ? hfLeftTransducer : hfRightTransducer;
                // The lettered sockets, as TestLogicBase.ConvertOutputChannel maps them.
                case OutputChannel.A:
                    // The lettered pairs are not handled alike: A and B give different
                    // transducers, while C and D share TDH_EAR3A.
                    return OutputTransducer.TDH_MASK;
                case OutputChannel.B:
                    return OutputTransducer.TDH;
                case OutputChannel.C:
                case OutputChannel.D:
                    return OutputTransducer.TDH_EAR3A;
                case OutputChannel.E:
                    return OutputTransducer.IS3;
                case OutputChannel.F:
                // O has no case in GetEarSide or GetOppesiteOutputChannel, yet it converts here to
                // the same IS4 as F.
                case OutputChannel.O:
                    return OutputTransducer.IS4;
                case OutputChannel.G:
                    return OutputTransducer.WAV_6867B;
                case OutputChannel.H:
                    return OutputTransducer.WAV_6867A;
                // L, S and T convert here, but GetAsTransducer has a case only for L and returns
                // Undefined for S and T.
                case OutputChannel.L:
                    return OutputTransducer.BC;
                case OutputChannel.Q:
                    return OutputTransducer.WAV_III;
                case OutputChannel.R:
                    return OutputTransducer.WAV_I;
                case OutputChannel.S:
                    return OutputTransducer.BC_II;
                case OutputChannel.T:
                    return OutputTransducer.TDH_II;

                // The remote channels from MonauralRight through SpeakerRear throw here as well;
                // of the values from 20 upward, only the lettered sockets convert.
                default:
                    // FF, InsertBoth and values outside the enum throw.
                    throw new ArgumentOutOfRangeException("outputChannel");
            }
        }

        /// <summary>
        /// Gives the broad transducer family. Unlike the other mappings, unknown channels return
        /// Undefined instead of throwing.
        /// </summary>
        public static Transducer GetAsTransducer(this OutputChannel outputChannel)
        {
            // Aliases share values, so PhoneRight reaches the Right case, BoneForehead the Bone
            // case and InsertPairRight the insert case.
            switch(outputChannel)
            {
                case OutputChannel.Right:
                case OutputChannel.Left:
                    return Transducer.Phone;
                case OutputChannel.Bone:
                    return Transducer.BoneForehead;
                case OutputChannel.Bone_Right:
                case OutputChannel.Bone_Left:
                    return Transducer.Bone;
                case OutputChannel.FF1:
                case OutputChannel.FF2:
                // Plain FF, the numbered FF channels and the four speakers give Speaker, but the
                // Soundfield channels fall to the default.
                case OutputChannel.FF:
                case OutputChannel.FF3:
                case OutputChannel.FF4:
                case OutputChannel.SpeakerFront:
                case OutputChannel.SpeakerRight:
                case OutputChannel.SpeakerLeft:
                case OutputChannel.SpeakerRear:
                    return Transducer.Speaker;
                // The lettered sockets, as TestLogicBase.IXTADORTransducer1 sets them.
                case OutputChannel.A:
                case OutputChannel.B:
                    return Transducer.TDH;
                case OutputChannel.C:
                case OutputChannel.D:
                    return Transducer.EAR3A;
                case OutputChannel.E:
                case OutputChannel.F:
                    // E and F give MLR, a family with no alias among the earlier values.
                    return Transducer.MLR;
                case OutputChannel.G:
                case OutputChannel.H:
                    return Transducer.SF;
                case OutputChannel.L:
                    // BC is an alias of Bone, so socket L compares equal to Transducer.Bone.
                    return Transducer.BC;
                case OutputChannel.Q:
                case OutputChannel.R:
                    // EarphoneHF equals HFPhone, so Q and R fall in the same family as the HF
                    // channels below.
                    return Transducer.EarphoneHF;
                case OutputChannel.InsertRight:
                case OutputChannel.InsertLeft:
                // InsertBoth converts here, while GetEarSide, GetConductionType,
                // GetOppesiteOutputChannel and GetAsOutputTransducer throw on it.
                case OutputChannel.InsertBoth:
                    return Transducer.Insert;
                case OutputChannel.HF_HLS_Sockets:
                case OutputChannel.HF_Left:
                case OutputChannel.HF_Right:
                    return Transducer.HFPhone;
                // These channels share the default's result, so they return Undefined, as do the
                // Soundfield, monaural, mastoid and Bone250 channels and sockets O, S and T.
                case OutputChannel.Insert_Mask:
                case OutputChannel.Off:
                case OutputChannel.Both:
                case OutputChannel.AudiometricHeadPhones:
                default:
                    return Transducer.Undefined;
            }
        }   
    }
}
