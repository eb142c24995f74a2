/*
 * For sessions flagged as version 12 or earlier, rescales the points of decay tests that came from
 * a TympStar device. Each X is doubled and each Y is divided by 1000 and rounded to four decimals,
 * so (10, 1234) becomes (20, 1.234).
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	internal class ReflexDecayConverter
	{
		public static void Convert(SuiteSession session, bool isVersion12OrEarlier = false)
		{
			if (session == null || !isVersion12OrEarlier)
			{
				return;
			}

			UpdateReflexDecays(session);
		}

		private static void UpdateReflexDecays(SuiteSession session)
		{
			foreach (var decay in session.FindTests<DecayTympanometry>(null))
			{
				if (Equals(decay.OriginatingDevice, TympanometerTypes.TympStar))
				{
					UpdateDecay(decay);
				}
			}
		}

		private static void UpdateDecay(DecayTympanometry originalDecay)
		{
			if (originalDecay == null)
			{
				return;
			}

			foreach (var item in originalDecay.XyPairs)
			{
				// A coordinate equal to 32767 removes that pair and ends the pass, so pairs after
				// it keep their values.
				if (item.X.Equals(32767) || item.Y.Equals(32767))
				{
					originalDecay.Remove(item);
					return;
				}

				item.X *= 2;
				item.Y = Math.Round(item.Y/1000, 4);
			}
		}
	}
}
