/*
 * Exposes the current tympanometer, typed on Tympanometry; unlike the other watchers, it does not
 * extend INotifyPropertyChanged.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers
{
    public interface ITympanometerWatcher
    {
        ITympanometer<Tympanometry> CurrentTympanometer { get; }
    }
}
