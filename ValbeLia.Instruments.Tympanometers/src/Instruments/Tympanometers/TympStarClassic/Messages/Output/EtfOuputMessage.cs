/*
 * Models one ETF output message: a summary header from the base class, then probe, pressure,
 * status and volume fields, a line count, an axis scale, a cursor position and a list of nested
 * Line records. Each class keeps a TympStarOutputFieldFactory, and CtorHelper creates every field
 * through it. After that, Decode fills the fields from a reader or Encode writes them out. The
 * decoded line count drives how many Line records are read, and each Line has its own factory. The
 * properties read and write the field values directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class EtfOuputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Holds only this class's fields. The base class keeps its own factory, which is why
        /// Encode and ToString join the two.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
        private Field<ProbeTone> probeToneField;
        private Field<int> startPressureField;
        private Field<OnOff> baselineStatusField;
        private Field<GradientStatus> gradientStatusField;
        private Field<double> earCanalVolumeOrC1DataField;
        private Field<int> numberOfLinesField;
        private Field<YAxisScale> yAxisScaleField;
        private Field<int?> cursorXValueField;
        private Field<List<Line>> linesField;

        /// <summary>
        /// Creates an empty message of the given record type for subclasses to fill and encode;
        /// nothing is read here.
        /// </summary>
        protected EtfOuputMessage(RecordType type)
            : base(type)
        {
            CtorHelper();
        }

        /// <summary>
        /// Takes an already decoded summary through the base constructor and then reads only this
        /// message's own fields, so the reader must continue right after the summary part.
        /// </summary>
        public EtfOuputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            // The fields must exist before Decode runs, or the factory has nothing to fill.
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        private void CtorHelper()
        {
            fieldFactory.Create(out probeToneField, false, null as ProbeTone);
            fieldFactory.Create(out startPressureField, 4, int.MinValue, int.MaxValue, int.MinValue);
            fieldFactory.Create(out baselineStatusField, false, null as OnOff);
            fieldFactory.Create(out gradientStatusField, false, null as GradientStatus);
            fieldFactory.Create(out earCanalVolumeOrC1DataField, 6, -30.8, 30.8, 0.001, double.MinValue);
            // The 3 in this call matches the three-line cap that Add keeps on the list.
            fieldFactory.Create(out numberOfLinesField, 1, int.MinValue, 3, int.MinValue);
            fieldFactory.Create(out yAxisScaleField, false, null as YAxisScale);
            fieldFactory.Create(out cursorXValueField, 5, 0, 60000);
            // The lambda reads numberOfLinesField when the list is decoded, not now, so the count
            // as it stands at decode time decides how many Line records follow. Each record is
            // built from the reader by the Line constructor.
            fieldFactory.Create(
                out linesField,
                () => numberOfLinesField.Value,
                a => new Line(a));
        }

        public ProbeTone ProbeTone
        {
            get
            {
                return probeToneField.Value;
            }
            set
            {
                probeToneField.Value = value;
            }
        }

        public int StartPressure
        {
            get
            {
                return startPressureField.Value;
            }
            set
            {
                startPressureField.Value = value;
            }
        }

        public OnOff BaselineStatus
        {
            get
            {
                return baselineStatusField.Value;
            }
            set
            {
                baselineStatusField.Value = value;
            }
        }

        public GradientStatus GradientStatus
        {
            get
            {
                return gradientStatusField.Value;
            }
            set
            {
                gradientStatusField.Value = value;
            }
        }

        public double EarCanalVolumeOrC1
        {
            get
            {
                return earCanalVolumeOrC1DataField.Value;
            }
            set
            {
                earCanalVolumeOrC1DataField.Value = value;
            }
        }

        public int NumberOfLines
        {
            get
            {
                return numberOfLinesField.Value;
            }
            set
            {
                numberOfLinesField.Value = value;
            }
        }

        public YAxisScale YAxisScale
        {
            get
            {
                return yAxisScaleField.Value;
            }
            set
            {
                yAxisScaleField.Value = value;
            }
        }

        public int? CursorXValue
        {
            get
            {
                return cursorXValueField.Value;
            }
            set
            {
                cursorXValueField.Value = value;
            }
        }

        public ICollection<Line> Lines
        {
            get
            {
                // Returns a copy, so adding to or clearing the returned collection leaves the
                // message unchanged; use Add to change the lines.
                return new List<Line>(linesField.Value);
            }
        }

        /// <summary>
        /// Keeps at most three lines by dropping the oldest. For example, with lines A, B and C
        /// held, adding D makes four, so index 0 (A) is removed and B, C, D remain.
        /// </summary>
        public void Add(Line line)
        {
            linesField.Value.Add(line);
            if (linesField.Value.Count > 3)
            {
                linesField.Value.RemoveAt(0);
            }
        }

        /// <summary>
        /// Writes the summary fields first and then this message's fields, the same order in which
        /// the reading constructor consumes them.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        /// <summary>
        /// One line record of the message, with its own field factory. Equality is decided by
        /// comparing the two lines' factories.
        /// </summary>
        public class Line : IEncodable, IEquatable<Line>
        {
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
            private Field<string> uselessHeaderField;
            private Field<double?> cursorYValueField;
            private Field<AdmittanceStatus> admittanceStatusField;
            private Field<PressureRange> pressureRangeField;
            private Field<PressureRate> pressureRateField;
            private Field<double?> peakComplianceField;
            private Field<int?> peakPressureField;
            private Field<SweepDirection> sweepDirectionField;
            private Field<int?> zeroField;

            /// <summary>
            /// Called once per line by the outer message's list field; it creates the fields and
            /// then reads them from the same reader.
            /// </summary>
            public Line(TextReader streamReader)
            {
                CtorHelper();
                fieldFactory.Decode(streamReader);
            }

            private void CtorHelper()
            {
                // Read and written with the line, but reachable in code only through the private
                // Identifier property.
                fieldFactory.Create(out uselessHeaderField, 2, null, null);
                fieldFactory.Create(out cursorYValueField, 6, -30.8, 30.8, 0.001);
                fieldFactory.Create(out admittanceStatusField, false, null as AdmittanceStatus);
                fieldFactory.Create(out pressureRangeField, false, null as PressureRange);
                fieldFactory.Create(out pressureRateField, false, null as PressureRate);
                fieldFactory.Create(out peakComplianceField, 6, -30.8, 30.8, 0.001);
                fieldFactory.Create(out peakPressureField, 4, -600, 400);
                fieldFactory.Create(out sweepDirectionField, false, null as SweepDirection);
                // Has no property, so this value is reached only through the factory.
                fieldFactory.Create(out zeroField, 3, 0, int.MaxValue);
            }

            private string Identifier
            {
                get
                {
                    return uselessHeaderField.Value;
                }
                set
                {
                    uselessHeaderField.Value = value;
                }
            }

            public double? CursorYValue
            {
                get
                {
                    return cursorYValueField.Value;
                }
                set
                {
                    cursorYValueField.Value = value;
                }
            }

            public AdmittanceStatus AdmittanceStatusStatus
            {
                get
                {
                    return admittanceStatusField.Value;
                }
                set
                {
                    admittanceStatusField.Value = value;
                }
            }

            public PressureRange PressureRange
            {
                get
                {
                    return pressureRangeField.Value;
                }
                set
                {
                    pressureRangeField.Value = value;
                }
            }

            public PressureRate PressureRate
            {
                get
                {
                    return pressureRateField.Value;
                }
                set
                {
                    pressureRateField.Value = value;
                }
            }

            public double? PeakCompliance
            {
                get
                {
                    return peakComplianceField.Value;
                }
                set
                {
                    peakComplianceField.Value = value;
                }
            }

            public int? PeakPressure
            {
                get
                {
                    return peakPressureField.Value;
                }
                set
                {
                    peakPressureField.Value = value;
                }
            }

            public SweepDirection SweepDirection
            {
                get
                {
                    return sweepDirectionField.Value;
                }
                set
                {
                    sweepDirectionField.Value = value;
                }
            }

            public void Encode(TextWriter textWriter)
            {
                fieldFactory.Encode(textWriter);
            }

            public override bool Equals(object obj)
            {
                // A non-Line argument becomes null through the as cast and so compares unequal.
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

            public bool Equals(Line other)
            {
                if (other == null)
                {
                    return false;
                }

                // Line defines no == operator, so this is a reference check that skips the field
                // comparison when both are the same instance.
                if (this == other)
                {
                    return true;
                }

                // Two distinct lines are equal when their factories compare equal.
                return fieldFactory.Equals(other.fieldFactory);
            }
        }
    }
}
