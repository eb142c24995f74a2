using System.IO;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders
{
	/// <summary>
	/// Encodes an input message record format (see chapter 5/section 5.3.3 from TympStar documentation)
	/// as a char with the values '0' and '1'.
	/// </summary>
	internal sealed class RecordFormatEncoder : DictionaryEncoder<char, RecordFormat>
	{
		#region Static Members

		/// <summary>
		/// Encodes the record format of a request as '0' for Summary or '1' for SummaryAndGraphic.
		/// </summary>
		public static readonly RecordFormatEncoder Instance;

		static RecordFormatEncoder()
		{
			Instance = new RecordFormatEncoder();

			Instance.Add('0', RecordFormat.Summary);
			Instance.Add('1', RecordFormat.SummaryAndGraphic);
		}

		#endregion

		#region Ctors

		private RecordFormatEncoder()
		{
		}

		#endregion

		#region Private methods

		protected override char ReadKey(TextReader reader)
		{
			// Read() returns -1 at end of input, and the cast turns that into a character that is
			// not a key.
			return (char) reader.Read();
		}
		#endregion

		#region Implementation of IEncoder

		/// <summary>
		/// This must stay at 1 to match the one character ReadKey consumes.
		/// </summary>
		public override int NumberOfCharacters
		{
			get { return 1; }
		}

		#endregion
	}
}
