/*
 * Models a TympStar diagnostic tympanogram result as a summary message extended with its own
 * fields and a list of tympanogram lines, which Add keeps to at most three. Both this class and
 * the nested Line class register typed fields with a TympStarOutputFieldFactory in CtorHelper.
 * They then rely on that factory to decode, encode, compare and print those fields, so every
 * property is a thin wrapper over a registered field. When decoding, the caller has already read
 * the summary part from the reader, and the constructor reads the diagnostic fields and each Line
 * from where it left off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class TympDiagnosticOutputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Owns only the fields registered in CtorHelper, while the summary fields stay with the
        /// base class, so Encode, Equals and ToString each combine the base result with this
        /// factory's.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        /// <summary>
        /// Builds a message of the given record type with all diagnostic fields registered but
        /// nothing decoded into them.
        /// </summary>
        protected TympDiagnosticOutputMessage(RecordType type)
            : base(type)
        {
            CtorHelper();
        }

        /// <summary>
        /// Takes over the already decoded summary and reads the diagnostic part from the reader,
        /// which must be positioned just after that summary.
        /// </summary>
        public TympDiagnosticOutputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            // Fields must be registered before Decode; in the other order the factory would have
            // nothing to fill and the Field references would still be null.
            CtorHelper();
            fieldFactory.Decode(reader);

            // Only RatioMl clears the gradients; for any other status the decoded per-line
            // gradients are kept as read.
            if (GradientStatus != IxtadorTympanometry.Domain.Model.GradientStatus.RatioMl)
                return;

            // Lines returns a new list, but it holds the same Line objects, so setting Gradient
            // here changes the lines stored in linesField.
            foreach (var line in Lines)
                line.Gradient = null; //ratio is stored in EarCanalVolumeOrC1  
        }

        /// <summary>
        /// Registers every diagnostic field with the factory; as the DateTime overload of Create
        /// shows, each out parameter receives the same Field object the factory adds, which is how
        /// the properties below see decoded values.
        /// </summary>
        private void CtorHelper()
        {
            fieldFactory.Create(out autoSequenceField);
            fieldFactory.Create(out probeToneField);
            fieldFactory.Create(out startPressureField, 4, int.MinValue, int.MaxValue, int.MinValue);
            fieldFactory.Create(out baselineStatusField);
            fieldFactory.Create(out gradientStatusField);
            fieldFactory.Create(out earCanalVolumeOrC1DataField, 6, -30.8, 30.8, 0.001, double.MinValue);
            fieldFactory.Create(out numberOfLinesField, 1, int.MinValue, 3, int.MinValue);
            fieldFactory.Create(out yAxisScaleField);
            fieldFactory.Create(out cursorXValueField, 5, -600, 400);
            // The count and the element decoder are passed as delegates, so NumberOfLines is read
            // when the factory calls for it rather than at creation, and each element is decoded
            // by constructing a Line on the same reader.
            fieldFactory.Create(out linesField, () => NumberOfLines, reader => new Line(reader));
        }

        public IxtadorCore.Domain.Model.OnOff AutoSequence
        {
            get { return autoSequenceField.Value; }
            set { autoSequenceField.Value = value; }
        }

        public IxtadorTympanometry.Domain.Model.ProbeTone ProbeTone
        {
            get { return probeToneField.Value; }
            set { probeToneField.Value = value; }
        }

        public int StartPressure
        {
            get { return startPressureField.Value; }
            set { startPressureField.Value = value; }
        }

        public IxtadorCore.Domain.Model.OnOff BaselineStatus
        {
            get { return baselineStatusField.Value; }
            set { baselineStatusField.Value = value; }
        }

        public IxtadorTympanometry.Domain.Model.GradientStatus GradientStatus
        {
            get { return gradientStatusField.Value; }
            set { gradientStatusField.Value = value; }
        }

        public double EarCanalVolumeOrC1
        {
            get { return earCanalVolumeOrC1DataField.Value; }
            set { earCanalVolumeOrC1DataField.Value = value; }
        }

        public int NumberOfLines //1d
        {
            get { return numberOfLinesField.Value; }
            set { numberOfLinesField.Value = value; }
        }

        public IxtadorTympanometry.Domain.Model.YAxisScale YAxisScale
        {
            get { return yAxisScaleField.Value; }
            set { yAxisScaleField.Value = value; }
        }

        public int? CursorXValue
        {
            get { return cursorXValueField.Value; }
            set { cursorXValueField.Value = value; }
        }

        /// <summary>
        /// Returns a copy of the list, so adding to or removing from the result does not change the
        /// message; Add is the way to append a line.
        /// </summary>
        public ICollection<Line> Lines
        {
            get { return new List<Line>(linesField.Value); }
        }

        /// <summary>
        /// Appends the line and, once there are more than three, drops the oldest: with lines A, B,
        /// C, adding D gives A, B, C, D and removing index 0 then leaves B, C, D.
        /// </summary>
        public void Add(Line line)
        {
            linesField.Value.Add(line);
            if (linesField.Value.Count > 3)
                linesField.Value.RemoveAt(0);
        }

        /// <summary>
        /// One tympanogram line of the diagnostic record, with its own field factory, so it can be
        /// decoded, encoded, compared and printed on its own.
        /// </summary>
        public class Line : IEncodable, IEquatable<Line>
        {
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
            /// <summary>
            /// Registers this line's fields and then fills them from the reader, which must already
            /// be positioned at the start of the line.
            /// </summary>
            public Line(TextReader streamReader)
            {
                CtorHelper();
                fieldFactory.Decode(streamReader);
            }

            private void CtorHelper()
            {
                fieldFactory.Create(out uselessHeaderField, 2);
                fieldFactory.Create(out cursorYValueField, 6, -30.8, 30.8, 0.001);
                fieldFactory.Create(out admittanceStatusField);
                fieldFactory.Create(out pressureRangeField);
                fieldFactory.Create(out pressureRateField);
                fieldFactory.Create(out peakComplianceField, 6, -30.8, 30.8, 0.001);
                fieldFactory.Create(out peakPressureField, 4, -600, 400);
                fieldFactory.Create(out sweepDirectionField);
                fieldFactory.Create(out gradientField, 3, 0, int.MaxValue);
            }

            private string Identifier
            {
                get { return uselessHeaderField.Value; }
                set { uselessHeaderField.Value = value; }
            }

            public double? CursorYValue
            {
                get { return cursorYValueField.Value; }
                set { cursorYValueField.Value = value; }
            }

            public IxtadorTympanometry.Domain.Model.AdmittanceStatus AdmittanceStatusStatus
            {
                get { return admittanceStatusField.Value; }
                set { admittanceStatusField.Value = value; }
            }

            public IxtadorTympanometry.Domain.Model.PressureRange PressureRange
            {
                get { return pressureRangeField.Value; }
                set { pressureRangeField.Value = value; }
            }

            public IxtadorTympanometry.Domain.Model.PressureRate PressureRate
            {
                get { return pressureRateField.Value; }
                set { pressureRateField.Value = value; }
            }

            public double? PeakCompliance
            {
                get { return peakComplianceField.Value; }
                set { peakComplianceField.Value = value; }
            }

            public int? PeakPressure
            {
                get { return peakPressureField.Value; }
                set { peakPressureField.Value = value; }
            }

            public IxtadorTympanometry.Domain.Model.SweepDirection SweepDirection
            {
                get { return sweepDirectionField.Value; }
                set { sweepDirectionField.Value = value; }
            }

            public int? Gradient
            {
                get { return gradientField.Value; }
                set { gradientField.Value = value; }
            }

            /// <summary>
            /// Writes only this line's own fields, through its factory.
            /// </summary>
            public void Encode(TextWriter textWriter)
            {
                fieldFactory.Encode(textWriter);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as Line);
            }

            public override string ToString()
            {
                return fieldFactory.ToString();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// A null argument is never equal and the same reference always is; otherwise two lines
            /// are equal when their field factories compare equal.
            /// </summary>
            public bool Equals(Line other)
            {
                if (other == null)
                    return false;

                return (this == other) || fieldFactory.Equals(other.fieldFactory);
            }

            private Field<string> uselessHeaderField;
            private Field<double?> cursorYValueField;
            private Field<IxtadorTympanometry.Domain.Model.AdmittanceStatus> admittanceStatusField;
            private Field<IxtadorTympanometry.Domain.Model.PressureRange> pressureRangeField;
            private Field<IxtadorTympanometry.Domain.Model.PressureRate> pressureRateField;
            private Field<double?> peakComplianceField;
            private Field<int?> peakPressureField;
            private Field<IxtadorTympanometry.Domain.Model.SweepDirection> sweepDirectionField;
            private Field<int?> gradientField;
        }

        private Field<IxtadorCore.Domain.Model.OnOff> autoSequenceField;
        private Field<IxtadorTympanometry.Domain.Model.ProbeTone> probeToneField;
        private Field<int> startPressureField;
        private Field<IxtadorCore.Domain.Model.OnOff> baselineStatusField;
        private Field<IxtadorTympanometry.Domain.Model.GradientStatus> gradientStatusField;
        private Field<double> earCanalVolumeOrC1DataField;
        private Field<int> numberOfLinesField;
        private Field<IxtadorTympanometry.Domain.Model.YAxisScale> yAxisScaleField;
        private Field<int?> cursorXValueField;
        private Field<List<Line>> linesField;

        /// <summary>
        /// Writes the summary part first and the diagnostic fields after it, the same order in
        /// which they are read when the message is decoded.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);

            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// Equal only to another TympDiagnosticOutputMessage whose summary part passes base.Equals
        /// and whose diagnostic fields compare equal through the factories.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as TympDiagnosticOutputMessage;

            return other != null && (base.Equals(obj) && fieldFactory.Equals(other.fieldFactory));
        }

        /// <summary>
        /// Joins the summary text and the factory's text with a comma.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
