/*
 * An observable collection of NameAssemblyPair whose second constructor adds the given items one
 * by one, in enumeration order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixtador.Wpf.Model
{
    public class NameAssemblyPairList : ObservableCollection<NameAssemblyPair>
    {
        public NameAssemblyPairList()
        {
            
        }

        public NameAssemblyPairList(IEnumerable<NameAssemblyPair> lst)
        {
            foreach (var i in lst)
            {
                Add(i);
            }
        }
    }
}
