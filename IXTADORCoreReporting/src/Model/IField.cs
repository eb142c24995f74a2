/*
 * Describes a field by its name and integer position.
 */
namespace ValbeLia.IxtadorCoreReporting.Model
{
    public interface IField
    {
        string Name { get; set; }
        int Position { get; set; }
    }
}
