/*
 * Represents a screening tympanometry record: the summary record plus probe tone, pressure, ear
 * canal volume, up to three measured lines and two reflex results. Each property reads or writes a
 * Field held in a private TympStarOutputFieldFactory. The reading constructor takes a summary that
 * was already decoded, copies it through the base, and then decodes this level's fields from the
 * same reader. Encoding writes the base summary first and then these fields. The nested Line type
 * follows the same pattern with its own factory, so each line is decoded, encoded and compared as
 * a unit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Subclasses construct it empty for a record type; otherwise it is built from a decoded
    /// summary and the reader that holds the rest of the record.
    /// </summary>
    public class ScreeningTympOutputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Holds only this level's fields, because the base summary keeps its own factory. That is
        /// why Encode, Equals and ToString call both levels.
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
        private Field<ScreeningStimulusEarStatus> reflexTypeStatus;
        /// <summary>
        /// Stored as a raw character and turned into a Stimulus only when read, through ToStimulus.
        /// </summary>
        private Field<char> reflexFrequency1;
        private Field<char> reflexFrequency2;
        private Field<OnOff> autoStartStatus;
        private Field<ReflexTestResults> reflex1Data;
        private Field<ReflexTestResults> reflex2Data;

        protected ScreeningTympOutputMessage(RecordType type)
            : base(type)
        {
            CtorHelper();
        }

        /// <summary>
        /// The summary values come from the existing message through the base copy constructor, and
        /// only the screening part is read from reader here.
        /// </summary>
        public ScreeningTympOutputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            CtorHelper();
            fieldFactory.Decode(reader);
            // When the gradient is reported as a ratio, each line's gradient is cleared to null
            // after decoding, so per-line gradients survive only in other gradient modes.
            if (GradientStatus != GradientStatus.RatioMl) 
                return;
            // Lines returns a new list that holds the same Line objects, so setting Gradient here
            // changes the stored lines.
            foreach (var line in Lines)
            {
                line.Gradient = null;
            }
        }

        private void CtorHelper()
        {
            fieldFactory.Create(out probeToneField);
            fieldFactory.Create(out startPressureField, 4, int.MinValue, int.MaxValue, int.MinValue);
            fieldFactory.Create(out baselineStatusField);
            fieldFactory.Create(out gradientStatusField);
            fieldFactory.Create(out earCanalVolumeOrC1DataField, 6, -30.8, 30.8, 0.001, double.MinValue);
            fieldFactory.Create(out numberOfLinesField, 1, int.MinValue, 3, int.MinValue);
            fieldFactory.Create(out yAxisScaleField);
            fieldFactory.Create(out cursorXValueField, 5, -600, 400);
            // The count is passed as a lambda, so numberOfLinesField is read when the list is
            // filled rather than now, and it must already hold its value at that point. Each
            // element is built by handing a TextReader to the Line constructor, which decodes one
            // line.
            fieldFactory.Create(out linesField, () => numberOfLinesField.Value, a => new Line(a));
            // The two frequency fields below are created through the FieldFactory type, so their
            // Create calls are resolved against FieldFactory's char overload.
            fieldFactory.Create(out reflexTypeStatus);
            ((FieldFactory)fieldFactory).Create(out reflexFrequency1);
            ((FieldFactory)fieldFactory).Create(out reflexFrequency2);
            fieldFactory.Create(out autoStartStatus);
            fieldFactory.Create(out reflex1Data);
            fieldFactory.Create(out reflex2Data);
        }

        public ProbeTone ProbeTone
        {
            get { return probeToneField.Value; }
            set { probeToneField.Value = value; }
        }

        public int StartPressure
        {
            get { return startPressureField.Value; }
            set { startPressureField.Value = value; }
        }

        public OnOff BaselineStatus
        {
            get { return baselineStatusField.Value; }
            set { baselineStatusField.Value = value; }
        }

        public GradientStatus GradientStatus 
        { 
            get { return gradientStatusField.Value; } 
            set { gradientStatusField.Value = value; } 
        }

        public double EarCanalVolumeOrC1
        {
            get { return earCanalVolumeOrC1DataField.Value; }
            set { earCanalVolumeOrC1DataField.Value = value; }
        }

        /// <summary>
        /// Setting this does not add or remove entries in Lines.
        /// </summary>
        public int NumberOfLines { get { return numberOfLinesField.Value; } set { numberOfLinesField.Value = value; } }

        public YAxisScale YAxisScale { get { return yAxisScaleField.Value; } set { yAxisScaleField.Value = value; } }

        public int? CursorXValue
        {
            get { return cursorXValueField.Value; }
            set { cursorXValueField.Value = value; }
        }

        /// <summary>
        /// Returns a copy of the list, so adding to the result leaves the message unchanged; Add
        /// changes the message itself. The Line objects are shared with the stored list.
        /// </summary>
        public ICollection<Line> Lines { get { return new List<Line>(linesField.Value); } }

        public ScreeningStimulusEarStatus StimulusEarStatus { get { return reflexTypeStatus.Value; } set { reflexTypeStatus.Value = value; } }

        /// <summary>
        /// Computed from the stored character on every read, so there is no setter.
        /// </summary>
        public Stimulus Reflex1Stimulus { get { return ToStimulus(reflexFrequency1.Value); } }

        public Stimulus Reflex2Stimulus { get { return ToStimulus(reflexFrequency2.Value); } }

        public OnOff AutoStartStatus { get { return autoStartStatus.Value; } set { autoStartStatus.Value = value; } }

        public ReflexTestResults Reflex1Result { get { return reflex1Data.Value; } set { reflex1Data.Value = value; } }

        public ReflexTestResults Reflex2Result { get { return reflex2Data.Value; } set { reflex2Data.Value = value; } }

        /// <summary>
        /// Maps '0' through '3' to 500, 1000, 2000 and 4000 Hz. Any other character also gives 500
        /// Hz, so an unknown code reads the same as '0'.
        /// </summary>
        private Stimulus ToStimulus(char value)
        {
            switch (value)
            {
                case '0':
                    return Stimulus.Tone500Hz;
                case '1':
                    return Stimulus.Tone1000Hz;
                case '2':
                    return Stimulus.Tone2000Hz;
                case '3':
                    return Stimulus.Tone4000Hz;
                default:
                    return Stimulus.Tone500Hz;
            }
        }

        /// <summary>
        /// Appends the line and keeps at most three by dropping the oldest: with lines A, B and C,
        /// adding D leaves B, C and D. NumberOfLines is not updated here.
        /// </summary>
        public void Add(Line line)
        {
            linesField.Value.Add(line);
            if (linesField.Value.Count > 3)
                linesField.Value.RemoveAt(0);
        }

        /// <summary>
        /// The summary fields are written before this level's fields, the same order in which the
        /// two constructors read them.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// Both the summary fields and this level's fields must match. A plain SummaryOutputMessage
        /// never equals this type, because the cast gives null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as ScreeningTympOutputMessage;

            return other != null && 
                   base.Equals(obj) && 
                   fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        /// <summary>
        /// The hash comes from the base only, so the screening fields do not affect it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// One measured line, decoded from its own part of the reader, with its own factory used
        /// for encoding, printing and comparison.
        /// </summary>
        public class Line : IEncodable, IEquatable<Line>
        {
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
            
            /// <summary>
            /// Exposed only through the private Identifier property.
            /// </summary>
            private Field<string> uselessHeaderField;
            private Field<double?> cursorYValueField;
            private Field<AdmittanceStatus> admittanceStatusField;
            private Field<PressureRange> pressureRangeField;
            private Field<PressureRate> pressureRateField;
            private Field<double?> peakComplianceField;
            private Field<int?> peakPressureField;
            private Field<SweepDirection> sweepDirectionField;
            private Field<int?> gradientField;

            /// <summary>
            /// CtorHelper has to run before Decode so that the fields exist when Decode fills them.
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
                // Nullable because the outer message sets it to null when GradientStatus is
                // RatioMl.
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

            public AdmittanceStatus AdmittanceStatusStatus
            {
                get { return admittanceStatusField.Value; }
                set { admittanceStatusField.Value = value; }
            }

            public PressureRange PressureRange
            {
                get { return pressureRangeField.Value; }
                set { pressureRangeField.Value = value; }
            }

            public PressureRate PressureRate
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

            public SweepDirection SweepDirection
            {
                get { return sweepDirectionField.Value; }
                set { sweepDirectionField.Value = value; }
            }

            public int? Gradient
            {
                get { return gradientField.Value; }
                set { gradientField.Value = value; }
            }

            public void Encode(TextWriter textWriter)
            {
                fieldFactory.Encode(textWriter);
            }

            /// <summary>
            /// A non-Line argument becomes null through the cast and therefore compares false.
            /// </summary>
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

            public bool Equals(Line other)
            {
                if (other == null)
                    return false;

                return ReferenceEquals(this, other) || 
                       fieldFactory.Equals(other.fieldFactory);
            }
        }
    }
}
