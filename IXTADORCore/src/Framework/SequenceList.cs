/*
 * A List whose Equals compares contents element by element, in order, against any sequence of the
 * same element type, and otherwise falls back to the base comparison.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Framework
{
    public class SequenceList<TType> : List<TType>
    {
        #region Constructors

        public SequenceList()
        {
        }

        public SequenceList(IEnumerable<TType> collection)
            : base(collection)
        {
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            var yList = obj as IEnumerable<TType>;
            if (yList != null)
            {
                // Order matters: a list holding 1, 2 equals an array holding 1, 2 but not one
                // holding 2, 1.
                return this.SequenceEqual(yList);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
