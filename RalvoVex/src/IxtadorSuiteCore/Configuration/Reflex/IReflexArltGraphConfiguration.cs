namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Interface for a ARLT graph: the shared reflex family settings.
	/// </summary>
	public interface IReflexArltGraphConfiguration : IReflexFamilyGraphConfiguration
	{
	}
}
