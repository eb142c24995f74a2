/*
 * Models a reflex threshold output record as a summary record followed by a list of lines, each
 * holding its own list of traces. Each level keeps its values in Field objects created by its own
 * TympStarOutputFieldFactory, and decoding, encoding, equality and text output at that level go
 * through that factory. Reading starts from an already decoded SummaryOutputMessage and a
 * TextReader. The constructor creates the fields and then the factory decodes them, and the list
 * fields build LinePart and TracePart objects from the same reader, which repeat the same
 * create-then-decode steps. The list counts come from lambdas over count fields of the same
 * object, so each list's length follows a value held in that object.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    #region Usings

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.Instruments.Legacy.Messages;
    using NLog;
    #endregion

    /// <summary>
    /// The reflex threshold message provided the client
    /// with the possibility to conduct acoustic reflex threshold tests.
    /// </summary>
    public class ReflexThresholdOutputMessage : SummaryOutputMessage
    {
        #region Private Fields

        /// <summary>
        /// The properties below store nothing themselves; each reads and writes Value on one of
        /// these Field objects, so a value set through a property is the value that Field holds
        /// when Encode runs.
        /// </summary>
        private Field<OnOff> autoSequenceField;

        private Field<ProbeTone> probeToneField;

        private Field<int> timebaseField;

        private Field<YAxisScaleReflex> yAxisScaleField;

        private Field<int?> cursorXValueField;

        private Field<int> numberOfLinesField;

        /// <summary>
        /// Filled only while decoding, with one LinePart for each entry the factory reads; its
        /// count comes from NumberOfLines through the lambda in CtorHelper.
        /// </summary>
        private Field<List<LinePart>> linesField;

        /// <summary>
        /// This level's own factory. CtorHelper, the reading constructor and Encode all use this
        /// one instance, and the summary part is written separately through base.Encode.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        #endregion

        /// <summary>
        /// General ctor
        /// </summary>
        /// <param name="type"></param>
        protected ReflexThresholdOutputMessage(RecordType type) : base(type)
        {
            // Creates the fields but decodes nothing, so a derived message built this way starts
            // with the values the factory gives new fields and is filled through the setters.
            this.CtorHelper();
        }

        /// <summary>
        /// Builds the record from a summary part that has already been read and a reader holding
        /// what follows it; the base constructor receives the summary message, and only this
        /// level's fields come from the reader.
        /// </summary>
        public ReflexThresholdOutputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            // CtorHelper must run first, because Decode fills the Field objects it creates and
            // those fields are null before this call.
            this.CtorHelper();
            // Decoding the list field hands this same reader to the LinePart factory method, so
            // the nested lines and their traces are read from the same stream as the fields before
            // them.
            this.fieldFactory.Decode(reader);
        }

        #region Public Properties

        /// <summary>
        /// State of Auto Sequence
        /// </summary>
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

        /// <summary>
        /// Probe Tone
        /// </summary>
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

        /// <summary>
        /// Timebase in ms.
        /// </summary>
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

        /// <summary>
        /// Source of the line count for linesField: the lambda in CtorHelper reads this property at
        /// the moment the factory evaluates it.
        /// </summary>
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

        /// <summary>
        /// YAxisScale: mm³, cm³, ml, mmho, ohm
        /// </summary>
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
        /// Read-only: the list changes only through decoding. Setting NumberOfLines afterwards does
        /// not resize it, since that setter only writes its own field.
        /// </summary>
        public IEnumerable<LinePart> Lines
        {
            get
            {
                return this.linesField.Value;
            }
        }

        /// <summary>
        /// Writes the summary part through the base class first, then this record's own fields, the
        /// same order the reading constructor takes them in: summary already parsed, the rest from
        /// the reader.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            this.fieldFactory.Encode(textWriter);
        }

        #endregion

        /// <summary>
        /// Creates every Field of this level through the factory, in the order listed; both
        /// constructors call it, so both paths end up with the same field set.
        /// </summary>
        private void CtorHelper()
        {
            this.fieldFactory.Create(out this.autoSequenceField, false);
            this.fieldFactory.Create(out this.probeToneField, false);
            this.fieldFactory.Create(out this.timebaseField, 5, 15000, 60000);
            this.fieldFactory.Create(out this.numberOfLinesField, 1, int.MinValue, 2);
            this.fieldFactory.Create(out this.yAxisScaleField, false);
            this.fieldFactory.Create(out this.cursorXValueField, 5, 0, 60000);
            // The count is passed as a lambda, not a value, because at construction NumberOfLines
            // has not been read yet; the lambda returns the current value of numberOfLinesField
            // whenever the factory calls it. For example, once a count of 2 has been decoded, the
            // factory is given 2 as the line count.
            this.fieldFactory.Create(out this.linesField,
                countFunc: () => this.NumberOfLines,
                factoryMethod: (reader) => new LinePart(reader)
            );
        }

        #region Subclasses

        /// <summary>
        /// One line of the reflex record: a flat set of stimulus and threshold settings plus its
        /// own list of TraceParts, handled by its own field factory in the same way as the outer
        /// message.
        /// </summary>
        public class LinePart : IEncodable, IEquatable<LinePart>
        {
            #region Private Fields

            private readonly Field<string> uselessHeaderField;

            private readonly Field<double?> cursorYValueField;

            private readonly Field<AdmittanceStatus> admittanceStatusField;

            private readonly Field<StimulusEarStatus> stimulusStatusField;

            private readonly Field<Execution> timingField;

            private readonly Field<int?> onDurationField;

            private readonly Field<int?> offDurationField;

            private readonly Field<int?> uselessField;

            private readonly Field<OnOff> thresholdSeekField;

            private readonly Field<double?> minimumChangeField;

            private readonly Field<int?> startHearingLevelField;

            private readonly Field<int?> stopHearingLevelField;

            private readonly Field<Stimulus> activatorStimulusField;

            private readonly Field<int> clickRateField;

            private readonly Field<int> pressureField;

            private readonly Field<int> numberOfTracesField;

            private readonly Field<IntensityUnit> intensityUnitField;

            /// <summary>
            /// Filled while decoding with one TracePart for each entry read; its count comes from
            /// NumberOfTraces through the lambda in the constructor.
            /// </summary>
            private readonly Field<List<TracePart>> tracesField;

            private readonly Field<int?> traceMarkField;

            private readonly Field<TraceType> traceTypeField;

            /// <summary>
            /// Separate from the outer message's factory, so encoding, comparing and printing a
            /// LinePart use only the fields created in this class's constructor.
            /// </summary>
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            #endregion

            #region Ctor

            /// <summary>
            /// Private, so outside code can only make a LinePart through the reading constructor,
            /// which chains here to create the fields before decoding.
            /// </summary>
            private LinePart()
            {
                this.fieldFactory.Create(out this.uselessHeaderField, 2);

                this.fieldFactory.Create(out this.cursorYValueField, 6, -30.8, 30.8, 0.001);
                this.fieldFactory.Create(out this.admittanceStatusField, false);
                this.fieldFactory.Create(out this.stimulusStatusField, false);
                this.fieldFactory.Create(out this.timingField, false);
                this.fieldFactory.Create(out this.onDurationField, 5, 1000, 54000);
                this.fieldFactory.Create(out this.offDurationField, 5, 0, 52000);
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.thresholdSeekField, false);
                this.fieldFactory.Create(out this.minimumChangeField, 3, 0.02, 0.8, 0.01);
                this.fieldFactory.Create(out this.startHearingLevelField, 3, 35, 120);
                this.fieldFactory.Create(out this.stopHearingLevelField, 3, 35, 110);
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.activatorStimulusField, false);
                this.fieldFactory.Create(out this.clickRateField, 3, 0, 300);
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.pressureField, 4, -600, 400);
                this.fieldFactory.Create(out this.numberOfTracesField, 1, int.MinValue, 7);
                this.fieldFactory.Create(out this.intensityUnitField, false);
                // As with the outer lines list, the count is read lazily from numberOfTracesField,
                // which is created earlier in this constructor, and each trace is built from the
                // reader the factory passes in.
                this.fieldFactory.Create(out this.tracesField,
                    countFunc: () => this.NumberOfTraces,
                    factoryMethod: (reader) => new TracePart(reader)
                );
                this.fieldFactory.Create(out this.uselessField, 2);
                this.fieldFactory.Create(out this.traceMarkField, 2);
                this.fieldFactory.Create(out this.traceTypeField, false);
                this.fieldFactory.Create(out this.uselessField, 2);
            }

            public LinePart(TextReader reader)
                : this()
            {
                // The private constructor has already run through this(), so every field exists
                // when Decode reads values from the reader handed in by the outer list field.
                this.fieldFactory.Decode(reader);
            }

            #endregion

            #region Public Properties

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

            /// <summary>
            /// Timing of the reflex.
            /// MANUAL: if the reflex is MANUAL.
            /// AUTO: the reflex is AUTOMATIC and Threshold seek is not required.
            /// THRESHOLD ONLY: the reflex is AUTOMATIC, Threshold Seek is required and the trace output is not required.While this(the previous condition)
            /// is not met, then TRACE ONLY will be displayed in the Timing field and the Threshold Seek is not be required.When this condition is met then
            /// the timing field will be blank and the Threshold Seek May be required if it is turned on.
            /// TRAC E+THRESHOLD: the reflex is AUTOMATIC, threshold seek is required and the trace output is required.
            /// </summary>
            public Execution Timing
            {
                get
                {
                    return this.timingField.Value;
                }
                set
                {
                    this.timingField.Value = value;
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

            public int? OffDuration
            {
                get
                {
                    return this.offDurationField.Value;
                }
                set
                {
                    this.offDurationField.Value = value;
                }
            }

            public OnOff ThresholdSeek
            {
                get
                {
                    return this.thresholdSeekField.Value;
                }
                set
                {
                    this.thresholdSeekField.Value = value;
                }
            }

            public double? MinimumChange
            {
                get
                {
                    return this.minimumChangeField.Value;
                }
                set
                {
                    this.minimumChangeField.Value = value;
                }
            }

            public int? StartHearingLevel
            {
                get
                {
                    return this.startHearingLevelField.Value;
                }
                set
                {
                    this.startHearingLevelField.Value = value;
                }
            }

            public int? StopHearingLevel
            {
                get
                {
                    return this.stopHearingLevelField.Value;
                }
                set
                {
                    this.stopHearingLevelField.Value = value;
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

            /// <summary>
            /// Returns the pressure.
            /// </summary>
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

            /// <summary>
            /// Source of the trace count for tracesField: the lambda in the constructor reads this
            /// property at the moment the factory evaluates it.
            /// </summary>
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

            /// <summary>
            /// Read-only, like Lines on the outer message. Setting NumberOfTraces later leaves this
            /// list as it is.
            /// </summary>
            public IEnumerable<TracePart> Traces
            {
                get
                {
                    return this.tracesField.Value;
                }
            }

            public int? TraceMark
            {
                get
                {
                    return this.traceMarkField.Value;
                }
                set
                {
                    this.traceMarkField.Value = value;
                }
            }
            public TraceType TraceType
            {
                get
                {
                    return this.traceTypeField.Value;
                }
                set
                {
                    this.traceTypeField.Value = value;
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Writes this line's fields through its factory. The traces list is one of those
            /// fields, so nested traces are written along with the line.
            /// </summary>
            public void Encode(TextWriter textWriter)
            {
                this.fieldFactory.Encode(textWriter);
            }

            /// <summary>
            /// obj as LinePart yields null for a null argument or any other type, and the typed
            /// Equals then returns false. A LinePart argument goes on to the factory comparison.
            /// </summary>
            public override bool Equals(Object obj)
            {
                return this.Equals(obj as LinePart);
            }

            /// <summary>
            /// The text comes entirely from the factory that holds this line's fields.
            /// </summary>
            public override string ToString()
            {
                return this.fieldFactory.ToString();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion

            public bool Equals(LinePart other)
            {
                if (other == null)
                {
                    return false;
                }

                // The same instance counts as equal without comparing fields. Otherwise the result
                // is whatever the two factories report when compared, and each factory holds the
                // field set built in its own constructor.
                return ReferenceEquals(this, other) || this.fieldFactory.Equals(other.fieldFactory);
            }
        }

        /// <summary>
        /// One point of a trace, made of an intensity and an amplitude. It is read, written and
        /// compared through its own factory, in the same way as LinePart.
        /// </summary>
        public class TracePart : IEncodable, IEquatable<TracePart>
        {
            #region Private Fields

            private readonly Field<int> intensityField;
            private readonly Field<double> amplitudeField;

            /// <summary>
            /// Holds only the two fields of this point, so Encode, ToString and Equals on a
            /// TracePart cover just intensity and amplitude.
            /// </summary>
            private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

            #endregion

            #region Ctor

            /// <summary>
            /// Private, so a TracePart is only made through the reading constructor, which chains
            /// here to create both fields before decoding.
            /// </summary>
            private TracePart()
            {
                this.fieldFactory.Create(out this.intensityField, 3, int.MinValue, int.MaxValue);
                this.fieldFactory.Create(out this.amplitudeField, 6, -30.8, 30.8, 0.001);
            }

            public TracePart(TextReader reader)
                : this()
            {
                // Both fields already exist through this(), so Decode fills intensity and
                // amplitude from the reader that the LinePart traces field passes in.
                this.fieldFactory.Decode(reader);
            }

            #endregion

            #region Public Properties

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
                    return amplitudeField.Value;
                }
                set
                {
                    this.amplitudeField.Value = value;
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Writes this point's two fields; LinePart's traces field holds these objects, so they
            /// are written when a line is encoded.
            /// </summary>
            public void Encode(TextWriter textWriter)
            {
                this.fieldFactory.Encode(textWriter);
            }

            /// <summary>
            /// As in LinePart, a null argument or one of another type becomes null here, and the
            /// typed Equals returns false for it.
            /// </summary>
            public override bool Equals(Object obj)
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

            #endregion

            public bool Equals(TracePart other)
            {
                if (other == null)
                {
                    return false;
                }

                // The same instance counts as equal at once; otherwise two points are equal when
                // their factories compare equal.
                return ReferenceEquals(this, other) || this.fieldFactory.Equals(other.fieldFactory);
            }
        }

        #endregion
    }
}
