namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Interface for a reflex threshold graph: the shared reflex family settings.
	/// </summary>
	public interface IReflexThresholdGraphConfiguration : IReflexFamilyGraphConfiguration
	{
	}
}
