/*
 * Converts a speech audiometry record into a Speech model, or null when nothing usable results.
 * ToSpeech copies the shared test header fields, then walks each ear's detail row and adds points
 * through AddSpeechPoint, which finds or creates the single measure for an ear, measurement and
 * sub-measurement triple and appends a point to it. Once all points exist, the presentation mode
 * is stamped onto every measure's signal and change tracking is cleared.
 */
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
	public class SpeechUtil
	{
		private static void AddSpeechPoint(ISpeech<SpeechMeasure> speech, Ear ear, SpeechMeasurement speechMeasurement, 
			SpeechSubMeasurement speechSubMeasurement, Decibel intensityLevel, Percent score = null)
		{
			// A point with neither a level nor a score is dropped, so absent values never create
			// an empty measure.
			if (intensityLevel == null && score == null)
			{ return; }

			// Reusing a matching measure means several details for the same ear gather their
			// points on one measure instead of duplicating it.
			SpeechMeasure speechMeasure =
				(from x in speech.SpeechMeasures
					where x.Ear == ear
						&& x.SpeechMeasurement == speechMeasurement
						&& x.SpeechSubMeasurement == speechSubMeasurement
					select x).FirstOrDefault();

			if (speechMeasure == null)
			{
				speechMeasure = new SpeechMeasure { Ear = ear, SpeechMeasurement = speechMeasurement, 
					SpeechSubMeasurement = speechSubMeasurement };
				speech.Add(speechMeasure);
			}

			speechMeasure.Add(new SpeechPoint { IntensityLevel = intensityLevel, Score = score });
		}

		private static void Copy(ITest from, ITest to)
		{
			// Either side null makes this a no-op; only these header fields are copied.
			if (from == null || to == null)
			{ return; }

			to.CreationDate = from.CreationDate;
			to.ExaminerName = from.ExaminerName;
			to.FacilityName = from.FacilityName;
			to.InstrumentDescription = from.InstrumentDescription;
			to.InstrumentSerialNumber = from.InstrumentSerialNumber;
			to.InstrumentCalibrationDate = from.InstrumentCalibrationDate;
			to.Reliability = from.Reliability;
			to.PhysicianName = from.PhysicianName;
		}

		public static Speech ToSpeech(ISpeechAudiometry speechAudiometry)
		{
			if (speechAudiometry == null) { return null; }

			Speech speech = new Speech();
			Copy(speechAudiometry, speech);
			foreach (SpeechAudiometryDetail speechAudiometryDetail in speechAudiometry.SpeechAudiometryDetails)
			{
				Ear ear = speechAudiometryDetail.Ear;
				// Rows without an ear or without values contribute nothing.
				if (ear == null || speechAudiometryDetail.IsEmpty()) { continue; }

				AddSpeechPoint(speech, ear, SpeechMeasurement.MostComfortableListening,
					SpeechSubMeasurement.MostComfortableListeningLevel, speechAudiometryDetail.Mcl);
				AddSpeechPoint(speech, ear, SpeechMeasurement.UncomfortableListening,
					SpeechSubMeasurement.UncomfortableLoudnessLevel, speechAudiometryDetail.Ucl);
				AddSpeechPoint(speech, ear, SpeechMeasurement.SpeechReceptionThreshold,
					SpeechSubMeasurement.HearingLevel, speechAudiometryDetail.Srt);
				// Word recognition is the only call that passes a score, so a percentage alone can
				// still create a point when its level is null.
				AddSpeechPoint(speech, ear, SpeechMeasurement.WordRecognitionScore,
					SpeechSubMeasurement.HearingLevel, speechAudiometryDetail.SpeechDiscriminationLevel,
					speechAudiometryDetail.SpeechDiscrimination);
			}

			Presentation presentation = speechAudiometry.Presentation;

			// Any other presentation leaves each measure's Signal untouched.
			if (presentation == Presentation.Live || presentation == Presentation.Recorded)
			{
				Stimulus stimulus = presentation == Presentation.Live ? Stimulus.Mic : Stimulus.Recorded;
				foreach (SpeechMeasure speechMeasure in speech.SpeechMeasures)
				{ speechMeasure.Signal = stimulus; }
			}

			// Cleared after building so the additions above do not report the new Speech as
			// changed.
			speech.ResetIsChanged();

			return speech.IsEmpty ? null : speech;
		}
	}
}
