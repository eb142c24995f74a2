/*
 * Four read-write integer settings: LastTop, LastLeft, LastHeight and LastWidth. The interface
 * puts no range on them.
 */
namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities
{
    public interface IConfigurationSettings
    {
        int LastTop { get; set; }

        int LastLeft { get; set; }

        int LastHeight { get; set; }

        int LastWidth { get; set; }
    }
}
