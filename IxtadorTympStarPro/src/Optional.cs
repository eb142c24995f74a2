/*
 * Models a value that may be missing. Of wraps an item in Present and absent() returns a new
 * Absent. Callers then test IsPresent, read Value, fall back with Or, or map with Transform.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    using System;

    public abstract class Optional<T>
    {
        protected Optional()
        {
        }

        public abstract T Value { get; }

        public static Optional<T> absent()
        {
            return new Absent();
        }

        public abstract bool IsPresent();
        public static Optional<T> Of(T item)
        {
            return new Present<T>(item);
        }

        public abstract T Or(T value);
        public abstract Optional<V> Transform<V>(Func<T, V> func);

        public class Absent : Optional<T>
        {
            public override bool IsPresent()
            {
                return false;
            }

            public override T Or(T value)
            {
                return value;
            }

            public override Optional<V> Transform<V>(Func<T, V> func)
            {
                return Optional<V>.absent();
            }

            public override T Value
            {
                get
                {
                    // Reading Value on an absent instance throws, so check IsPresent or use Or
                    // first.
                    throw new InvalidOperationException("No value present.");
                }
            }
        }

        /// <summary>
        /// Declared inside Optional&lt;T&gt; but deriving from Optional&lt;T1&gt;, so Of(T) yields
        /// Optional&lt;T&gt;.Present&lt;T&gt;.
        /// </summary>
        public class Present<T1> : Optional<T1>
        {
          private T1 item;

          public Present(T1 value)
          {
            this.item = value;
          }

          public override bool IsPresent()
          {
            return true;
          }

          public override T1 Or(T1 value)
          {
            return this.item;
          }

          public override Optional<V> Transform<V>(Func<T1, V> func)
          {
            // The function's result is wrapped by Of even when it is null, so the outcome still
            // reports IsPresent true.
            return Optional<V>.Of(func(Value));
          }

          public override T1 Value
          {
            get
            {
              return this.item;
            }
          }
        }
    }
}
