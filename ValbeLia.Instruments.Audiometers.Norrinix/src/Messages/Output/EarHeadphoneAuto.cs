/*
 * Immutable value object pairing an ear side with a transducer and an auto hearing level flag. The
 * constructor sets all three and precomputes the hash from the same three values that Equals
 * compares, so equal instances hash from identical inputs.
 */
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
	public class EarHeadphoneAuto
	{
		public EarHeadphoneAuto(Ear earSide, Transducer transducer, bool isAutoHearingLevelActive)
		{
			EarSide = earSide;
			Transducer = transducer;
			IsAutoHearingLevelActive = isAutoHearingLevelActive;
			// Caching the hash is sound only because the setters are private and nothing but this
			// constructor assigns them.
			hashCode = ObjectUtil.CalculateHashCode(earSide, transducer, isAutoHearingLevelActive);
		}

		public Ear EarSide { get; private set; }
		public Transducer Transducer { get; private set; }
		public bool IsAutoHearingLevelActive { get; private set; }


		public override bool Equals(object obj) => (obj is EarHeadphoneAuto otherEarHeadphoneAuto) &&
													   Equals(EarSide, otherEarHeadphoneAuto.EarSide) &&
													   Equals(Transducer, otherEarHeadphoneAuto.Transducer) &&
													   IsAutoHearingLevelActive == otherEarHeadphoneAuto.IsAutoHearingLevelActive;

		public override int GetHashCode() => hashCode;

		readonly int hashCode;
	}
}
