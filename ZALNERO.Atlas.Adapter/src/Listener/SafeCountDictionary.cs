/*
 * Keeps a process-wide reference count per string key and removes the key when its count falls
 * back to zero. A caller-supplied callback runs when a key is first added, and another runs on
 * that removal. This lets set-up and tear-down work be tied to the first and last user of a key.
 * Increment and Decrement calls must be paired per key.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

// ReSharper disable CheckNamespace
namespace ZALNERO.Atlas.Adapter.Listener
// ReSharper restore CheckNamespace 
{
  public static class SafeCountDictionary
  {
    private static readonly ConcurrentDictionary<string, SafeCount> registeredConnectionStrings =
      new ConcurrentDictionary<string, SafeCount>();

    public static void Increment(string key, Action<string> onAdd)
    {
      // The factory runs only for a missing key, so onAdd fires on the first Increment of a key;
      // later calls only raise the count. A null onAdd throws when the key is new.
      registeredConnectionStrings.GetOrAdd(key, x =>
      {
        // ReSharper disable once PossibleNullReferenceException
        onAdd(x);
        return new SafeCount();
      }).Increment();
    }

    /// <summary>
    /// Unknown keys are ignored. At zero the entry is removed before onZero runs, so a later
    /// Increment adds the key afresh and calls onAdd again.
    /// </summary>
    public static void Decrement(string key, Action<string> onZero)
    {
      SafeCount count;
      if (registeredConnectionStrings.TryGetValue(key, out count))
      {
        count.Decrement();
        if (count.Counter == 0)
        {
          registeredConnectionStrings.TryRemove(key, out count);
          onZero(key);
        }
      }
    }

    private class SafeCount : MarshalByRefObject
    {
      /// <summary>
      /// Changed only through Interlocked, so concurrent increments and decrements are not lost.
      /// </summary>
      private int counter;

      public int Counter
      {
        get { return counter; }
      }

      public void Increment()
      {
        Interlocked.Increment(ref counter);
      }

      public void Decrement()
      {
        Interlocked.Decrement(ref counter);
      }
    }
  }
}
