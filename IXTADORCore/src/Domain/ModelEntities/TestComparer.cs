/*
 * Sorts tests newest first by comparing b against a. Equal creation dates fall back to
 * TestDescription, also in descending order. Example: if a is newer than b, the result is -1, so a
 * comes first.
 */
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    public class TestComparer : IComparer<Test>
    {
        public int Compare(Test a, Test b)
        {
            if (b == null)
            {
                if (a == null)
                {
                    return -1;
                }
                return 1;
            }
            if (a == null)
            {
                return 1;
            }
            if (b.CreationDate.CompareTo(a.CreationDate) == 0)
                return b.TestDescription.CompareTo(a.TestDescription);
            return b.CreationDate.CompareTo(a.CreationDate);
        }
    }
}
