using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
    /// <summary>
    /// A message that provides a simple error notification and contains a ErrorCode describing the error.
    /// </summary>
    public class ErrorMessage : Message
    {
        #region Public static

		/// <summary>
		/// Each error pairs a name with the numeric code written into the message.
		/// </summary>
		public sealed class Error : Enumeration<Error>
		{
			#region Public

			public static readonly Error Nack = new Error("Nack", 10);

			public int ErrorCode { get; private set; }

			#endregion Public

			#region Private

			private Error(string moniker, int errorCode) : base(moniker)
			{
				this.ErrorCode = errorCode;
			}

			#endregion Private
		}

		/// <summary>
		/// This is a shared mutable static field. Every user of Nack receives the same instance.
		/// </summary>
		public static ErrorMessage Nack = new ErrorMessage(Error.Nack);

        #endregion Public static

        #region Public

        public ErrorMessage(Error errorValue) : base(recordType)
		{
			ErrorValue = ArgumentUtil.VerifyMandatoryArgument(errorValue, nameof(errorValue));
            // The error code goes into the subclass's own factory, which is written after the base
            // record type.
            fieldFactory.Create(out errorCodeField, errorCodeSize, 0, int.MaxValue, errorValue.ErrorCode);
        }

        public Error ErrorValue { get; private set; }

        /// <summary>
        /// Checks to see if this message is reporting the given error.
        /// </summary>
        /// <param name="errorValue">Error code to check.</param>
        /// <returns>true if this object is reporting the given error, false otherwise.</returns>
        public bool IsError(Error errorValue)
        {
            if (null == errorValue)
            {
                return false;
            }

            // Compares against the code stored in the field, not against ErrorValue.
            return errorValue.ErrorCode == errorCodeField.Value;
        }

		#endregion Public

		/// <summary>
		/// The base writes the record type first, then the error code follows. Reversing the two
		/// calls changes the wire order.
		/// </summary>
		public override void Encode(TextWriter textWriter)
		{
			base.Encode(textWriter);
			fieldFactory.Encode(textWriter);
		}

		#region Private

		private const int recordType = 4;

        private const int errorCodeSize = 2;

        // Errors
        private readonly Field<int> errorCodeField;

        private readonly FieldFactory fieldFactory = new FieldFactory(Ixtador61EncoderFactory.Instance);

        #endregion Private
    }
}
