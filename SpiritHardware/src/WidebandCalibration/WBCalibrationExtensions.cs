/*
 * Helpers for the wideband calibration code. They rebuild a list where each element comes from the
 * one before it, zip three sequences, and reorder and sum complex samples in groups of four or in
 * fixed-size blocks of doubles. They also write complex vectors and matrices as MATLAB-style
 * assignment text. Only the ToString overloads and the private ToMatlabString work together;
 * WidebandCalibrationResult uses them to dump its data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
	public static class WbCalibrationExtensions
    {
        /// <summary>
        /// Overwrites every element and ignores the original contents: index 0 becomes initial, and
        /// each later element is the projection of the already replaced previous one. For example,
        /// initial 1 with x =&gt; x * 2 over four items gives 1, 2, 4, 8. An empty list is left
        /// unchanged.
        /// </summary>
        public static void ConvertInPlaceFromPrevious<T>(this IList<T> source, T initial, Func<T, T> projection)
        {
            if (source.Count > 0)
            {
                source[0] = initial;

                for (var i = 1; i < source.Count; i++)
                {
                    source[i] = projection(source[i - 1]); //source[i-1] will not be the source value
                }
            }
        }

        /// <summary>
        /// Stops when the shortest sequence runs out; because &amp;&amp; short-circuits, once
        /// source ends the other two enumerators are not advanced for that step.
        /// </summary>
        public static IEnumerable<TResult> ZipThree<T1, T2, T3, TResult>(this IEnumerable<T1> source, IEnumerable<T2> second,
            IEnumerable<T3> third, Func<T1, T2, T3, TResult> func)
        {
            using (var iterator1 = source.GetEnumerator())
            using (var iterator2 = second.GetEnumerator())
            using (var iterator3 = third.GetEnumerator())
            {
                while (iterator1.MoveNext() && iterator2.MoveNext() && iterator3.MoveNext())
                {
                    yield return func(iterator1.Current, iterator2.Current, iterator3.Current);
                }
            }
        }

        /// <summary>
        /// Reads column by column and needs at least four rows of at least 512 values each. It
        /// yields matrix[0][0], matrix[1][0], matrix[2][0], matrix[3][0], matrix[0][1] and so on,
        /// 2048 values in all. Extra rows or columns are ignored.
        /// </summary>
        public static IEnumerable<Complex> Flatten(this Complex[][] matrix)
        {
            for (var i = 0; i < 512; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    yield return matrix[j][i];
                }
            }
        }

        private static Complex Sum(this IEnumerable<Complex> values)
        {
            return values.Aggregate(new Complex(0, 0), (current, complex) => current + complex);
        }

        /// <summary>
        /// Adds each consecutive group of four, so the 2048 values from Flatten become 512 sums,
        /// one per column index. The input length must be a multiple of four, otherwise the last
        /// group indexes past the end.
        /// </summary>
        public static IEnumerable<Complex> Sum4(this IEnumerable<Complex> values)
        {
            var complex = values.ToArray();
            for (var index = 0; index < complex.Length; index += 4)
            {
                yield return complex[index] + complex[index + 1] + complex[index + 2] + complex[index + 3];
            }
        }

        /// <summary>
        /// Splits the list into consecutive blocks of blockSize and returns each block's total; for
        /// example, six values with blockSize 3 give two sums. GetRange throws if the last block is
        /// shorter than blockSize.
        /// </summary>
        public static double[] Sum(this IEnumerable<double> values, int blockSize)
        {
            var input = values.ToList();
            var res = new List<double>();
            for (var i = 0; i < input.Count; i += blockSize)
            {
                res.Add(input.GetRange(i, blockSize).Sum());
            }
            return res.ToArray();
        }

        /// <summary>
        /// Produces text such as "name = [1+2*i,3+-4*i];"; a negative imaginary part is written
        /// after the plus sign as it is.
        /// </summary>
        public static string ToString(this IEnumerable<Complex> array, string varName)
        {
            var s = string.Join(",", array.Select(c => ToMatlabString(c)).ToArray());
            return varName + " = [" + s + "];";
        }

        /// <summary>
        /// Rows are separated by semicolons and values by commas, which forms a MATLAB matrix
        /// literal.
        /// </summary>
        public static string ToString(this IEnumerable<IEnumerable<Complex>> matrix, string varName)
        {
            var s = string.Join(";", matrix.Select(row => string.Join(",", row.Select(c => ToMatlabString(c)).ToArray())).ToArray());
            return varName + " = [" + s + "];";
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal separator whatever the machine's locale.
        /// </summary>
        private static string ToMatlabString(this Complex complex)
        {
            return complex.Real.ToString(CultureInfo.InvariantCulture) + "+" + complex.Imaginary.ToString(CultureInfo.InvariantCulture) + "*i";
        }
    }
}
