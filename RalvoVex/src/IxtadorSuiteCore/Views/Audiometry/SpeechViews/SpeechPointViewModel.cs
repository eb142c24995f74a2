/*
 * Presents one speech test point as display strings for a row of a results table. One constructor
 * reads a domain Speech, its SpeechMeasure and one of its SpeechPoints, and keeps them; this lets
 * Delete remove the point and lets Signal look up the originating audiometer. The other
 * constructor reads a SpeechAudiogramDataItem from device data and keeps none of them. Most values
 * are computed once in the constructors. Assist and Signal turn the stored assist and stimulus
 * into short labels on each read.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Constraints;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Properties;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;

    using EvnoVik;
    using EvnoVik.TestData.Speech;
    using System.Linq;
    using Decibel = ValbeLia.IxtadorCore.Domain.Model.Decibel;

    public class SpeechPointViewModel : ViewModel
    {
        private readonly Speech speech;
        private readonly SpeechMeasure speechMeasure;
        private readonly SpeechPoint speechPoint;
        private readonly Assist assist;
        private readonly Stimulus signal;

        public SpeechPointViewModel(Speech speech, SpeechMeasure speechMeasure, SpeechPoint speechPoint)
        {
            this.speech = ArgumentUtil.VerifyMandatoryArgument(speech, nameof(speech));
            this.speechPoint = ArgumentUtil.VerifyMandatoryArgument(speechPoint, nameof(speechPoint));
            this.speechMeasure = ArgumentUtil.VerifyMandatoryArgument(speechMeasure, nameof(speechMeasure));

            // The point must be one of the measure's own SpeechPoints, and the measure must name
            // an ear, since Ear and EarText are read from it.
            ConstraintUtil.Verify(new MustEqualOneOf<SpeechPoint>(speechMeasure.SpeechPoints), speechPoint);
            ArgumentUtil.VerifyMandatoryArgument(speechMeasure.Ear, "Ear");

            assist = speechMeasure.Assist;
            signal = speechMeasure.Signal;
            Ear = speechMeasure.Ear;
            IntensityMaskingLevel = Decibel.FormatUnadorned(speechPoint.IntensityMaskingLevel);
            WordlistName = speechPoint.WordlistName;
            // The threshold and listening-level measurements listed here have no percentage, so
            // their Score is empty. Other kinds format the point's score as a percent.
            Score = speechMeasure.SpeechMeasurement.EqualsOneOf(
                SpeechMeasurement.SpeechDetectionThreshold,
                SpeechMeasurement.SpeechReceptionThreshold,
                SpeechMeasurement.MostComfortableListening,
                SpeechMeasurement.UncomfortableListening) ? string.Empty : Percent.FormatUnadorned(speechPoint.Score);
            // A no-response point shows the acronym instead of a level.
            IntensityLevel = speechPoint.Status.Equals(CompletionStatus.NoResponse) ? Resources.NoRespnseAcronym : Decibel.FormatUnadorned(speechPoint.IntensityLevel);
            ConductionType = speechMeasure.ConductionType;
            // Here the binaural flag comes from the measure, whereas the other constructor derives
            // it from Ear being Both.
            EarText = speechMeasure.IsBinaural ? Resources.BothPhrase : Ear.ToString();
            SpeechMeasurement = speechMeasure.SpeechMeasurement;
        }

        public SpeechPointViewModel(SpeechAudiogramDataItem speechPoint)
        {
            // The speech, speechMeasure and speechPoint fields stay null on this path, so Delete
            // does nothing and a recorded signal gets the internal label.
            assist = speechPoint.SpeechMeasConditionsRecord.HearingCondition.ToAssist();
            signal = speechPoint.SpeechMeasConditionsRecord.StimulusSignalType.ToStimulus();
            Ear = speechPoint.EarSide.FromShelbyEarSide();
            IntensityLevel = speechPoint.SpeechPointsRecord.SpeechPointStatus.Equals(PointStatus.NoResponse) ? Resources.NoRespnseAcronym : Decibel.FormatUnadorned(new ValbeLia.IxtadorCore.Domain.Model.Decibel(speechPoint.SpeechPointsRecord.StimulusLevel));
            ConductionType = speechPoint.SpeechMeasConditionsRecord.StimulusSignalOutput.ToSymbolConductionTypes(speechPoint.SpeechMeasConditionsRecord.HearingCondition).ToConductionType();
            // Only this constructor sets IsBlackSF; rows built by the first constructor keep
            // false.
            IsBlackSF = speechPoint.IsBlackSF;
            EarText = IsBinaural ? Resources.BothPhrase : Ear.ToString();
            // The masking level is shown only when the record marks it as specified; otherwise the
            // text is empty, not a zero level.
            IntensityMaskingLevel = speechPoint.SpeechPointsRecord.MaskingLevelSpecified ? Decibel.FormatUnadorned(new Decibel(speechPoint.SpeechPointsRecord.MaskingLevel)) : string.Empty;
            // Uses the word list of the first track. A null or empty track list, or a null first
            // track, gives null.
            WordlistName = speechPoint.SpeechPointsRecord.Track?.FirstOrDefault()?.WordlistName;
            // Score is a percentage only for test types that IsScorePercentTest accepts; for all
            // others it is empty.
            Score = speechPoint.SpeechTestType.IsScorePercentTest()
                          ? Percent.FormatUnadorned(new Percent(speechPoint.SpeechPointsRecord.ScorePercent))
                          : string.Empty;
            SpeechMeasurement = speechPoint.SpeechTestType.ToSpeechMeasurement();
        }

        public string Score { get;  }

        public string IntensityLevel { get;  }

        public string IntensityMaskingLevel { get;  }

        public string WordlistName { get;  }

        public Ear Ear { get;  }

        public bool IsBinaural => Ear.Equals(Ear.Both);

        public bool IsBlackSF { get;  }
        /// <summary>
        /// Binaural rows always use the black symbol, and so do rows flagged IsBlackSF.
        /// </summary>
        public bool IsBlackSymbol => IsBinaural || IsBlackSF;

        public string EarText { get;  }

        public ConductionType ConductionType { get;  }

        /// <summary>
        /// Aided and HearingAid share the same label; any assist not checked here gives an empty
        /// string.
        /// </summary>
        public string Assist
        {
            get
            {
                if (assist.Equals(ValbeLia.GaldaLin.Domain.Model.Assist.Aided))
                {
                    return Resources.HaPharse;
                }

                if (assist.Equals(ValbeLia.GaldaLin.Domain.Model.Assist.CochlearImplant))
                {
                    return Resources.CiPhrase;
                }

                if (assist.Equals(ValbeLia.GaldaLin.Domain.Model.Assist.HearingAid))
                {
                    return Resources.HaPharse;
                }

                return string.Empty;
            }
        }

        public string Signal
        {
            get
            {
                // CompactDisc is always labelled external, whatever the originating audiometer.
                if (signal.Equals(Stimulus.CompactDisc))
                {
                    return Resources.ExtPhrase;
                }

                if (signal.Equals(Stimulus.Recorded))
                {
                    // A recorded signal is labelled external only when the speech came from a
                    // Beldevia. A null speech gets the internal label.
                    return Equals(speech?.OriginatingAudiometer, AudiometerType.Beldevia)
                        ? Resources.ExtPhrase
                        : Resources.IntPhrase;
                }

                // Mic is the only case that shows the stimulus's own LinguaFranca text; any other
                // stimulus gives an empty string.
                if (signal.Equals(Stimulus.Mic))
                {
                    return signal.LinguaFranca;
                }

                return string.Empty;
            }
        }

        public SpeechMeasurement SpeechMeasurement { get; }

        public void Delete()
        {
            // Removes this row's measure and point from the Speech the row was built from. Rows
            // built from device data have no Speech, so nothing happens for them.
            speech?.Remove(speechMeasure, speechPoint);
        }
    }
}
