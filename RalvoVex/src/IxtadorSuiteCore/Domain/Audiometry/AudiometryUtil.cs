/*
 * Picks one SoundAudiometry from a collection by trying an ordered list of criteria and returning
 * the first match, and copies an audiometer's identity onto an audiometry record. The bone search
 * checks the pure-tone average inside each lookup. The air and SII searches share
 * FindSoundAudiometry with the air predicates and check their required value only on the single
 * record it returns. Null inputs give null rather than an exception.
 */
using System;
using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry
{
	public static class AudiometryUtil
	{
		/// <summary>
		/// Order matters: a Bone match is returned even when a Forehead record also qualifies.
		/// </summary>
		private static readonly ConductionType[] BoneConductionTypePeckingOrder =
		{
			ConductionType.Bone,
			ConductionType.Forehead,
		};

		/// <summary>
		/// Tried in order. Sound-field records are used only when no air-conduction hearing-level
		/// record exists, and aided sound-field records never qualify.
		/// </summary>
		private static readonly Predicate<SoundAudiometry>[] AirConductionTypePeckingOrder =
		{
			x => x.TransmissionMedium == ConductionType.Air && x.Purpose == MeasurementType.HearingLevel,
			x => x.TransmissionMedium == ConductionType.SoundField && x.Purpose == MeasurementType.HearingLevel && x.Assist != Assist.Aided
		};

		public static SoundAudiometry FindBoneConductionPureToneAudiometry(IEnumerable<SoundAudiometry> soundAudiometries)
		{
			if (soundAudiometries == null)
			{
				return null;
			}

			List<SoundAudiometry> soundAudiometryList = new List<SoundAudiometry>(soundAudiometries);
			foreach (var conductionType in BoneConductionTypePeckingOrder)
			{
				// PureToneAverage is part of the match, so a Bone record without it is skipped and
				// the Forehead records are tried next.
				SoundAudiometry audiometry = soundAudiometryList.Find(x => x.TransmissionMedium == conductionType && x.Purpose == MeasurementType.HearingLevel && x.PureToneAverage != null);
				if (audiometry != null)
				{
					return audiometry;
				}
			}
			return null;
		}

		public static SoundAudiometry FindAirConductionPureToneAudiometry(IEnumerable<SoundAudiometry> soundAudiometries)
		{
			SoundAudiometry result = FindSoundAudiometry(soundAudiometries, AirConductionTypePeckingOrder);
			// Unlike the bone search, a first match without a pure-tone average gives null instead
			// of falling through to the next criterion.
			if ((result != null) && (result.PureToneAverage == null))
			{
				result = null;
			}
			return result;
		}

		public static SoundAudiometry FindSiiAudiometry(IEnumerable<SoundAudiometry> soundAudiometries)
		{
			SoundAudiometry result = FindSoundAudiometry(soundAudiometries, AirConductionTypePeckingOrder);
			if ((result != null) && !result.SII.HasValue)
			{
				result = null;
			}
			return result;
		}

		private static SoundAudiometry FindSoundAudiometry(IEnumerable<SoundAudiometry> soundAudiometries, IEnumerable<Predicate<SoundAudiometry>> conductionTypePeckingOrder)
		{
			if ((soundAudiometries == null) || (conductionTypePeckingOrder == null))
			{
				return null;
			}

			List<SoundAudiometry> soundAudiometryList = new List<SoundAudiometry>(soundAudiometries);
			foreach (var conductionTypesFunc in conductionTypePeckingOrder)
			{
				SoundAudiometry audiometry = soundAudiometryList.Find(conductionTypesFunc);
				if (audiometry != null)
				{
					return audiometry;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the same instance it was given; if either argument is null, the record is
		/// returned unchanged.
		/// </summary>
		public static GaldaLin.Domain.ModelEntities.Audiometry Initialize(this IAudiometer audiometer, GaldaLin.Domain.ModelEntities.Audiometry audiometry)
		{
			if ((audiometry == null) || (audiometer == null))
			{
				return audiometry;
			}

			audiometry.InstrumentSerialNumber = audiometer.SerialNumber;
			audiometry.InstrumentDescription = audiometer.Description;
			audiometry.OriginatingAudiometer = audiometer.AudiometerType;
			// Runs after the three assignments, so they are covered by the reset.
			audiometry.ResetIsChanged();

			return audiometry;
		}
	}
}
