namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
    using System;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Util;

    public abstract partial class OAEScreenerTest : IComparable
    {
        /// <summary>
        /// Determines whether this object is less than, equal to, or greater than another object
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>
        /// 1   if this instance follows obj in the sort order
        /// 0   if this instance occurs in the same position in the sort order as obj
        /// -1  if this instance precedes obj in the sort order
        /// </returns>
        public int CompareTo(object obj)
        {
            // Ordering uses only Protocol. Tests with equal protocols compare as 0 whatever their
            // date or ear.
            var test = obj as OAEScreenerTest;

            if (test == null)
            {
                // A null or non-OAE object sorts before this test.
                return 1;
            }

            // Protocol comparison ignores case.
            return StringUtil.CompareNoCase(this.Protocol, test.Protocol);
        }

        /// <summary>
        /// Disposes this test
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();

            // Each data item is disposed before the list is cleared, so this test should own the
            // items it holds. Clearing after the factory has been disposed relies on the Property
            // values still being reachable.
            this.frequencyLabelsProperty.Value.Clear();
            this.testDataListProperty.Value.ForEach(
                data =>
                {
                    data.Dispose();
                });
            this.testDataListProperty.Value.Clear();
        }
    }
}
