/*
 * Encodes a trace type as a fixed two-character field, space-padded from ' 0' to ' 3'. One shared
 * instance is built by the private constructor.
 */
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
	public class TraceTypeEncoder : FixedStringEncoder<TraceType>
	{
		#region Static members

		public static readonly TraceTypeEncoder Instance = new TraceTypeEncoder();

		#endregion

		#region Ctors

		private TraceTypeEncoder()
			: base(2)
		{
			Add(" 0", TraceType.Nr);
			Add(" 1", TraceType.Asterisk);
			Add(" 2", TraceType.NrTs);
			Add(" 3", TraceType.AsteriskTs);
		}
		#endregion
	}
}
