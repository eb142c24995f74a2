using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders
{
    /// <summary>
    /// Provides methods to encode and decode a <see cref="Ear"/> using
    /// TympStar CSV format (i.e., L and R)
    /// </summary>
    public class EarEncoder : OneCharEncoder<Ear>
    {
        static EarEncoder()
        {
            // Instance must be assigned before the Add calls, because they run on it.
            Instance = new EarEncoder();
            // Each ear is a single character: L for left, R for right.
            Instance.Add('L', Ear.Left);
            Instance.Add('R', Ear.Right);
        }

        public static readonly EarEncoder Instance;
    }
}
