/*
 * Extends a decoded summary record with a fixed set of header fields, a list of line records, and
 * inside each line a list of trace records. Each level keeps a field factory: the constructors
 * register fields on it in a set order, then the same factory decodes them from a reader, encodes
 * them to a writer, and is used for ToString and Equals. The counts NumberOfLines and
 * NumberOfTraces are read through lambdas to size the lists registered after them, so registration
 * order matters. LinePart and TracePart elements are built by those list fields from the same
 * reader as their parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class ArltOutputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Builds a message of the given record type with all fields registered but nothing
        /// decoded; only derived types can call it.
        /// </summary>
        protected ArltOutputMessage(RecordType type)
            : base(type)
        {
            CtorHelper();
        }

        /// <summary>
        /// Copies the already decoded summary part, then reads this record's own fields from
        /// reader, so reader must be at the start of those fields.
        /// </summary>
        public ArltOutputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            // Fields must be registered before Decode runs, otherwise the factory has nothing to
            // read into.
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        private void CtorHelper()
        {
            fieldFactory.Create(out probeToneField);
            // Timebase is bounded to 500 through 2000, and cursor X below to 0 through 1800.
            fieldFactory.Create(out timebaseField, 5, 500, 2000);
            // At most 2 lines; int.MinValue leaves the lower bound open.
            fieldFactory.Create(out numberOfLinesField, 1, int.MinValue, 2);
            fieldFactory.Create(out yAxisScaleField);
            fieldFactory.Create(out cursorXValueField, 5, 0, 1800);

            // The length comes from NumberOfLines, which is registered earlier on this factory; a
            // decoded 2 yields two LinePart elements, each built from the reader.
            fieldFactory.Create(out linesField, () => NumberOfLines, a => new LinePart(a));
        }

        public int Timebase
        {
            get => timebaseField.Value;

            set => timebaseField.Value = value;
        }

        public ProbeTone ProbeTone => probeToneField.Value;

        public int NumberOfLines => numberOfLinesField.Value;

        public YAxisScaleReflex YAxisScale => yAxisScaleField.Value;

        public int? CursorXValue
        {
            get => cursorXValueField.Value;
            set => cursorXValueField.Value = value;
        }

        public IEnumerable<LinePart> Lines => linesField.Value;

        /// <summary>
        /// Writes the summary fields first, then this record's fields, the same order in which the
        /// reading constructor consumed them.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// Appends this record's field values to the summary text.
        /// </summary>
        public override string ToString() => base.ToString() + ", " + fieldFactory?.ToString();

        public class LinePart: IEncodable, IEquatable<LinePart>
        {
            /// <summary>
            /// Registration order here is the line's layout; uselessField is created three times to
            /// occupy three filler positions, and none of them is exposed by a property.
            /// </summary>
            private LinePart()
            {
                fieldFactory.Create(out uselessHeaderField, 2);
                // Same bounds and final argument as TracePart's amplitude, but nullable here.
                fieldFactory.Create(out cursorYValueField, 6, -30.8, 30.8, 0.001);
                fieldFactory.Create(out admittanceStatusField);
                fieldFactory.Create(out stimulusStatusField);
                fieldFactory.Create(out uselessField, 1, int.MinValue, int.MaxValue);
                fieldFactory.Create(out onDurationField, 5, 100, 1800);
                fieldFactory.Create(out uselessField, 5, int.MinValue, int.MaxValue);
                fieldFactory.Create(out numberAveragedField, 2, int.MinValue, int.MaxValue);

                fieldFactory.Create(out activatorStimulusField);

                fieldFactory.Create(out clickRateField, 3, 0, 300);
                fieldFactory.Create(out uselessField, 2, int.MinValue, int.MaxValue);
                fieldFactory.Create(out pressureField, 4, -600, 400);
                // At most one trace per line.
                fieldFactory.Create(out numberOfTracesField, 1, int.MinValue, 1);
                fieldFactory.Create(out intensityUnitField);

                // Sized by NumberOfTraces, registered just above; the four on/off times follow the
                // traces.
                fieldFactory.Create(out tracesField, () => NumberOfTraces, a => new TracePart(a));

                // These four times use OnOffTimeEncoder rather than the default handling for int?
                // fields.
                fieldFactory.Create(out onTime10Field, new OnOffTimeEncoder());
                fieldFactory.Create(out onTime90Field, new OnOffTimeEncoder());
                fieldFactory.Create(out offTime10Field, new OnOffTimeEncoder());
                fieldFactory.Create(out offTime90Field, new OnOffTimeEncoder());
            }

            /// <summary>
            /// Registers every line field first, then decodes them in registration order.
            /// </summary>
            public LinePart(TextReader reader) : this()
            {
                fieldFactory.Decode(reader);
            }

            private readonly Field<string> uselessHeaderField;

            private string Identifier
            {
                get => uselessHeaderField.Value;
                set => uselessHeaderField.Value = value;
            }

            private readonly Field<double?> cursorYValueField;

            public double? CursorYValue
            {
                get => cursorYValueField.Value;
                set => cursorYValueField.Value = value;
            }

            private readonly Field<AdmittanceStatus> admittanceStatusField;

            public AdmittanceStatus AdmittanceStatusStatus
            {
                get => admittanceStatusField.Value;
                set => admittanceStatusField.Value = value;
            }

            private readonly Field<StimulusEarStatus> stimulusStatusField;

            public StimulusEarStatus StimulusEarStatus
            {
                get => stimulusStatusField.Value;
                set => stimulusStatusField.Value = value;
            }

            private readonly Field<int?> onDurationField;

            public int? OnDuration
            {
                get => onDurationField.Value;
                set => onDurationField.Value = value;
            }

            private readonly Field<int> numberAveragedField;

            public int NumberAveraged => numberAveragedField.Value;

            private readonly Field<Stimulus> activatorStimulusField;

            public Stimulus ActivatorStimulus
            {
                get => activatorStimulusField.Value;
                set => activatorStimulusField.Value = value;
            }

            private readonly Field<int> clickRateField;

            public int ClickRate
            {
                get => clickRateField.Value;
                set => clickRateField.Value = value;
            }

            private readonly Field<int> pressureField;

            public int Pressure
            {
                get => pressureField.Value;
                set => pressureField.Value = value;
            }

            private readonly Field<int> numberOfTracesField;

            public int NumberOfTraces
            {
                get => numberOfTracesField.Value;
                set => numberOfTracesField.Value = value;
            }

            private readonly Field<IntensityUnit> intensityUnitField;

            public IntensityUnit IntensityUnit
            {
                get => intensityUnitField.Value;
                set => intensityUnitField.Value = value;
            }

            private readonly Field<List<TracePart>> tracesField;

            public IEnumerable<TracePart> Traces => tracesField.Value;

            private readonly Field<int?> onTime10Field;

            public int? OnTime10
            {
                get => onTime10Field.Value;
                set => onTime10Field.Value = value;
            }

            private readonly Field<int?> onTime90Field;

            public int? OnTime90
            {
                get => onTime90Field.Value;
                set => onTime90Field.Value = value;
            }

            private readonly Field<int?> offTime10Field;

            public int? OffTime10
            {
                get => offTime10Field.Value;
                set => offTime10Field.Value = value;
            }

            private readonly Field<int?> offTime90Field;

            public int? OffTime90
            {
                get => offTime90Field.Value;
                set => offTime90Field.Value = value;
            }

            private readonly Field<int?> uselessField;

            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            /// <summary>
            /// Writes only this line's fields, in registration order, including its traces.
            /// </summary>
            public void Encode(TextWriter textWriter) => fieldFactory.Encode(textWriter);

            /// <summary>
            /// A non-LinePart argument becomes null through the as cast and so compares unequal.
            /// </summary>
            public override bool Equals(object obj) => Equals(obj as LinePart);

            public override string ToString() => fieldFactory.ToString();

            public override int GetHashCode() => base.GetHashCode();

            public bool Equals(LinePart other)
            {
                // Null and same-reference checks settle the result before the field factories are
                // compared.
                if (other == null)
                    return false;
                if (ReferenceEquals(this, other))
                    return true;
                return fieldFactory.Equals(other.fieldFactory);
            }
        }

        /// <summary>
        /// One intensity and amplitude pair inside a line, decoded in that order.
        /// </summary>
        public class TracePart: IEncodable, IEquatable<TracePart>
        {
            private TracePart()
            {
                // Intensity has no effective bounds; amplitude is limited to -30.8 through 30.8.
                fieldFactory.Create(out intensityField, 3, int.MinValue, int.MaxValue);
                fieldFactory.Create(out amplitudeField, 6, -30.8, 30.8, 0.001);
            }

            /// <summary>
            /// Called by the line's traces field for each trace; fields are registered before
            /// decoding.
            /// </summary>
            public TracePart(TextReader reader):this()
            {
                fieldFactory.Decode(reader);
            }

            private readonly Field<int> intensityField;

            public int Intensity
            {
                get => intensityField.Value;
                set => intensityField.Value = value;
            }

            private readonly Field<double> amplitudeField;

            public double Amplitude
            {
                get => amplitudeField.Value;
                set => amplitudeField.Value = value;
            }

            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            public  void Encode(TextWriter textWriter) => fieldFactory.Encode(textWriter);

            public override bool Equals(object obj) => Equals(obj as TracePart);

            public override string ToString() => fieldFactory.ToString();

            public override int GetHashCode() => base.GetHashCode();

            public bool Equals(TracePart other)
            {
                if (other == null)
                    return false;
                if (ReferenceEquals(this, other))
                    return true;
                // Two traces are equal when their field factories compare equal.
                return fieldFactory.Equals(other.fieldFactory);
            }
        }

        /// <summary>
        /// These fields are not readonly because CtorHelper, which is not a constructor, assigns
        /// them through out parameters, and C# allows that for readonly fields only inside
        /// constructors.
        /// </summary>
        private Field<ProbeTone> probeToneField;

        private Field<int> timebaseField;

        private Field<YAxisScaleReflex> yAxisScaleField;

        private Field<int?> cursorXValueField;

        /// <summary>
        /// Must be decoded before linesField, whose count lambda reads it.
        /// </summary>
        private Field<int> numberOfLinesField;

        private Field<List<LinePart>> linesField;

        /// <summary>
        /// Holds only the fields registered in CtorHelper; the summary fields are written by
        /// base.Encode.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
    }
}
