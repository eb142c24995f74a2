/*
 * Settable settings for an acoustic reflex table: ear layout, options, rows, probe tone,
 * stimulus-ear choice and ipsilateral/contralateral layout.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Acoustic Reflex tables
	/// </summary>
	public interface IReflexTableConfiguration
	{
		/// <summary>
		/// Declared here directly, because this interface does not inherit
		/// ITympanometryBaseConfiguration.
		/// </summary>
		Ear Layout { get; set; }

		ReflexOptions ReflexOptions { get; set; }

		ReflexTableRows ReflexTableRows { get; set; }

		ProbeTone ProbeTone { get; set; }

		StimulusEarOption StimulusEarOption { get; set; }

		ReflexIpsiContraLayout ReflexIpsiContraLayout { get; set; }
	}
}
