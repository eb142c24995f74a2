using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// A two-way table between display values and stored values. Shared (static) mappers set
    /// CanDispose to false so that disposing one of their users leaves them intact.
    /// </summary>
    public class Mapper<TA, TB> : IDisposable
    {
        private readonly List<Tuple<TA, TB>> tuples;

        public Mapper(IEnumerable<Tuple<TA, TB>> tuples)
        {
            this.tuples = new List<Tuple<TA, TB>>(ArgumentUtil.VerifyMandatoryArgument(tuples, nameof(tuples)));
        }

        public bool CanDispose { get; set; } = true;

        public IEnumerable<TA> Keys => tuples.Select(tuple => tuple.Item1).ToList();

        /// <summary>
        /// The value mapped to a; the default when a has no entry.
        /// </summary>
        public TB Lookup(TA a)
        {
            var found = tuples.FirstOrDefault(tuple => Equals(tuple.Item1, a));
            return found == null ? default(TB) : found.Item2;
        }

        public TA Lookup(TB b)
        {
            var found = tuples.FirstOrDefault(tuple => Equals(tuple.Item2, b));
            return found == null ? default(TA) : found.Item1;
        }

        public void Dispose()
        {
            if (CanDispose)
            {
                tuples.Clear();
            }
        }
    }
}
