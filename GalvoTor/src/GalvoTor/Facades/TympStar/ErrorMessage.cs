/*
 * Builds an error message: the base part, the error code in three characters and the sub-code in
 * four, closed by AddTail.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
	public class ErrorMessage : TympStarMessageBase
	{
		private readonly int errorCode;
		private readonly int subCode;

		public ErrorMessage (int code, int subCode) : base(4)
		{
			errorCode = code;
			this.subCode = subCode;
		}

		public override string GetMessagePart()
		{
			return AddTail(base.GetMessagePart() +
				FormatToLength (errorCode, 3, ' ') + FormatToLength (subCode, 4, ' '));
		}

	}
}
