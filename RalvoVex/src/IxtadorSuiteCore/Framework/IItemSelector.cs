/*
 * Generic contract pairing a settable SelectedItem with a read-only observable list of
 * SelectableItems.
 */
using System.Collections.ObjectModel;

namespace ValbeLia.IxtadorSuiteCore.Framework
{
    public interface IItemSelector<TType>
    {
        TType SelectedItem { get; set; }

        ObservableCollection<TType> SelectableItems { get; }
    }
}
