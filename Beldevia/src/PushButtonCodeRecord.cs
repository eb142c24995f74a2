/*
 * Builds a command string for the instrument: ':' followed by type '5', then the function code and
 * subcode as decimal digits with no separator. Example: TransmitUnitIdRecord (43) with
 * UNIT_ID_RECORD_SUBCODE (0) gives ':5430', and DataTransfer (47) with TestBatteryDataRecord (3)
 * gives ':5473'.
 */
#region


#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia {
    class PushButtonCodeRecord {

		#region Private and Protected Static Fields

		private static char START_CHAR = ':';
        private static char RECORD_TYPE = '5';

        #endregion

		#region Public Enums

		public enum FUNCTIONS : int {
			TransmitUnitIdRecord = 43,
			DataTransfer = 47,
		}

		public enum DATA_TRANSFER_SUBCODES : int {
			Ixtador61ShortDataRecord = 2,
			TestBatteryDataRecord = 3,
		}

		public static readonly int UNIT_ID_RECORD_SUBCODE = 0;

		#endregion
		#region Private and Protected Fields

		private readonly int function_code;
        private readonly int subcode;

        #endregion

        #region Constructors and Destructors

        public PushButtonCodeRecord(int p_FunctionCode, int p_Subcode) {
            function_code = p_FunctionCode;
            subcode = p_Subcode;
        }

        #endregion

        #region Public Methods and Operators

        public string GetString() {
            // Codes are appended as they are, so a two-digit subcode such as 12 with function 47
            // would give ':54712'.
            return START_CHAR.ToString() + RECORD_TYPE.ToString() + function_code.ToString() + subcode.ToString();
        }

        #endregion
    }
}
