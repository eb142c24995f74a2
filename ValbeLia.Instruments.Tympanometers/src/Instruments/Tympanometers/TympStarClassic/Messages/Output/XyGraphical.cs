using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Represents the response sent from the TympStar when requesting graphical XY
    /// data.
    /// </summary>
    public class XyGraphical : OutputMessage
    {
        #region Private Fields

        /// <summary>
        /// Upper bound on each line's point count. With three lines the message can carry at most
        /// 87 pairs.
        /// </summary>
        private const int MaximumNumberOfDataPoints = 29;

        /// <summary>
        /// Static instance of the constraint for the record type
        /// </summary>
        private static readonly IConstraint<RecordType> RecordTypeConstraint = 
            new MustEqual<RecordType>(RecordType.XyData);

        private Field<int> line1NumberOfDataPointsField;
        private Field<int> line2NumberOfDataPointsField;
        private Field<int> line3NumberOfDataPointsField;
        private Field<int> testNumberField;
        private Field<List<XyGraphicalPair>> xyPairsField;

        /// <summary>
        /// Grouping of message fields.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        /// <summary>
        /// Width in characters of each point-count field. Values run from MinimumValue to
        /// MaximumNumberOfDataPoints.
        /// </summary>
        private const int FieldSize = 3;
        private const int MinimumValue = 0;

        #endregion Private Fields

        #region Constructor(s)

        /// <summary>
        /// Creates an instance of the class 
        /// </summary>
        protected XyGraphical()
            : base(RecordType.XyData)
        {
            CtorHelper();
        }

        /// <summary>
        /// Creates an instance of the class by deserializing the given <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">Reader containing the serialized object</param>
        public XyGraphical(StreamReader streamReader)
            : base(streamReader)
        {
            // The record type is checked before any field exists, so a stream holding another
            // record is rejected before its body is read.
            ConstraintUtil.Verify(RecordTypeConstraint, RecordType);
            // Fields must be created before Decode, because decoding fills them in the order they
            // were created.
            CtorHelper();
            fieldFactory.Decode(streamReader);
        }

        private void CtorHelper()
        {
            // Creation order sets the wire order: test number, the three line counts, then the
            // pairs.
            fieldFactory.Create(out testNumberField, TestNumberEncoder.Instance);
            fieldFactory.Create(out line1NumberOfDataPointsField, FieldSize, MinimumValue, MaximumNumberOfDataPoints);
            fieldFactory.Create(out line2NumberOfDataPointsField, FieldSize, MinimumValue, MaximumNumberOfDataPoints);
            fieldFactory.Create(out line3NumberOfDataPointsField, FieldSize, MinimumValue, MaximumNumberOfDataPoints);
            // The pair count is computed when decoding runs, from the three counts already read,
            // so those counts must stay ahead of this field. Example: counts 10, 12 and 5 give 27
            // pairs.
            fieldFactory.Create(out xyPairsField, FindExpectedNumberOfDataPoints,  reader => new XyGraphicalPair(reader));
        }

        #endregion Constructor(s)

        #region Public Methods

        /// <summary>
        /// Gets or sets the Test Number
        /// </summary>
        public int TestNumber
        {
            get { return testNumberField.Value; }
            set { testNumberField.Value = value; }
        }

        /// <summary>
        /// Gets or sets the number of points for Line 1 of tympanometry
        /// </summary>
        public int Line1NumberOfDataPointsField
        {
            get { return line1NumberOfDataPointsField.Value; }
            set { line1NumberOfDataPointsField.Value = value; }
        }

        /// <summary>
        /// Gets or sets the number of points for Line 2 of tympanometry
        /// </summary>
        public int Line2NumberOfDataPointsField
        {
            get { return line2NumberOfDataPointsField.Value; }
            set { line2NumberOfDataPointsField.Value = value; }
        }

        /// <summary>
        /// Gets or sets the number of points for Line 3 of tympanometry
        /// </summary>
        public int Line3NumberOfDataPointsField
        {
            get { return line3NumberOfDataPointsField.Value; }
            set { line3NumberOfDataPointsField.Value = value; }
        }

        /// <summary>
        /// Gets the X-Y pairs of the graph.
        /// </summary>
        public IEnumerable<XyGraphicalPair> XyPairs
        {
            get { return xyPairsField.Value; }
        }

        /// <summary>
        /// Sum of the three line counts. Each count is 0 to 29, so the total is 0 to 87.
        /// </summary>
        private int FindExpectedNumberOfDataPoints()
        {
            return Line1NumberOfDataPointsField +
                   Line2NumberOfDataPointsField +
                   Line3NumberOfDataPointsField;
        }

        #endregion Public Methods

        #region Method(s) Overridden from class System.Object

        /// <summary>
        /// Encodes the instance as an instance of <see cref="string"/>
        /// </summary>
        /// <param name="textWriter">Writer into which the string will be written</param>
        public override void Encode(TextWriter textWriter)
        {
            // The base header is written first so the encoded text follows the same order that
            // decoding reads.
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as XyGraphical;
            // Equality needs both the base message part and every field of this message to match.
            return other != null && base.Equals(obj) && fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Method(s) Overridden from class System.Object

        #region Nested Types

        /// <summary>
        /// Data object that contains an X-Y point on the tympanometry graph.
        /// </summary>
        public class XyGraphicalPair : IEncodable, IEquatable<XyGraphicalPair>
        {
            /// <summary>
            /// Grouping of message fields.
            /// </summary>
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
            /// <summary>
            /// X and Y are created in this order, so X precedes Y on the wire.
            /// </summary>
            private Field<int> xField;
            private Field<int> yField;

            public XyGraphicalPair(TextReader reader)
            {
                CtorHelper();
                fieldFactory.Decode(reader);
            }

            private void CtorHelper()
            {
                // Each coordinate takes four characters, so one pair occupies eight characters of
                // the stream.
                fieldFactory.Create(out xField, new HexadecimalEncoder(4, false));
                fieldFactory.Create(out yField, new HexadecimalEncoder(4, false));
            }

            /// <summary>
            /// The X-coordinate of the data point.
            /// </summary>
            public int X
            {
                get { return xField.Value; }
                set { xField.Value = value; }
            }

            /// <summary>
            /// The Y-coordinate of the data point.
            /// </summary>
            public int Y
            {
                get { return yField.Value; }
                set { yField.Value = value; }
            }

            /// <summary>
            /// Encodes the instance as an instance of <see cref="string"/>
            /// </summary>
            /// <param name="textWriter">Writer into which the string will be written</param>
            public void Encode(TextWriter textWriter)
            {
                fieldFactory.Encode(textWriter);
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="other">An object to compare with this object.</param>
            /// <returns>
            /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
            /// </returns>
            public bool Equals(XyGraphicalPair other)
            {
                if (other == null)
                {
                    return false;
                }
                // Two pairs are equal when their X and Y field values match, even if they are
                // separate instances.
                return ReferenceEquals(this, other) || fieldFactory.Equals(other.fieldFactory);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as XyGraphicalPair);
            }

            public override string ToString()
            {
                return fieldFactory.ToString();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        #endregion Nested Types
    }
}
