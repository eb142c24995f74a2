/*
 * A sorted observable collection of hierarchy nodes. It can be turned back into a
 * NameValuePairList, one pair per top-level node built by the NameValuePair constructor.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace Ixtador.Wpf.Model
{
    public class NameValueHierarchyList : SortedObservableCollection<NameValueHierarchy>
    {
        public NameValueHierarchyList()
        {
            
        }

        public NameValueHierarchyList(IEnumerable<NameValueHierarchy> lst)
        {
            foreach (var i in lst)
            {
                Add(i);
            }
        }

        public NameValuePairList ToNameValuePairList()
        {
            var pairs = new NameValuePairList();
            foreach (var item in this)
            {
                pairs.Add(new NameValuePair(item));
            }
            return pairs;
        }

        /// <summary>
        /// Sets IsEnabled only on the direct members; nodes inside their Items keep their own
        /// state.
        /// </summary>
        public void SetEnable(bool value)
        {
            foreach (var item in this)
            {
                item.IsEnabled = value;
            }

        }

    }
}
