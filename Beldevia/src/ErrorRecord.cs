/*
 * Record parser whose ProcessData ignores its input and always returns 0, so it claims no
 * characters of any received record.
 */
#region


#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    internal class ErrorRecord : IRemoteRecord
    {
        #region Constructors

        #endregion

        #region Public Methods

        public int ProcessData(string receivedData)
        {
            return 0;
        }

        #endregion
        #region Nested Classes

        private enum recordOffset { RecordType = 1 }

        #endregion
    }
}
