using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Input
{
    /// <summary>
    /// A push-button code record, sent by the PC to the audiometer: record type 5, a two-digit
    /// function code and a one-digit subcode, as PushButtonCodeRecord writes it (":5430" asks for
    /// the unit id record).
    /// </summary>
    public class PushbuttonCodeMessage : Message
    {
        public const int RecordTypeValue = 5;

        /// <summary>
        /// The commands an emulated audiometer answers.
        /// </summary>
        public enum Command
        {
            TransferUnitIdRecord,
            TransferShortDataRecord16,
            TransferShortDataRecord61,
            TransferTestBatteryDataRecord,
            TransferMostRecentDataRecord,
            Save,
            QuasarDataErase
        }

        /// <summary>
        /// The function code and subcode of each command. The unit id, IXTADOR 61 short data and
        /// test battery codes are PushButtonCodeRecord's; the others are this project's own.
        /// </summary>
        private static readonly Dictionary<Command, Tuple<int, int>> Codes = new Dictionary<Command, Tuple<int, int>>
        {
            { Command.TransferUnitIdRecord, Tuple.Create((int)PushButtonCodeRecord.FUNCTIONS.TransmitUnitIdRecord, PushButtonCodeRecord.UNIT_ID_RECORD_SUBCODE) },
            { Command.TransferShortDataRecord16, Tuple.Create((int)PushButtonCodeRecord.FUNCTIONS.DataTransfer, 1) },
            { Command.TransferShortDataRecord61, Tuple.Create((int)PushButtonCodeRecord.FUNCTIONS.DataTransfer, (int)PushButtonCodeRecord.DATA_TRANSFER_SUBCODES.Ixtador61ShortDataRecord) },
            { Command.TransferTestBatteryDataRecord, Tuple.Create((int)PushButtonCodeRecord.FUNCTIONS.DataTransfer, (int)PushButtonCodeRecord.DATA_TRANSFER_SUBCODES.TestBatteryDataRecord) },
            { Command.TransferMostRecentDataRecord, Tuple.Create((int)PushButtonCodeRecord.FUNCTIONS.DataTransfer, 4) },
            { Command.Save, Tuple.Create(45, 0) },
            { Command.QuasarDataErase, Tuple.Create(46, 0) }
        };

        private readonly FieldFactory fieldFactory = new FieldFactory(Ixtador61EncoderFactory.Instance);
        private readonly Field<int> functionCodeField;
        private readonly Field<int> subcodeField;

        public PushbuttonCodeMessage(TextReader textReader) : base(textReader)
        {
            fieldFactory.Create(out functionCodeField, 2, 0, 99);
            fieldFactory.Create(out subcodeField, 1, 0, 9);
            fieldFactory.Decode(textReader);
        }

        public bool IsCommand(Command command) =>
            Codes.TryGetValue(command, out var code) && code.Item1 == functionCodeField.Value && code.Item2 == subcodeField.Value;
    }
}
