using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options for the AMTAS quality indicator table
	/// </summary>
	public interface IAmtasQualityIndicatorOptions
	{
		/// <summary>
		/// Every indicator is an OrderedOption, unlike the plain Option used by the graph and table
		/// option interfaces.
		/// </summary>
		OrderedOption PredictedAvgAbsDiff { get; set; }

		OrderedOption TimesPerTrial { get; set; }

		OrderedOption FalseAlarmRates { get; set; }

		OrderedOption AvgAcTestRetestDiffs { get; set; }

		OrderedOption FailRates { get; set; }

		OrderedOption MaskerAlerts { get; set; }

		OrderedOption AirBoneGaps { get; set; }

		OrderedOption BoneAirGaps { get; set; }
	}
}
