/*
 * Holds a list of ordered options and exposes each one through a property of the same name on the
 * concrete subclass.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Framework
{
    public abstract class OrderedOptionsBase : OptionsBase
    {
        protected List<OrderedOption> options;

        public abstract IEnumerable<OrderedOption> OrderedOptions
        {
            get;
        }

        public OrderedOptionsBase()
        {
            options = new List<OrderedOption>();
        }

        protected void ValidateOptions(OrderedOptionsBase newList, OrderedOptionsBase originalList)
        {
            // Names are compared with ==, an ordinal match; only options of newList that are
            // missing from originalList are appended to this instance's list.
            var optionsToAdd = newList.OrderedOptions.Where(o => originalList.OrderedOptions.FirstOrDefault(x => x.Name == o.Name) == null);
            foreach (var optionToAdd in optionsToAdd)
            {
                options.Add(optionToAdd);
            }

            foreach (var option in options)
            {
                // Every option's Name must equal a public property of the concrete type; otherwise
                // GetProperty returns null and SetValue throws.
                var property = GetType().GetProperty(option.Name);
                property.SetValue(this, option, null);
            }
        }

        public override void Dispose()
        {
            options.ForEach(o => o.Dispose());
            options.Clear();
        }
    }
}
