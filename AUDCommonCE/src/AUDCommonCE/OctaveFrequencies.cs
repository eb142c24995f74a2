/*
 * A fixed, read-only list of 201 integer frequencies in ascending order, from 63 to 20000, shared
 * through one static instance and exposed as IList<int>. Every read goes to FrequencyArray: the
 * indexer, CopyTo and both enumerators read it directly, and IndexOf and Contains binary-search
 * it, so they depend on that ascending order. The constant Count must match the array length
 * because the interface Count returns it. Insert, RemoveAt, Add, Clear, Remove and the indexer
 * setter throw NotSupportedException, which matches IsReadOnly returning true.
 */
using System;
using System.Collections.Generic;

namespace AUDCommonCE
{
    public class OctaveFrequencies : IList<int>
    {
        /// <summary>
        /// The only instance, because the constructor is private; callers share this one list.
        /// </summary>
        public static readonly OctaveFrequencies Instance = new OctaveFrequencies();

        /// <summary>
        /// Entries must stay strictly ascending, because IndexOf and Contains run
        /// Array.BinarySearch over this array. Adding or removing an entry also means updating
        /// Count.
        /// </summary>
        public readonly int[] FrequencyArray =
            {
                63,
                65,
                67,
                69,
                71,
                73,
                75,
                77,
                80,
                82,
                84,
                87,
                89,
                92,
                94,
                97,
                100,
                103,
                106,
                109,
                112,
                115,
                119,
                122,
                125,
                130,
                133,
                137,
                141,
                145,
                150,
                154,
                160,
                163,
                168,
                173,
                178,
                183,
                188,
                194,
                200,
                205,
                211,
                218,
                224,
                230,
                237,
                244,
                250,
                259,
                266,
                274,
                282,
                290,
                299,
                307,
                315,
                325,
                335,
                345,
                355,
                365,
                376,
                387,
                400,
                410,
                422,
                434,
                447,
                460,
                473,
                487,
                500,
                520,
                530,
                550,
                560,
                580,
                600,
                610,
                630,
                650,
                670,
                690,
                710,
                730,
                750,
                770,
                800,
                820,
                840,
                870,
                890,
                920,
                940,
                970,
                1000,
                1030,
                1060,
                1090,
                1120,
                1150,
                1190,
                1220,
                1250,
                1300,
                1330,
                1370,
                1410,
                1450,
                1500,
                1540,
                1600,
                1630,
                1680,
                1730,
                1780,
                1830,
                1880,
                1940,
                2000,
                2050,
                2110,
                2180,
                2240,
                2300,
                2370,
                2440,
                2500,
                2590,
                2660,
                2740,
                2820,
                2900,
                3000,
                3070,
                3150,
                3250,
                3350,
                3450,
                3550,
                3650,
                3760,
                3870,
                4000,
                4100,
                4220,
                4340,
                4470,
                4600,
                4730,
                4870,
                5000,
                5200,
                5300,
                5500,
                5600,
                5800,
                6000,
                6100,
                6300,
                6500,
                6700,
                6900,
                7100,
                7300,
                7500,
                7700,
                8000,
                8200,
                8400,
                8700,
                9000,
                9200,
                9400,
                9700,
                10000,
                10300,
                10600,
                10900,
                11200,
                11500,
                11900,
                12200,
                12500,
                13000,
                13300,
                13700,
                14000,
                14500,
                15000,
                15400,
                16000,
                16300,
                16800,
                17300,
                18000,
                18300,
                18800,
                19400,
                20000
            };

        /// <summary>
        /// Must equal FrequencyArray.Length, currently 201 entries, because
        /// ICollection&lt;int&gt;.Count returns this constant and not the array length.
        /// </summary>
        public const int Count = 201;

        private OctaveFrequencies()
        {
        }

        #region IList<int> Members

        /// <summary>
        /// Unlike the usual -1, a missing value gives the bitwise complement of its insertion point
        /// from Array.BinarySearch. For example, IndexOf(63) is 0 and IndexOf(20000) is 200, but
        /// IndexOf(64) gives ~1 = -2 and IndexOf(25000) gives ~201 = -202. Callers should test only
        /// for a negative result.
        /// </summary>
        public int IndexOf(int item)
        {
            return Array.BinarySearch(FrequencyArray, item);
        }

        public void Insert(int index, int item)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        public int this[int index]
        {
            // Valid indexes are 0 to 200; any other index throws IndexOutOfRangeException from the
            // array.
            get { return FrequencyArray[index]; }
            set { throw new NotSupportedException("The method or operation is not supported."); }
        }

        #endregion

        #region ICollection<int> Members

        public void Add(int item)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        public void Clear()
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        /// <summary>
        /// Only exact entries match: Contains(1000) is true, while Contains(1001) is false because
        /// BinarySearch returns a negative value for it.
        /// </summary>
        public bool Contains(int item)
        {
            return Array.BinarySearch(FrequencyArray, item) >= 0;
        }

        public void CopyTo(int[] array, int arrayIndex)
        {
            // The destination needs room for all 201 values starting at arrayIndex, otherwise
            // Array.CopyTo throws.
            FrequencyArray.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Explicit implementation, because the public constant Count cannot itself serve as the
        /// interface's instance property.
        /// </summary>
        int ICollection<int>.Count
        {
            get { return Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(int item)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        #endregion

        #region IEnumerable<int> Members

        public IEnumerator<int> GetEnumerator()
        {
            // The cast is needed because an int array's public GetEnumerator is the non-generic
            // one.
            return ((IEnumerable<int>) FrequencyArray).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return FrequencyArray.GetEnumerator();
        }

        #endregion
    }
}
