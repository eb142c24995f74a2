using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Represents one or more audiometer stimulus options.
    /// </summary>
    public abstract class OptionsBase : NotifyPropertyChanged, IEnumerable<Option>, IDisposable
    {
        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public abstract IEnumerable<Option> Options
        {
            get;
        }

        /// <summary>
        /// Sets the option labels.
        /// </summary>
        protected abstract void SetOptionLabels();

        /// <summary>
        /// Sets the option tooltips.
        /// </summary>
        protected abstract void SetOptionTooltips();

        /// <summary>
        /// Checks for missing options.
        /// </summary>
        protected abstract void CheckMissingOptions ();

        /// <summary>
        /// Determine whether the option is in the OptionList and is selected.
        /// </summary>
        /// <param name="o">Option</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified option]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Option o)
        {
            // An option counts only if it is both listed and selected; SingleOrDefault throws if
            // two listed options equal the argument and are both selected.
            return Options.Contains(o) && Options.SingleOrDefault(opt => opt.Equals(o) && opt.IsSelected) != null;
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Option> GetEnumerator()
        {
            return Options.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Reconciles the specified desired stimulus options.
        /// </summary>
        /// <param name="desiredOptions">The desired stimulus options.</param>
        public virtual void Reconcile(IEnumerable<Option> desiredOptions)
        {
            foreach (Option opt in Options)
            {
                // Every option is overwritten, so an option absent from desiredOptions is
                // deselected, and an empty desiredOptions clears all selections.
                opt.IsSelected = desiredOptions.Contains(opt);
            }
        }

        /// <summary>
        /// Keeps one option per name from the original list, then appends options from the new list
        /// whose names the original lacks, so original entries win on a name clash.
        /// </summary>
        protected virtual List<Option> ValidateOptions(OptionsBase newList, OptionsBase originalList)
        {
            List<Option> origUniqueNames =
                originalList.Options.GroupBy(x => x.Name).Select(g => g.OrderBy(y => y.Name).First()).ToList();

            var originalOptions = new List<Option>(origUniqueNames);

            Option[] optionsNotInOriginal =
                newList.Options.Where(o => origUniqueNames.FirstOrDefault(x => x.Name == o.Name) == null).ToArray();
            foreach (Option opt in optionsNotInOriginal)
            {
                originalOptions.Add(opt);
            }

            foreach (Option opt in originalOptions)
            {
                // Each option name must match a public property on the concrete type; otherwise
                // GetProperty returns null and SetValue throws.
                GetType().GetProperty(opt.Name).SetValue(this, opt, null);
            }

            return originalOptions;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Disposes every option, so options shared with another set are disposed for both.
            if (Options != null)
            {
                foreach (Option option in Options)
                {
                    option.Dispose();
                }
            }
        }
    }
}
