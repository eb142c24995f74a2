/*
 * Encodes a stimulus as a fixed two-character field. The field is space-padded from ' 0' to ' 9'
 * and continues with '10' and '11', for twelve stimulus kinds.
 */
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
	public class StimulusEncoder : FixedStringEncoder<Stimulus>
	{
		#region Static members

		public static readonly StimulusEncoder Instance = new StimulusEncoder();

		#endregion

		#region Ctors

		/// <summary>
		/// base(2) sets the field width, and every key below is exactly two characters. For
		/// example, Tone1000Hz is written as ' 2' and NotUsed as '11'.
		/// </summary>
		private StimulusEncoder()
			: base(2)
		{
			Add(" 0", Stimulus.Tone250Hz);
			Add(" 1", Stimulus.Tone500Hz);
			Add(" 2", Stimulus.Tone1000Hz);
			Add(" 3", Stimulus.Tone2000Hz);
			Add(" 4", Stimulus.Tone4000Hz);
			Add(" 5", Stimulus.LowBandNoise);
			Add(" 6", Stimulus.HighBandNoise);
			Add(" 7", Stimulus.BroadBandNoise);
			Add(" 8", Stimulus.Click);
			Add(" 9", Stimulus.External);
			Add("10", Stimulus.NonAcoustic);
			Add("11", Stimulus.NotUsed);
		}
		#endregion
	}
}
