/*
 * Classifies speech test types: only WRS and SRS define a curve or count as score-percent tests.
 * Both methods answer the same for every listed type and throw ArgumentException for any value not
 * listed, so a new enum member has to be added to both switches.
 */
using System;

namespace EvnoVik.TestData.Speech
{
    public static class SpeechTestTypeExtensions
    {
		public static bool DefinesCurve(this SpeechTestType testType)
	    {
		    switch (testType)
		    {
				//Non script score percent tests, don't define a curve
				case SpeechTestType.UnKnown:
				case SpeechTestType.SRT:
			    case SpeechTestType.SDT:
			    case SpeechTestType.MCL:
			    case SpeechTestType.UCL:
			    case SpeechTestType.BKBSIN:
			    case SpeechTestType.QUICKSIN:
			    case SpeechTestType.SRT_QS:
				    return false;
					
				//script score percent tests, define a curve
				case SpeechTestType.WRS:
			    case SpeechTestType.SRS:
				    return true;
					
			    // Reached by enum values outside the listed cases, such as a new member or a cast
			    // integer.
			    default:
				    throw new ArgumentException("Unexpected speech test type", nameof(testType));
		    }
	    }
	    public static bool IsScorePercentTest(this SpeechTestType testType)
	    {
		    switch (testType)
		    {
				//Not a score percent test
			    case SpeechTestType.UnKnown:
			    case SpeechTestType.SRT:
			    case SpeechTestType.SDT:
			    case SpeechTestType.MCL:
			    case SpeechTestType.UCL:
			    case SpeechTestType.BKBSIN:
			    case SpeechTestType.QUICKSIN:
			    case SpeechTestType.SRT_QS:
				    return false;

				//is a score percent test
			    case SpeechTestType.WRS:
			    case SpeechTestType.SRS:
				    return true;

			    default:
				    throw new ArgumentException("Unexpected speech test type", nameof(testType));
		    }
	    }
    }
}
