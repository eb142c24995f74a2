using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
	/// <summary>
	/// This class encodes the test number as a single ascii character. 
	/// For test numbers upt to nine, it encodes on that digit.
	/// For higher numbers, it continues with A...
	/// </summary>
	public class TestNumberEncoder : IEncoder<int>
	{
		#region Constants

		/// <summary>
		/// This sequence consists of the chars used to encode the test number.
		/// The expression "# < symbolRanking.Length" has to be fulfilled!
		/// </summary>
		private const string symbolRanking = "1234567890ABCDEFGHIJKLMNOPQ";

		#endregion

		#region Static members

		/// <summary>
		/// The encoder keeps no state, so one shared instance serves all messages.
		/// </summary>
		public static readonly TestNumberEncoder Instance = new TestNumberEncoder();

		#endregion

		#region Ctors

		private TestNumberEncoder()
		{
		}

		#endregion

		#region Implementation of IEncoder

		public int NumberOfCharacters
		{
			get { return 1; }
		}

		/// <summary>
		/// Writes symbolRanking[value - 1]. For example, 1 writes '1', 9 writes '9', 10 writes '0'
		/// and 11 writes 'A'. A value below 1 or above 27 is outside the string and throws.
		/// </summary>
		public void Encode(TextWriter textWriter, int value)
		{
			// index is 0 based, but test iterations are 1-based
			textWriter.Write(symbolRanking[value - 1]);
		}

		public int Decode(TextReader textReader)
		{
			// Read() returns -1 at end of input. After the cast that character is not in
			// symbolRanking, so IndexOf gives -1.
			var index = symbolRanking.IndexOf((char) textReader.Read());
			if (index <= -1)
			{
				// A character not in symbolRanking is returned as -1 rather than as a test number.
				return index;
			}

			// index is 0 based, but test iterations are 1-based
			return index + 1;
		}

		#endregion
	}
}
