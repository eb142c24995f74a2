/*
 * Keeps an ordered, index-addressable list of Template objects in an untyped ArrayList and exposes
 * it through the generic list and collection interfaces. Each member forwards to the ArrayList,
 * and typed reads cast the stored object back to Template.
 */
namespace ValbeLia.IxtadorCoreReporting.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class TemplateCollection : IEnumerable<Template>, IEnumerable, IList<Template>, ICollection<Template>
    {
        #region Data Members

        /// <summary>
        /// Elements stay in insertion order, and duplicates are allowed.
        /// </summary>
        ArrayList templates;

        #endregion

        #region Constructor

        public TemplateCollection()
        {
            templates = new ArrayList();
        }

        public TemplateCollection(Template[] initializingTemplates)
            : this()
        {
            // Copies the array's elements in order; a null array makes AddRange throw.
            templates.AddRange(initializingTemplates);
        }

        #endregion

        #region Methods

        public virtual void AddRange(ICollection c)
        {
            templates.AddRange(c);
        }

        public IEnumerator<Template> GetEnumerator()
        {
            // Each element is cast to Template; changing the list during enumeration makes the
            // ArrayList enumerator throw.
            foreach (Template template in templates)
            {
                yield return template;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return templates.GetEnumerator();
        }

        #region IList<Template> Members

        /// <summary>
        /// Matching uses Equals, so the first equal item's index is returned, or -1 when absent.
        /// </summary>
        public int IndexOf(Template item)
        {
            return templates.IndexOf(item);
        }

        public void Insert(int index, Template item)
        {
            templates.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            templates.RemoveAt(index);
        }

        public Template this[int index]
        {
            get
            {
                return (Template)templates[index];
            }
            set
            {
                templates[index] = value;
            }
        }

        #endregion

        #region ICollection<Template> Members

        public void Add(Template item)
        {
            templates.Add(item);
        }

        public void Clear()
        {
            templates.Clear();
        }

        public bool Contains(Template item)
        {
            return templates.Contains(item);
        }

        /// <summary>
        /// Throws if the array has fewer than Count slots from arrayIndex onward.
        /// </summary>
        public void CopyTo(Template[] array, int arrayIndex)
        {
            templates.CopyTo( array, arrayIndex );
        }

        public int Count
        {
            get { return templates.Count; }
        }

        public bool IsReadOnly
        {
            // False here, because the ArrayList is created writable and never replaced.
            get
            {
                return templates.IsReadOnly;
            }
        }

        /// <summary>
        /// ArrayList.Remove returns nothing, so Contains supplies the result; only the first equal
        /// occurrence is removed.
        /// </summary>
        public bool Remove(Template item)
        {
            if (templates.Contains( item ))
            {
                templates.Remove(item);
                return true;
            }
            return false;
        }

        #endregion

        #endregion
    }
}
