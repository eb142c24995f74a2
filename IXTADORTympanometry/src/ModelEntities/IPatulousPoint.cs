/*
 * One time sample of impedance, phase and stimulus level, all doubles.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public interface IPatulousPoint
    {
        double Time { get; set; }
        double Impedance { get; set; }
        double Phase { get; set; }
        double StimulusLevel { get; set; }

    }
}
