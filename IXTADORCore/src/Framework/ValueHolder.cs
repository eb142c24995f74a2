/*
 * Abstract base that holds one value of TValue, set through the protected constructor and the
 * plain Value setter, which raises no change notification. Equality compares the held values, and
 * ToString sums up lists and collections by their type and count.
 */
using System.Collections;

namespace ValbeLia.IxtadorCore.Framework
{
    public abstract class ValueHolder<TValue> : IValueHolder<TValue>
    {
        private TValue value;

        protected ValueHolder(TValue value)
        {
            this.value = value;
        }

        // IValueHolder
        public virtual TValue Value
        {
            get { return this.value; }
            // Every assignment overwrites the value, with no equality check.
            set { this.value = value; }
        }

        // object
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            var v = obj as ValueHolder<TValue>;
            // The static Equals handles nulls, so two holders that both hold null compare equal;
            // any subclass holding the same TValue can match.
            return v != null && Equals(v.Value, this.Value);
        }

        public override int GetHashCode()
        {
            // A null value throws here, while Equals and ToString accept null.
            return this.Value.GetHashCode();
        }

        public override string ToString()
        {
            // Collections print as a count summary instead of their contents, for example "A list
            // containing 3 elements.".
            if (this.value is IList || this.value is ICollection)
            {
                int count = 0;
                string className = string.Empty;

                // IList is tested first, so a one-item array, which is also an ICollection, prints
                // "A list containing 1 element.".
                var list = this.value as IList;
                if (list != null)
                {
                    count = list.Count;
                    className = "list";
                }
                else
                {
                    var collection = this.value as ICollection;
                    if (collection != null)
                    {
                        count = collection.Count;
                        className = "collection";
                    }
                }

                return string.Format("A {0} containing {1} {2}.", className, count, count == 1 ? "element" : "elements");
            }

            // A null value prints as an empty string.
            return this.value != null ? this.value.ToString() : string.Empty;
        }
    }
}
