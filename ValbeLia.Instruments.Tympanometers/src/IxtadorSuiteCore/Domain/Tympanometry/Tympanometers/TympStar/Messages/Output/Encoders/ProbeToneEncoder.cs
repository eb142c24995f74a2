using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
	/// <summary>
	/// Encodes the probe tone as a two-character field with a space-padded digit: " 0" for 226 Hz,
	/// " 1" for 678 Hz and " 2" for 1000 Hz.
	/// </summary>
	public class ProbeToneEncoder : FixedStringEncoder<ProbeTone>
	{
		#region Static members

		public static readonly ProbeToneEncoder Instance = new ProbeToneEncoder();

		#endregion

		#region Ctors

		private ProbeToneEncoder()
			: base(2)
		{
			Add(" 0", ProbeTone.Hz226);
			Add(" 1", ProbeTone.Hz678);
			Add(" 2", ProbeTone.Hz1000);
		}
		#endregion
	}
}
