/*
 * Defines a closed set of four audiogram table test kinds, each reusing the moniker and display
 * text of a MeasurementType. Any of them can be converted back to that MeasurementType through a
 * fixed lookup table, and HearingLevel is the default value.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	using System;
	using System.Collections.Generic;
	using GaldaLin.GaldaLin.Domain.Model;
	using IxtadorCore.Framework;
	using IxtadorCore.Util;

	public class AudiogramTableTests : Enumeration<AudiogramTableTests>
	{
		/// <summary>
		/// These four must stay declared above the lists below. Static initializers run in text
		/// order, so a list placed earlier would capture null entries.
		/// </summary>
		public static readonly AudiogramTableTests HearingLevel = new AudiogramTableTests(MeasurementType.HearingLevel.Moniker, MeasurementType.HearingLevel.LinguaFranca );

		public static readonly AudiogramTableTests MostComfortableLevel = new AudiogramTableTests(MeasurementType.MostComfortableLevel.Moniker, MeasurementType.MostComfortableLevel.LinguaFranca );

		public static readonly AudiogramTableTests UncomfortableLevel = new AudiogramTableTests(MeasurementType.UncomfortableLevel.Moniker, MeasurementType.UncomfortableLevel.LinguaFranca );

		public static readonly AudiogramTableTests Tinnitus = new AudiogramTableTests(MeasurementType.Tinnitus.Moniker, MeasurementType.Tinnitus.LinguaFranca );

		/// <summary>
		/// List of Tuples (TestMeasureType, String Name)
		/// </summary>
		public static readonly List<Tuple<AudiogramTableTests, string>> AudiogramTableTestsTuples = new List<Tuple<AudiogramTableTests, string>>
																									{
																										new Tuple<AudiogramTableTests, string>( HearingLevel, HearingLevel.Moniker ),
																										new Tuple<AudiogramTableTests, string>( MostComfortableLevel, MostComfortableLevel.Moniker ),
																										new Tuple<AudiogramTableTests, string>( UncomfortableLevel, UncomfortableLevel.Moniker ),
																										new Tuple<AudiogramTableTests, string>( Tinnitus, Tinnitus.Moniker )
																									};

		/// <summary>
		/// The mapping for TestMeasureTypes to IxtadorAudiometrty.Domain.Model.MeasurementTypes
		/// </summary>
		private static readonly Mapper<AudiogramTableTests, MeasurementType> testTypeMapper = new Mapper<AudiogramTableTests, MeasurementType>(new List<Tuple<AudiogramTableTests, MeasurementType>>
																																				  	{
																																						new Tuple<AudiogramTableTests, MeasurementType>( HearingLevel, MeasurementType.HearingLevel ),
																																						new Tuple<AudiogramTableTests, MeasurementType>( MostComfortableLevel, MeasurementType.MostComfortableLevel ),
																																						new Tuple<AudiogramTableTests, MeasurementType>( UncomfortableLevel, MeasurementType.UncomfortableLevel ),
																																						new Tuple<AudiogramTableTests, MeasurementType>( Tinnitus, MeasurementType.Tinnitus )
																																					  });

		/// <summary>
		/// Runs after all static field initializers, so HearingLevel already exists when it becomes
		/// DefaultValue.
		/// </summary>
		static AudiogramTableTests()
		{
			DefaultValue = HearingLevel;
		}

		/// <summary>
		/// Being private, this constructor limits instances to the four static fields above.
		/// </summary>
		private AudiogramTableTests( string moniker, string linguaFranca ) : base( moniker, linguaFranca )
		{
		}

		/// <summary>
		/// Converts this test to its audiometry measurement type
		/// </summary>
		public MeasurementType ToMeasurementType()
		{
			// Turns the moniker back into a value through Convert, then looks the result up in
			// testTypeMapper. The table pairs each value with the MeasurementType it was built
			// from, so Tinnitus maps to MeasurementType.Tinnitus.
			return testTypeMapper.Lookup( Convert(Moniker) );
		}
	}
}
