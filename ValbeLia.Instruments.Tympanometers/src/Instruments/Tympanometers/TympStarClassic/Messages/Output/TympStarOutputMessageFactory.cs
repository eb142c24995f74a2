/*
 * Turns TympStar output records read from a stream into message objects. It gives the base
 * MessageFactory three things: a record-type decoder, a table mapping each known record type to a
 * decoding delegate, and a fallback that builds an UnknownOutputMessage from encoded text. Summary
 * records are decoded in two steps: first the common summary, then a subclass chosen by its test
 * type that reads the rest from the same reader. One shared instance is exposed through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class TympStarOutputMessageFactory : MessageFactory<RecordType, IOutputMessage>
    {
        private readonly Dictionary<RecordType, Func<StreamReader, IOutputMessage>> messageFactories =
            new Dictionary<RecordType, Func<StreamReader, IOutputMessage>>();
        
        /// <summary>
        /// Private so that Instance is the only way to get a factory, and the table is filled once.
        /// Summary and SummaryWithXyData share one decoder, so both go through the test-type
        /// dispatch below.
        /// </summary>
        private TympStarOutputMessageFactory()
        {
            messageFactories[RecordType.Summary]
                = DecodeSummaryMessage;

            messageFactories[RecordType.SummaryWithXyData] = DecodeSummaryMessage;

            messageFactories[RecordType.EndOfData]
                = streamReader => new EndOfSummaryAndXyDataOutputMessage(streamReader);

            messageFactories[RecordType.XyData] = streamReader => new XyGraphical(streamReader);

            messageFactories[RecordType.Error] = streamReader => new ErrorOutputMessage(streamReader);
        }

        public static TympStarOutputMessageFactory Instance
        {
            get { return SingletonHelper.instance; }
        }

        /// <summary>
        /// Decodes the common summary, then hands it and the same reader to the subclass for its
        /// test type, which reads the test-specific fields that follow. For example, a ReflexDecay
        /// test yields a ReflexDecayOutputMessage. Test types not matched here return the summary
        /// alone, and this method reads nothing after it.
        /// </summary>
        private static SummaryOutputMessage DecodeSummaryMessage(StreamReader streamReader)
        {
            var parameter = new SummaryOutputMessage(streamReader);
            var testType = parameter.TestType;

            if (testType == TestType.TympDiagnostic)
                return new TympDiagnosticOutputMessage(parameter, streamReader);

            if (testType == TestType.TympScreening)
                return new ScreeningTympOutputMessage(parameter, streamReader);

            if (testType == TestType.ReflexThreshold)
                return new ReflexThresholdOutputMessage(parameter, streamReader);

            if (testType == TestType.ReflexDecay)
                return new ReflexDecayOutputMessage(parameter, streamReader);

            if (testType == TestType.Arlt)
                return new ArltOutputMessage(parameter, streamReader);

            if (testType == TestType.EtfIntactTm)
                return new EtfOuputMessage(parameter, streamReader);

            if (testType == TestType.EtfPerforatedTm)
                return new EtfPerforatedOuputMessage(parameter, streamReader);

            return parameter;
        }
        
        /// <summary>
        /// Reads the record type from the stream; the result selects the delegate in the table.
        /// </summary>
        protected override RecordType DecodeMessageType(StreamReader streamReader)
        {
            return RecordTypeEncoder.Instance.Decode(streamReader);
        }

        protected override Dictionary<RecordType, Func<StreamReader, IOutputMessage>> MessageFactories
        {
            get { return messageFactories; }
        }

        /// <summary>
        /// Builds an UnknownOutputMessage from the encoded text it is given.
        /// </summary>
        protected override IOutputMessage CreateUnknownMessage(string encodedMessage)
        {
            return new UnknownOutputMessage(encodedMessage);
        }

        /// <summary>
        /// Nested holder for the single instance, created through the private constructor.
        /// </summary>
        private static class SingletonHelper
        {
            internal static readonly TympStarOutputMessageFactory instance = new TympStarOutputMessageFactory();
        }
    }
}
