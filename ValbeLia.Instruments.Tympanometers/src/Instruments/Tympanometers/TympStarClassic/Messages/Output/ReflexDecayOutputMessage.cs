/*
 * Reads and writes one reflex decay record that follows the summary part of an output message.
 * Each class registers its fields with its own TympStarOutputFieldFactory, and that factory's
 * Decode and Encode then walk the registered fields in turn. The message holds a count of lines
 * followed by that many LinePart entries, and each LinePart likewise holds a count of traces
 * followed by that many TracePart entries, all read from the same reader. Each list gets its
 * length from a count field registered before it, so the count is already decoded when the list is
 * read. The properties only forward to each field's Value, so changes made through them are what
 * Encode writes.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using global::ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders;
    using global::ValbeLia.IxtadorTympanometry.Domain.Model;
    using global::ValbeLia.IxtadorCore.Domain.Communication;
    using global::ValbeLia.IxtadorCore.Domain.Model;
    using global::ValbeLia.Instruments.Legacy.Messages;
    using OutputTypes = global::ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;

    /// <summary>
    /// Extends the summary message: the public constructor takes the summary part as already
    /// decoded and reads the rest of the record, and Encode writes the summary part first and then
    /// this record's fields.
    /// </summary>
    public class ReflexDecayOutputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Holds every field of this record in registration order; the constructors, Encode and the
        /// line count lambda all go through it.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        private Field<OnOff> autoSequenceField;
        private Field<ProbeTone> probeToneField;
        private Field<int> timebaseField;
        private Field<YAxisScaleReflex> yAxisScaleField;
        private Field<int?> cursorXValueField;
        private Field<int> numberOfLinesField;
        /// <summary>
        /// The element count comes from NumberOfLines at decode time, not from a fixed size.
        /// </summary>
        private Field<List<LinePart>> linesField;

        /// <summary>
        /// Builds the field set without reading any stream; being protected, it serves derived
        /// types that start from a record type instead of decoded text.
        /// </summary>
        protected ReflexDecayOutputMessage(OutputTypes.RecordType type)
            : base(type)
        {
            this.CtorHelper();
        }

        /// <summary>
        /// Copies the already decoded summary part, then reads this record's fields from
        /// streamReader.
        /// </summary>
        public ReflexDecayOutputMessage(
            SummaryOutputMessage summaryOutputMessage,
            StreamReader streamReader)
            : base(summaryOutputMessage)
        {
            // CtorHelper has to run before Decode so that the fields exist when Decode fills them.
            this.CtorHelper();
            this.fieldFactory.Decode(streamReader);
        }

        /// <summary>
        /// Registers the fields in the order the record holds them; that order differs from the
        /// property order below (the line count comes before the Y axis scale), so keep it when
        /// adding or moving fields.
        /// </summary>
        private void CtorHelper()
        {
            this.fieldFactory.Create(out this.autoSequenceField);
            this.fieldFactory.Create(out this.probeToneField);
            this.fieldFactory.Create(out this.timebaseField, 5, 15000, 60000);
            this.fieldFactory.Create(out this.numberOfLinesField, 1, int.MinValue, 2);
            this.fieldFactory.Create(out this.yAxisScaleField);
            this.fieldFactory.Create(out this.cursorXValueField, 5, 0, 60000);
            // The count lambda reads NumberOfLines while the list is being decoded, which works
            // only because numberOfLinesField is registered above it; each element is a LinePart
            // built from the same reader, so the lines are consumed one after another.
            this.fieldFactory.Create(
                out this.linesField,
                () => this.NumberOfLines,
                streamReader => new LinePart(streamReader));
        }

        public OnOff AutoSequence
        {
            get
            {
                return this.autoSequenceField.Value;
            }

            set
            {
                this.autoSequenceField.Value = value;
            }
        }

        public ProbeTone ProbeTone
        {
            get
            {
                return this.probeToneField.Value;
            }

            set
            {
                this.probeToneField.Value = value;
            }
        }

        public int Timebase
        {
            get
            {
                return this.timebaseField.Value;
            }

            set
            {
                this.timebaseField.Value = value;
            }
        }

        public int NumberOfLines
        {
            get
            {
                return this.numberOfLinesField.Value;
            }

            set
            {
                this.numberOfLinesField.Value = value;
            }
        }

        public YAxisScaleReflex YAxisScale
        {
            get
            {
                return this.yAxisScaleField.Value;
            }

            set
            {
                this.yAxisScaleField.Value = value;
            }
        }

        public int? CursorXValue
        {
            get
            {
                return this.cursorXValueField.Value;
            }

            set
            {
                this.cursorXValueField.Value = value;
            }
        }

        /// <summary>
        /// Exposed only as IEnumerable with no setter, so the lines come from decoding rather than
        /// from callers.
        /// </summary>
        public IEnumerable<LinePart> Lines
        {
            get
            {
                return this.linesField.Value;
            }
        }

        /// <summary>
        /// Writes the summary part before this record's fields, the same order in which the public
        /// constructor reads them.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            this.fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// One line of the record, read field by field from the reader it is given; it holds its
        /// own factory, so its fields encode and compare apart from the message's fields.
        /// </summary>
        public class LinePart
            : IEncodable, IEquatable<LinePart>
        {
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            private readonly Field<string> uselessHeaderField;
            private readonly Field<double?> cursorYValueField;
            private readonly Field<AdmittanceStatus> admittanceStatusField;
            private readonly Field<StimulusEarStatus> stimulusStatusField;
            private readonly Field<int?> onDurationField;
            private readonly Field<Stimulus> activatorStimulusField;
            private readonly Field<int> clickRateField;
            private readonly Field<int> pressureField;
            private readonly Field<int> numberOfTracesField;
            private readonly Field<IntensityUnit> intensityUnitField;
            private readonly Field<List<TracePart>> tracesField;
            private readonly Field<int?> fiftyPercentDecayTimeField;
            /// <summary>
            /// Used as the out target for several slots that have no property; each Create replaces
            /// the reference, so only the last registered slot stays reachable through this field.
            /// </summary>
            private readonly Field<int?> uselessField;

            /// <summary>
            /// Private, so a LinePart only comes into being through the reader constructor, which
            /// fills these fields right after this runs.
            /// </summary>
            private LinePart()
            {
                this.fieldFactory.Create(out this.uselessHeaderField, 2, null, null);
                this.fieldFactory.Create(out this.cursorYValueField, 6, -30.8, 30.8, 0.001);
                this.fieldFactory.Create(out this.admittanceStatusField);
                this.fieldFactory.Create(out this.stimulusStatusField);
                this.fieldFactory.Create(out this.uselessField, 1);
                this.fieldFactory.Create(out this.onDurationField, 5, 1000, 54000);
                this.fieldFactory.Create(out this.uselessField, 5);
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.activatorStimulusField);
                this.fieldFactory.Create(out this.clickRateField, 3, 0, 300);
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.pressureField, 4, -600, 400);
                this.fieldFactory.Create(out this.numberOfTracesField, 1, int.MinValue, 1);
                this.fieldFactory.Create(out this.intensityUnitField);
                // The trace count is registered before this list for the same reason as the
                // message's line count: the lambda is evaluated during decoding, after
                // numberOfTracesField has been filled.
                this.fieldFactory.Create(
                    out this.tracesField,
                    () => this.NumberOfTraces,
                    streamReader => new TracePart(streamReader));

                // This field goes through its own FiftyPercentDecayTimeEncoder instead of a width
                // and range, and it sits after the traces, so it is read only once every trace has
                // been consumed.
                this.fieldFactory.Create(out this.fiftyPercentDecayTimeField, new FiftyPercentDecayTimeEncoder());
                this.fieldFactory.Create(out this.uselessField, 5);
                this.fieldFactory.Create(out this.uselessField, 5);
                this.fieldFactory.Create(out this.uselessField, 5);
            }

            /// <summary>
            /// Decodes every registered field of one line from reader, including its nested traces.
            /// </summary>
            public LinePart(TextReader reader)
                : this()
            {
                this.fieldFactory.Decode(reader);
            }

            private string Identifier
            {
                get
                {
                    return this.uselessHeaderField.Value;
                }

                set
                {
                    this.uselessHeaderField.Value = value;
                }
            }

            public double? CursorYValue
            {
                get
                {
                    return this.cursorYValueField.Value;
                }

                set
                {
                    this.cursorYValueField.Value = value;
                }
            }

            public AdmittanceStatus AdmittanceStatusStatus
            {
                get
                {
                    return this.admittanceStatusField.Value;
                }

                set
                {
                    this.admittanceStatusField.Value = value;
                }
            }

            public StimulusEarStatus StimulusEarStatus
            {
                get
                {
                    return this.stimulusStatusField.Value;
                }

                set
                {
                    this.stimulusStatusField.Value = value;
                }
            }

            public int? OnDuration
            {
                get
                {
                    return this.onDurationField.Value;
                }

                set
                {
                    this.onDurationField.Value = value;
                }
            }

            public Stimulus ActivatorStimulus
            {
                get
                {
                    return this.activatorStimulusField.Value;
                }

                set
                {
                    this.activatorStimulusField.Value = value;
                }
            }

            public int ClickRate
            {
                get
                {
                    return this.clickRateField.Value;
                }

                set
                {
                    this.clickRateField.Value = value;
                }
            }

            public int Pressure
            {
                get
                {
                    return this.pressureField.Value;
                }

                set
                {
                    this.pressureField.Value = value;
                }
            }

            public int NumberOfTraces
            {
                get
                {
                    return this.numberOfTracesField.Value;
                }

                set
                {
                    this.numberOfTracesField.Value = value;
                }
            }

            public IntensityUnit IntensityUnit
            {
                get
                {
                    return this.intensityUnitField.Value;
                }

                set
                {
                    this.intensityUnitField.Value = value;
                }
            }

            public IEnumerable<TracePart> Traces
            {
                get
                {
                    return this.tracesField.Value;
                }
            }

            public int? FiftyPercentDecayTimeField
            {
                get
                {
                    return this.fiftyPercentDecayTimeField.Value;
                }

                set
                {
                    this.fiftyPercentDecayTimeField.Value = value;
                }
            }

            /// <summary>
            /// Writes this line's fields through its own factory, with the traces in the middle,
            /// where they were read from.
            /// </summary>
            public void Encode(TextWriter textWriter)
            {
                this.fieldFactory.Encode(textWriter);
            }

            /// <summary>
            /// A null argument, or one that is not a LinePart, becomes null through the as cast and
            /// so compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return this.Equals(obj as LinePart);
            }

            public override string ToString()
            {
                return this.fieldFactory.ToString();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// The same instance is equal at once; otherwise the result is whatever the two
            /// factories' Equals returns.
            /// </summary>
            public bool Equals(LinePart other)
            {
                if (other == null)
                {
                    return false;
                }

                return this == other || this.fieldFactory.Equals(other.fieldFactory);
            }
        }

        /// <summary>
        /// One trace within a line: an intensity followed by an amplitude, read in that order from
        /// the line's reader.
        /// </summary>
        public class TracePart
            : IEncodable, IEquatable<TracePart>
        {
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            private readonly Field<int> intensityField;
            private readonly Field<double> amplitudeField;

            /// <summary>
            /// Private for the same reason as LinePart's: traces are built only by decoding.
            /// </summary>
            private TracePart()
            {
                this.fieldFactory.Create(out this.intensityField, 3);
                this.fieldFactory.Create(out this.amplitudeField, 6, -30.8, 30.8, 0.001);
            }

            public TracePart(TextReader reader)
                : this()
            {
                this.fieldFactory.Decode(reader);
            }

            public int Intensity
            {
                get
                {
                    return this.intensityField.Value;
                }

                set
                {
                    this.intensityField.Value = value;
                }
            }

            public double Amplitude
            {
                get
                {
                    return this.amplitudeField.Value;
                }

                set
                {
                    this.amplitudeField.Value = value;
                }
            }

            public void Encode(TextWriter textWriter)
            {
                this.fieldFactory.Encode(textWriter);
            }

            public override bool Equals(object obj)
            {
                return this.Equals(obj as TracePart);
            }

            public override string ToString()
            {
                return this.fieldFactory.ToString();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Follows LinePart.Equals: null is unequal, the same instance is equal, and otherwise
            /// the factories decide.
            /// </summary>
            public bool Equals(TracePart other)
            {
                if (other == null)
                {
                    return false;
                }

                return this == other || this.fieldFactory.Equals(other.fieldFactory);
            }
        }
    }
}
