/*
 * Maps bone vibrator placements to two-character codes and registers that mapping, together with
 * the measurement encoder, in an encoder factory keyed by value type. One shared factory is
 * reached through a nested holder class.
 */
namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders
{
	using ValbeLia.GaldaLin.Domain.Model;
	using ValbeLia.IxtadorCore.Domain.Communication;
	using ValbeLia.Instruments.Legacy.Messages;
	using ValbeLia.Instruments.Legacy.Messages.Encoders;
	using ValbeLia.Instruments.Legacy.Messages.Output;

	public sealed class BoneVibratorEncoder : FixedStringEncoder<BoneVibrator>
	{
		#region Constructors (1)

		/// <summary>
		/// The constructor is private, so the static Instance is the only encoder of this kind.
		/// Each code is two characters, as is the width passed to the base; for example, Mastoid is
		/// written as " 1" with a leading space.
		/// </summary>
		private BoneVibratorEncoder() : base(2)
		{
			this.Add(" 0", BoneVibrator.Forehead);
			this.Add(" 1", BoneVibrator.Mastoid);
		}

		#endregion

		#region Fields (1)

		public static readonly BoneVibratorEncoder Instance = new BoneVibratorEncoder();

		#endregion
	}

	public class Ixtador61OutputEncoderFactory : EncoderFactory
	{
		#region Constructors (1)

		public Ixtador61OutputEncoderFactory()
		{
			// Each Add is tied to its generic type argument, so measurement values and bone
			// vibrator values each have their own encoder.
			this.Add<Measurement>(MeasurementEncoder.Instance);
			this.Add<BoneVibrator>(BoneVibratorEncoder.Instance);
		}

		#endregion

		#region Properties (1)

		public static Ixtador61OutputEncoderFactory Instance
		{
			get
			{
				return SingletonHelper.instance;
			}
		}

		#endregion

		#region Classes (1)

		private sealed class SingletonHelper
		{
			#region Constructors (1)

			public SingletonHelper()
			{
			}

			#endregion

			#region Fields (1)

			/// <summary>
			/// The factory sits in a nested class so that it is built when this helper's static
			/// field is needed, rather than with the outer type. Instance then returns the same
			/// object on every read, although the public constructor still allows other instances.
			/// </summary>
			internal static readonly Ixtador61OutputEncoderFactory instance = new Ixtador61OutputEncoderFactory();

			#endregion
		}

		#endregion
	}
}
