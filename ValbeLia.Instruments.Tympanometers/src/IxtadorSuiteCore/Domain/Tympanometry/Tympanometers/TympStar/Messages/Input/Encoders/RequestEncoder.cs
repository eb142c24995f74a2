using System.IO;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Encoders
{
	/// <summary>
	/// Encodes an input message request (see chapter 5/section 5.3.3 from TympStar documentation)
	/// as a char with the values '0' and '1'.
	/// </summary>
	internal sealed class RequestEncoder : DictionaryEncoder<char, Request>
	{
		#region Static Members

		/// <summary>
		/// Encodes the kind of request as '0' for Send or '1' for Query.
		/// </summary>
		public static readonly RequestEncoder Instance;

		static RequestEncoder()
		{
			Instance = new RequestEncoder();

			Instance.Add('0', Request.Send);
			Instance.Add('1', Request.Query);
		}

		#endregion

		#region Ctors

		private RequestEncoder()
		{
		}

		#endregion

		#region Private methods

		protected override char ReadKey(TextReader reader)
		{
			// Reads exactly one character. At end of input, -1 becomes a character that is not a
			// key.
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
