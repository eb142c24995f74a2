/*
 * Contract for an observable source of the current IAudiometer, plus separate local and wireless
 * Flex objects, all read-only to callers.
 */
using System.ComponentModel;
using ValbeLia.BluetoothCommunication;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    public interface IAudiometerWatcher : INotifyPropertyChanged
    {
        IAudiometer CurrentAudiometer { get; }

        AmtasFlex LocalFlex { get; }

        WirelessAmtasFlex WirelessFlex { get; }
    }
}
