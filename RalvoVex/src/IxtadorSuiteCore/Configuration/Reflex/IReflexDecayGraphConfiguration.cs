namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Interface for a reflex decay graph: the shared reflex family settings.
	/// </summary>
	public interface IReflexDecayGraphConfiguration : IReflexFamilyGraphConfiguration
	{
	}
}
