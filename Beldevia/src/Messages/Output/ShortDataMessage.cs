/*
 * Builds one outgoing message record whose values are held in typed Field objects, all created
 * through a single Ixtador61OutputFieldFactory instance. The constructor creates each field from
 * either an encoder plus a constraint and default taken from static tables in this class, or from
 * fixed filler strings or numeric arguments. Public properties read and write each field's Value.
 * Nested OneCharEncoder subclasses pair each allowed domain value with one character, and every
 * encoder-backed field takes its default from that encoder's DomainValues.First() and its
 * MustEqualOneOf constraint from the same DomainValues. Encode writes the base message part and
 * then hands the same writer to the factory.
 */
#region using

using System.IO;
using System.Linq;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
	public class ShortDataMessage : Message
	{
		/// <summary>
		/// Every field below is created through this one instance, and Encode later calls it. Each
		/// Create call passes a readonly field as an out argument, which C# allows only inside a
		/// constructor, so fields cannot be added or re-created after construction.
		/// </summary>
		private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

		/// <summary>
		/// Channel settings come in matched pairs. Channel 1 and channel 2 use the same encoder,
		/// constraint and numeric arguments, so a change to one channel's setup should be mirrored
		/// on the other.
		/// </summary>
		private readonly Field<Stimulus> channel1StimulusField;
		private readonly Field<double> channel1HearingLevelField;
		private readonly Field<OnOff> channel1InterruptField;

		private readonly Field<Stimulus> channel2StimulusField;
		private readonly Field<double> channel2HearingLevelField;
		private readonly Field<OnOff> channel2InterruptField;

		private readonly Field<TestType> testTypeField;
		/// <summary>
		/// zero0Field, zero1Field and zero2Field hold fixed filler text rather than settings. They
		/// have no public property, and their MustEqual constraints accept only the fixed value.
		/// </summary>
		private readonly Field<string> zero0Field;
		private readonly Field<Decibel> sisiField;
		private readonly Field<Timing> timingField;
		private readonly Field<string> zero1Field;
		private readonly Field<ChannelAssignments<Transducer>> transducerTypeField;
		private readonly Field<ChannelAssignments<Routing>> outputRoutingField;
		private readonly Field<SubjectResponse> subjectResponseField;
		private readonly Field<OnOff> fmField;
		private readonly Field<OnOff> interlockField;
		private readonly Field<OnOff> trackingField;
		private readonly Field<string> zero2Field;
		private readonly Field<Decibel> hearingLevelStepSizeField;
		private readonly Field<int> frequencyDisplayField;
		private readonly Field<int> timerValueField;
		private readonly Field<int> scorerNumberCorrectField;
		private readonly Field<int> scorerTotalField;
		/// <summary>
		/// The number passed beside each filler value in the constructor (1 or 2) equals its
		/// character count: "0" has one character and "00" has two.
		/// </summary>
		private const string Zero0FixedValue = "0";
		private const string Zero00FixedValue = "00";
		private const int RecordTypeValue = 5;

		public ShortDataMessage() : base(RecordTypeValue)
		{
			// The Create calls run in a sequence unlike the field declarations: test type first,
			// channel 1 stimulus second, hearing levels near the end. Encode only hands the writer
			// to the factory, so keep this sequence unless it is known not to affect the written
			// layout.
			fieldFactory.Create(out testTypeField, TestTypeEncoder.Instance, TestTypeConstraint, TestTypeDefaultValue);
			fieldFactory.Create(out channel1StimulusField, StimulusEncoder.Instance, StimulusConstraint, StimulusDefaultValue);
			// zero0Field uses Zero0Constraint, and zero1Field and zero2Field both use
			// Zero00Constraint. Each constraint is built from the same constant that is passed
			// here as the value.
			fieldFactory.Create(out zero0Field, 1, Zero0FixedValue, Zero0Constraint);
			fieldFactory.Create(out sisiField, SisiEncoder.Instance, SisiConstraint, SisiDefaultValue);
			fieldFactory.Create(out timingField, TimingEncoder.Instance, TimingConstraint, TimingDefaultValue);
			fieldFactory.Create(out zero1Field, 2, Zero00FixedValue, Zero00Constraint);
			fieldFactory.Create(out channel2StimulusField, StimulusEncoder.Instance, StimulusConstraint, StimulusDefaultValue);
			fieldFactory.Create(out transducerTypeField, TransducerAssignmentEncoder.Instance, TransducerAssignmentConstraint, TransducerAssignmentDefaultValue);
			fieldFactory.Create(out outputRoutingField, OutputRoutingAssignmentEncoder.Instance, OutputRoutingAssignmentConstraint, OutputRoutingAssignmentDefaultValue);
			fieldFactory.Create(out subjectResponseField, SubjectResponseEncoder.Instance, SubjectResponseConstraint, SubjectResponseDefaultValue);
			// fm, interlock, tracking and both interrupt fields use the same overload with the
			// same arguments, true and OnOff.Off.
			fieldFactory.Create(out fmField, true, OnOff.Off);
			fieldFactory.Create(out interlockField, true, OnOff.Off);
			fieldFactory.Create(out trackingField, true, OnOff.Off);
			fieldFactory.Create(out zero2Field, 2, Zero00FixedValue, Zero00Constraint);
			fieldFactory.Create(out hearingLevelStepSizeField, StepSizeEncoder.Instance, HearingLevelStepSizeConstraint, HearingLevelStepSizeDefaultValue);
			// The hearing levels are stored as plain doubles with -20.0, 100.0 and 0.1 passed to
			// Create. The Decibel form exists only in the Channel1HearingLevel and
			// Channe21HearingLevel properties.
			fieldFactory.Create(out channel1HearingLevelField, 4, -20.0, 100.0, 0.1);
			fieldFactory.Create(out channel1InterruptField, true, OnOff.Off);
			fieldFactory.Create(out channel2HearingLevelField, 4, -20.0, 100.0, 0.1);
			fieldFactory.Create(out channel2InterruptField, true, OnOff.Off);
			fieldFactory.Create(out frequencyDisplayField, 5, 125, 20000);
			fieldFactory.Create(out timerValueField, 5, 0, 12000);
			fieldFactory.Create(out scorerNumberCorrectField, 3, 0, 100);
			fieldFactory.Create(out scorerTotalField, 3, 0, 100);
		}

		public Stimulus Channel1Stimulus
		{
			get { return channel1StimulusField.Value; }
			set { channel1StimulusField.Value = value; }
		}

		public Decibel Sisi
		{
			get { return sisiField.Value; }
			set { sisiField.Value = value; }
		}

		public Timing Timing
		{
			get { return timingField.Value; }
			set { timingField.Value = value; }
		}

		public Stimulus Channel2Stimulus
		{
			get { return channel2StimulusField.Value; }
			set { channel2StimulusField.Value = value; }
		}

		public ChannelAssignments<Transducer> TransducerType
		{
			get { return transducerTypeField.Value; }
			set { transducerTypeField.Value = value; }
		}

		public ChannelAssignments<Routing> OutputRouting
		{
			get { return outputRoutingField.Value; }
			set { outputRoutingField.Value = value; }
		}

		public SubjectResponse SubjectResponse
		{
			get { return subjectResponseField.Value; }
			set { subjectResponseField.Value = value; }
		}

		public OnOff Fm
		{
			get { return fmField.Value; }
			set { fmField.Value = value; }
		}

		public OnOff Interlock
		{
			get { return interlockField.Value; }
			set { interlockField.Value = value; }
		}

		public OnOff Tracking
		{
			get { return trackingField.Value; }
			set { trackingField.Value = value; }
		}

		public Decibel HearingLevelStepSize
		{
			get { return hearingLevelStepSizeField.Value; }
			set { hearingLevelStepSizeField.Value = value; }
		}

		public Decibel Channel1HearingLevel
		{
			// A new Decibel is built from the stored double on every read.
			get { return new Decibel(channel1HearingLevelField.Value); }
			// Assigning a Decibel to a Field<double> compiles only through an implicit conversion
			// from Decibel to double, which Decibel itself must supply.
			set { channel1HearingLevelField.Value = new Decibel(value); }
		}

		public OnOff Channel1Interrupt
		{
			get { return channel1InterruptField.Value; }
			set { channel1InterruptField.Value = value; }
		}

		/// <summary>
		/// Same conversion pattern as Channel1HearingLevel, applied to channel2HearingLevelField.
		/// </summary>
		public Decibel Channe21HearingLevel
		{
			get { return new Decibel(channel2HearingLevelField.Value); }
			set { channel2HearingLevelField.Value = new Decibel(value); }
		}

		public OnOff Channel2Interrupt
		{
			get { return channel2InterruptField.Value; }
			set { channel2InterruptField.Value = value; }
		}

		public int FrequencyDisplay
		{
			get { return frequencyDisplayField.Value; }
			set { frequencyDisplayField.Value = value; }
		}

		public int TimerValue
		{
			get { return timerValueField.Value; }
			set { timerValueField.Value = value; }
		}

		public int ScorerNumberCorrect
		{
			get { return scorerNumberCorrectField.Value; }
			set { scorerNumberCorrectField.Value = value; }
		}

		public int ScorerTotal
		{
			get { return scorerTotalField.Value; }
			set { scorerTotalField.Value = value; }
		}

		/// <summary>
		/// The default and the constraint both come from SisiEncoder.DomainValues, so a value added
		/// to the encoder becomes acceptable for sisiField without changes here. LINQ's First
		/// throws InvalidOperationException if that sequence is empty.
		/// </summary>
		private static readonly Decibel SisiDefaultValue = SisiEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<Decibel> SisiConstraint = new MustEqualOneOf<Decibel>(SisiEncoder.Instance.DomainValues);

		/// <summary>
		/// Holds one value per channel so that a single encoder character can stand for both
		/// channels at once. Both setters are private and only the constructor assigns them, so an
		/// instance never changes after creation.
		/// </summary>
		public sealed class ChannelAssignments<TValue> : System.IEquatable<ChannelAssignments<TValue>>
		{
			public ChannelAssignments(TValue channel1, TValue channel2)
			{
				Channel1 = channel1;
				Channel2 = channel2;
			}

			public TValue Channel1 { get; private set; }

			public TValue Channel2 { get; private set; }

			/// <summary>
			/// Any object that is not a ChannelAssignments&lt;TValue&gt; becomes null through the
			/// as cast, and the typed Equals then returns false.
			/// </summary>
			public override bool Equals(object obj)
			{
				return Equals(obj as ChannelAssignments<TValue>);
			}

			/// <summary>
			/// Built from the same two values that Equals compares.
			/// </summary>
			public override int GetHashCode()
			{
				return ObjectUtil.CalculateHashCode(Channel1, Channel2);
			}

			public bool Equals(ChannelAssignments<TValue> other)
			{
				// The two-argument Equals here resolves to the static object.Equals, which handles
				// null channel values. For example, a newly built (Transducer.Bone,
				// Transducer.Phone) pair equals the '4' entry of TransducerAssignmentEncoder even
				// though it is a separate instance.
				return other != null && Equals(other.Channel1, Channel1) && Equals(other.Channel2, Channel2);
			}
		}

		public sealed class SisiEncoder : OneCharEncoder<Decibel>
		{
			private SisiEncoder()
			{
				// '0' is paired with null rather than a Decibel, while '2', '3' and '5' carry 1, 2
				// and 5.
				Add('0', null);
				Add('2', new Decibel(1));
				Add('3', new Decibel(2));
				Add('5', new Decibel(5));
			}
			/// <summary>
			/// Created once; the private constructor is unreachable from outside this nested class,
			/// so this stays the only SisiEncoder.
			/// </summary>
			public static readonly SisiEncoder Instance = new SisiEncoder();
		}

		/// <summary>
		/// These statics read TestTypeEncoder.Instance and are initialized before the constructor
		/// reads them, as with every static field that the constructor uses.
		/// </summary>
		private static readonly TestType TestTypeDefaultValue = TestTypeEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<TestType> TestTypeConstraint = new MustEqualOneOf<TestType>(TestTypeEncoder.Instance.DomainValues);
		public sealed class TestTypeEncoder : OneCharEncoder<TestType>
		{
			private TestTypeEncoder()
			{
				Add('0', TestType.PureToneLowFrequency);
				Add('1', TestType.Speech);
				Add('2', TestType.Sisi);
				Add('3', TestType.Alternate);
			}
			public static readonly TestTypeEncoder Instance = new TestTypeEncoder();
		}

		private static readonly Stimulus StimulusDefaultValue = StimulusEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<Stimulus> StimulusConstraint = new MustEqualOneOf<Stimulus>(StimulusEncoder.Instance.DomainValues);
		/// <summary>
		/// The two channel stimulus fields share this encoder. Characters run '1' to '7', and there
		/// is no '0' entry. Its constructor is public, so further instances can be built besides
		/// Instance.
		/// </summary>
		public sealed class StimulusEncoder : OneCharEncoder<Stimulus>
		{
			public StimulusEncoder()
			{
				Add('1', Stimulus.Tone);
				Add('2', Stimulus.NarrowbandNoise);
				Add('3', Stimulus.WhiteNoise);
				Add('4', Stimulus.SpeechNoise);
				Add('5', Stimulus.Mic);
				Add('6', Stimulus.ExtA);
				Add('7', Stimulus.ExtB);
			}
			public static readonly StimulusEncoder Instance = new StimulusEncoder();
		}

		private static readonly Timing TimingDefaultValue = TimingEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<Timing> TimingConstraint = new MustEqualOneOf<Timing>(TimingEncoder.Instance.DomainValues);
		/// <summary>
		/// Only '0' and '2' are registered, so Steady and Pulsed are the only values in this
		/// encoder's table.
		/// </summary>
		public sealed class TimingEncoder : OneCharEncoder<Timing>
		{
			private TimingEncoder()
			{
				Add('0', Timing.Steady);
				Add('2', Timing.Pulsed);
			}
			public static readonly TimingEncoder Instance = new TimingEncoder();
		}

		private static readonly IConstraint<string> Zero0Constraint = new MustEqual<string>(Zero0FixedValue);
		private static readonly ChannelAssignments<Transducer> TransducerAssignmentDefaultValue = TransducerAssignmentEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<ChannelAssignments<Transducer>> TransducerAssignmentConstraint = new MustEqualOneOf<ChannelAssignments<Transducer>>(TransducerAssignmentEncoder.Instance.DomainValues);
		/// <summary>
		/// Each character from '1' to '9' and from 'A' to 'G' names one ordered (channel 1, channel
		/// 2) pair. All 16 ordered pairs of Bone, Speaker, Phone and Insert appear exactly once,
		/// and order matters: '4' is (Bone, Phone) while 'A' is (Phone, Bone).
		/// </summary>
		public sealed class TransducerAssignmentEncoder : OneCharEncoder<ChannelAssignments<Transducer>>
		{
			private TransducerAssignmentEncoder()
			{
				Add('1', new ChannelAssignments<Transducer>(Transducer.Bone, Transducer.Bone));
				Add('2', new ChannelAssignments<Transducer>(Transducer.Speaker, Transducer.Speaker));
				Add('3', new ChannelAssignments<Transducer>(Transducer.Speaker, Transducer.Phone));
				Add('4', new ChannelAssignments<Transducer>(Transducer.Bone, Transducer.Phone));
				Add('5', new ChannelAssignments<Transducer>(Transducer.Phone, Transducer.Phone));
				Add('6', new ChannelAssignments<Transducer>(Transducer.Bone, Transducer.Speaker));
				Add('7', new ChannelAssignments<Transducer>(Transducer.Bone, Transducer.Insert));
				Add('8', new ChannelAssignments<Transducer>(Transducer.Speaker, Transducer.Bone));
				Add('9', new ChannelAssignments<Transducer>(Transducer.Speaker, Transducer.Insert));
				Add('A', new ChannelAssignments<Transducer>(Transducer.Phone, Transducer.Bone));
				Add('B', new ChannelAssignments<Transducer>(Transducer.Phone, Transducer.Speaker));
				Add('C', new ChannelAssignments<Transducer>(Transducer.Phone, Transducer.Insert));
				Add('D', new ChannelAssignments<Transducer>(Transducer.Insert, Transducer.Bone));
				Add('E', new ChannelAssignments<Transducer>(Transducer.Insert, Transducer.Speaker));
				Add('F', new ChannelAssignments<Transducer>(Transducer.Insert, Transducer.Phone));
				Add('G', new ChannelAssignments<Transducer>(Transducer.Insert, Transducer.Insert));
			}
			public static readonly TransducerAssignmentEncoder Instance = new TransducerAssignmentEncoder();
		}

		private static readonly ChannelAssignments<Routing> OutputRoutingAssignmentDefaultValue = OutputRoutingAssignmentEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<ChannelAssignments<Routing>> OutputRoutingAssignmentConstraint = new MustEqualOneOf<ChannelAssignments<Routing>>(OutputRoutingAssignmentEncoder.Instance.DomainValues);
		/// <summary>
		/// Fourteen routing pairs sit under '0' to '9' and 'A' to 'D', ordered as (channel 1,
		/// channel 2). For example, '1' is (Left, Right), '2' is (Right, Left), and 'C' routes
		/// channel 1 Left with channel 2 None.
		/// </summary>
		public sealed class OutputRoutingAssignmentEncoder : OneCharEncoder<ChannelAssignments<Routing>>
		{
			private OutputRoutingAssignmentEncoder()
			{
				Add('0', new ChannelAssignments<Routing>(Routing.None, Routing.None));
				Add('1', new ChannelAssignments<Routing>(Routing.Left, Routing.Right));
				Add('2', new ChannelAssignments<Routing>(Routing.Right, Routing.Left));
				Add('3', new ChannelAssignments<Routing>(Routing.Left, Routing.Left));
				Add('4', new ChannelAssignments<Routing>(Routing.Right, Routing.Right));
				Add('5', new ChannelAssignments<Routing>(Routing.BothLeftAndRight, Routing.BothLeftAndRight));
				Add('6', new ChannelAssignments<Routing>(Routing.Left, Routing.BothLeftAndRight));
				Add('7', new ChannelAssignments<Routing>(Routing.Right, Routing.BothLeftAndRight));
				Add('8', new ChannelAssignments<Routing>(Routing.BothLeftAndRight, Routing.Left));
				Add('9', new ChannelAssignments<Routing>(Routing.BothLeftAndRight, Routing.Right));
				Add('A', new ChannelAssignments<Routing>(Routing.None, Routing.Left));
				Add('B', new ChannelAssignments<Routing>(Routing.None, Routing.Right));
				Add('C', new ChannelAssignments<Routing>(Routing.Left, Routing.None));
				Add('D', new ChannelAssignments<Routing>(Routing.Right, Routing.None));
			}
			public static readonly OutputRoutingAssignmentEncoder Instance = new OutputRoutingAssignmentEncoder();
		}

		private static readonly SubjectResponse SubjectResponseDefaultValue = SubjectResponseEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<SubjectResponse> SubjectResponseConstraint = new MustEqualOneOf<SubjectResponse>(SubjectResponseEncoder.Instance.DomainValues);
		/// <summary>
		/// Two-state table: SubjectResponse.Released is paired with '0' and Pressed with '1'.
		/// </summary>
		public sealed class SubjectResponseEncoder : OneCharEncoder<SubjectResponse>
		{
			private SubjectResponseEncoder()
			{
				Add('0', SubjectResponse.Released);
				Add('1', SubjectResponse.Pressed);
			}
			public static readonly SubjectResponseEncoder Instance = new SubjectResponseEncoder();
		}

		/// <summary>
		/// Private, unlike the other encoders, so it is reachable only inside ShortDataMessage. The
		/// characters do not follow the values: a step of 2 is paired with '4', and a step of 5
		/// with '3'.
		/// </summary>
		private class StepSizeEncoder : OneCharEncoder<Decibel>
		{
			private StepSizeEncoder()
			{
				Add('1', new Decibel(1));
				Add('4', new Decibel(2));
				Add('3', new Decibel(5));
			}
			public static readonly StepSizeEncoder Instance = new StepSizeEncoder();
		}
		/// <summary>
		/// Declared after StepSizeEncoder, but it is initialized before the constructor reads it,
		/// like the other statics here.
		/// </summary>
		private static readonly Decibel HearingLevelStepSizeDefaultValue = StepSizeEncoder.Instance.DomainValues.First();
		private static readonly IConstraint<Decibel> HearingLevelStepSizeConstraint = new MustEqualOneOf<Decibel>(StepSizeEncoder.Instance.DomainValues);

		/// <summary>
		/// Accepts only "00"; zero1Field and zero2Field share it.
		/// </summary>
		private static readonly IConstraint<string> Zero00Constraint = new MustEqual<string>(Zero00FixedValue);


		/// <summary>
		/// Calls base.Encode first and then fieldFactory.Encode on the same writer, so anything the
		/// base class writes comes before anything the factory writes. Swapping the two calls would
		/// reverse that order.
		/// </summary>
		public override void Encode(TextWriter textWriter)
		{
			base.Encode(textWriter);
			fieldFactory.Encode(textWriter);
		}
	}
}
