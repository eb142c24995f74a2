// Stand-in for CommonTools.dll (not served): the plain collection, threading and disposal helpers and
// the instrument types that the project's code uses. The helpers do their real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CommonTools
{
    /// <summary>Instrument families, as the instrument service's log export names them (CommonTools.InstrumentType).</summary>
    public enum InstrumentType
    {
        SpiritII,
        SpiritII2P,
        MBLite,
        Spirit3
    }
}

namespace ZALNERO.Common.CommonTools.CollectionTools
{
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>Joins the sequences one after the other.</summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<IEnumerable<T>> sources)
        {
            return sources.SelectMany(source => source);
        }

        /// <summary>Cuts the array into chunks of chunkSize items; the last chunk may be shorter.</summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] source, int chunkSize)
        {
            for (var start = 0; start < source.Length; start += chunkSize)
            {
                yield return new ArraySegment<T>(source, start, Math.Min(chunkSize, source.Length - start));
            }
        }

        /// <summary>The position of the first item that matches, or -1 when none does.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>Sets every item of the array to value.</summary>
        public static void Populate<T>(this T[] array, T value)
        {
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }

        /// <summary>Reads the bytes as 32-bit floats in the machine's byte order; trailing bytes are left out.</summary>
        public static IEnumerable<float> ReadAsFloat32(this byte[] bytes)
        {
            for (var i = 0; i + 4 <= bytes.Length; i += 4)
            {
                yield return BitConverter.ToSingle(bytes, i);
            }
        }

        /// <summary>Converts each item to TResult.</summary>
        public static IEnumerable<TResult> Convert<TResult>(this IEnumerable source)
        {
            foreach (var item in source)
            {
                yield return (TResult)System.Convert.ChangeType(item, typeof(TResult), CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// USB vendor/product pairs, each given as (vid &lt;&lt; 16) | pid, matched against the
    /// "VID_xxxx&amp;PID_xxxx" part of a device path or hardware id.
    /// </summary>
    public class VidPidList
    {
        private readonly string[] patterns;

        public VidPidList(params uint[] vidPidList)
        {
            patterns = vidPidList.Select(vidPid => string.Format(CultureInfo.InvariantCulture, "VID_{0:X4}&PID_{1:X4}", vidPid >> 16, vidPid & 0xFFFF)).ToArray();
        }

        public bool MatchesAny(string id)
        {
            var upper = id.ToUpperInvariant();
            return patterns.Any(upper.Contains);
        }
    }
}

namespace ZALNERO.Common.CommonTools.ThreadingTools
{
    public static class TaskHelper
    {
        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Run(function);
        }
    }
}

namespace ZALNERO.Common.Logic.Tools
{
    /// <summary>
    /// Objects to dispose together when the USB watching stops: Cleanup disposes every object added
    /// since the last Cleanup.
    /// </summary>
    public static class AutoDispose
    {
        private static readonly List<IDisposable> disposables = new List<IDisposable>();

        public static void Add(IDisposable disposable)
        {
            lock (disposables)
            {
                disposables.Add(disposable);
            }
        }

        public static void Cleanup()
        {
            IDisposable[] toDispose;
            lock (disposables)
            {
                toDispose = disposables.ToArray();
                disposables.Clear();
            }

            foreach (var disposable in toDispose)
            {
                disposable.Dispose();
            }
        }
    }
}
