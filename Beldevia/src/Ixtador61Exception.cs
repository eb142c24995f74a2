#region

using System;

#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    /// <summary>
    /// Keeps the message in a private field and also passes it to the base Exception message.
    /// </summary>
    internal class Ixtador61Exception : Exception
    {
        #region Private properties

        #endregion

        #region Constructors and Destructors

        public Ixtador61Exception(string message) : base(message)
        {
            this.message = message;
        }

        #endregion

        #region Variables and Properties

        /// <summary>
        ///     The error message
        /// </summary>
        private string message;

        #endregion
    }
}
