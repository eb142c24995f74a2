/*
 * Converts between keys and values through a table passed as the binding's converter parameter, a
 * sequence of ItemType pairs. Each call rebuilds a dictionary from that table, keyed by Key for
 * Convert and by Value for ConvertBack. For example, with the table {1→"a", 2→"b"}, Convert(2)
 * gives "b", Convert(3) gives null, and ConvertBack("a") gives 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Ixtador.Wpf
{
    public class MappedConversion<TKey, TValue> : IValueConverter
    {
        /// <summary>
        /// This type is abstract, so table entries must be instances of a derived type with exactly
        /// these type arguments.
        /// </summary>
        public abstract class ItemType<T, U>
        {
            public virtual T Key { get; set; }
            public virtual U Value { get; set; }
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The check requires the exact type, so a subclass of TKey or a differently typed
            // number yields default(TValue).
            if (value == null || value.GetType() != typeof(TKey))
            {
                return default(TValue);
            }
            var key = default(TKey);
            var dic = new Dictionary<TKey, TValue>();
            key = (TKey) value;
            var itemTypes = parameter as IEnumerable<ItemType<TKey, TValue>>;
            // Without a usable table, the input is returned unchanged rather than a default.
            if (itemTypes == null)
            {
                return value;
            }

            // ToDictionary throws on duplicate or null keys in the table.
            dic = itemTypes.ToDictionary(i => i.Key, i => i.Value);
            if (!dic.ContainsKey(key))
            {
                return default(TValue);
            }

            return dic[key];
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(TValue))
            {
                return default(TKey);
            }
            var key = default(TValue);
            var dic = new Dictionary<TValue, TKey>();
            key = (TValue) value;
            var itemTypes = parameter as IEnumerable<ItemType<TKey, TValue>>;
            if (itemTypes == null)
            {
                return value;
            }

            // Values become the keys here, so duplicate values in the table throw.
            dic = itemTypes.ToDictionary(i => i.Value, i => i.Key);
            if (!dic.ContainsKey(key))
            {
                return default(TKey);
            }

            return dic[key];
        }
    }
}
