using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using NLog;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Reads typed values by name from the current deserializer and rebuilds nested objects through
    /// the object factory. Parse and read failures are logged as warnings and reported as a false
    /// return, not thrown.
    /// </summary>
    public class ObjectSource : IObjectSource, IDisposable
    {
        /// <summary>
        /// Not readonly: nested reads swap this field to a child deserializer for the duration of
        /// one object and restore it in a finally block, so the factory sees the child through this
        /// same instance.
        /// </summary>
        private IDeserializer deserializer;

        private IObjectFactory objectFactory;

        private static readonly Type ClassType = typeof(ObjectSource);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #region Contructors

        /// <summary>
        /// Initializes a new instance of the Object Source class.
        /// </summary>
        /// <param name="deserializer">The source of the object serialization.</param>
        /// <param name="objectFactory">The object factory.</param>
        public ObjectSource(IDeserializer deserializer, IObjectFactory objectFactory)
        {
            // Both dependencies are mandatory; every read goes through one or the other.
            this.deserializer = ArgumentUtil.VerifyMandatoryArgument(deserializer, "deserializer");
            this.objectFactory = ArgumentUtil.VerifyMandatoryArgument(objectFactory, "objectFactory");
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the path of the underlying contextual serialization.
        /// </summary>
        /// <value>The path of the underlying contextual serialization.</value>
        public string Name
        {
            get { return this.deserializer.Name; }
        }

        #endregion

        #region Public methods

        public bool Choose(string name, out Hertz value)
        {
            return this.ChooseViaDouble(name, out value, d => new Hertz(d));
        }

        public bool Choose(string name, out Decibel value)
        {
            return this.ChooseViaDouble(name, out value, d => new Decibel(d));
        }

        public bool Choose(string name, out Percent value)
        {
            return this.ChooseViaDouble(name, out value, d => new Percent(d));
        }

        public bool Choose(string name, out SignalToNoiseRatio value)
        {
            return this.ChooseViaDouble(name, out value, d => new SignalToNoiseRatio(d));
        }

        public bool Choose(string name, out ShortText value)
        {
            return this.Choose(name, out value, s => new ShortText(s));
        }

        public bool Choose(string name, out VerboseDescription value)
        {
            return this.Choose(name, out value, s => new VerboseDescription(s));
        }

        public bool Choose(string name, out Pressure value)
        {
            return this.ChooseViaInt(name, out value, i => new Pressure(i));
        }

        public bool Choose(string name, out Millisecond value)
        {
            return this.ChooseViaInt(name, out value, i => new Millisecond(i));
        }

        /// <summary>
        /// Tries to retrieve the value of the named date time.
        /// </summary>
        /// <shortText>Try get ValuePayload of type DateTime</shortText>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named date time.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out DateTime value)
        {
            // DateTime is read by the deserializer itself rather than through the string path, and
            // the deserializer's own Read return value is passed through as the result.
            try
            {
                return this.deserializer.Read(name, out value);
            }
            catch (Exception exception)
            {
                LogException<DateTime>(name, exception);
            }

            value = default(DateTime);
            return false;
        }

        /// <summary>
        /// Tries to retrieve the value of the named string.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the string.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out string value)
        {
            try
            {
                // Like the DateTime overload, this passes through the deserializer's own success
                // flag.
                return this.deserializer.Read(name, out value);
            }
            catch (Exception exception)
            {
                LogException<string>(name, exception);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Tries to retrieve the value of the named double.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named double.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out double value)
        {
            // Invariant culture keeps "1.5" meaning one and a half regardless of the machine's
            // decimal separator.
            return this.Choose(
                name, out value, s => double.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Determines whether the provided serialization name is <see langword="null" /> or an empty string.
        /// </summary>
        /// <param name="name">The name to test.</param>
        /// <returns><c>true</c> if the provided serialization name is <see langword="null" /> or an empty string</returns>
        private bool IsNamedValueNullOrEmpty(string name)
        {
            // A null or empty name reports false here, meaning "not known to be empty", so the
            // caller goes on to the regular read and its error handling.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            string raw;
            this.deserializer.Read(name, out raw);

            return string.IsNullOrEmpty(raw);
        }

        /// <summary>
        /// Tries to retrieve the value of the named double.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named double.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out double? value)
        {
            // A present but blank value yields null and false without attempting a numeric read,
            // so no warning is logged for it.
            if (this.IsNamedValueNullOrEmpty(name))
            {
                value = null;
                return false;
            }

            try
            {
                double result;
                if (this.deserializer.Read(name, out result))
                {
                    value = result;
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogException<double?>(name, exception);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Tries to retrieve the value of the named integer.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named integer.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out int value)
        {
            // int.Parse uses the current culture, unlike the double and decimal overloads.
            return this.Choose(name, out value, s => int.Parse(s));
        }

        /// <summary>
        /// Tries to retrieve the value of the named integer.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named integer.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out int? value)
        {
            if (this.IsNamedValueNullOrEmpty(name))
            {
                value = null;
                return false;
            }

            try
            {
                int result;
                if (this.deserializer.Read(name, out result))
                {
                    value = result;
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogException<int?>(name, exception);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Tries to retrieve the value of the named unsigned integer.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named unsigned integer.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out uint value)
        {
            return this.Choose(name, out value, s => uint.Parse(s));
        }

        /// <summary>
        /// Tries to retrieve the value of the named decimal.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named decimal.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out decimal value)
        {
            return this.Choose(
                name, out value, s => decimal.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Tries to retrieve the value of the named culture info.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named culture info.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out CultureInfo value)
        {
            // A missing or unknown culture name makes the CultureInfo constructor throw; that is
            // logged and reported as a false return.
            try
            {
                string raw;
                this.deserializer.Read(name, out raw);
                value = new CultureInfo(raw);
                return true;
            }
            catch (Exception exception)
            {
                LogException<CultureInfo>(name, exception);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Tries to retrieve the value of the named bool.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named bool.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out bool value)
        {
            return this.Choose(name, out value, s => bool.Parse(s));
        }

        /// <summary>
        /// Tries to retrieve the value of the named guid.
        /// </summary>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The value of the named guid.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool Choose(string name, out Guid value)
        {
            return this.Choose(name, out value, s => Guid.Parse(s));
        }

        public bool Choose(string name, out Point value)
        {
            return this.ChooseViaPoint(
                name, out value, s => new Point(s.X, s.Y));
        }

        public bool Choose(string name, out ScaleRange value)
        {
            string raw;
            this.deserializer.Read(name, out raw);
            // A missing value returns false without logging; only parse exceptions are logged.
            if (raw == null)
            {
                value = null;
                return false;
            }

            try
            {
                return ScaleRange.TryParse(raw, out value);
            }
            catch (Exception exception)
            {
                LogException<ScaleRange>(name, exception);
            }

            value = null;
            return false;
        }

        public bool Choose(string name, out XyPair value)
        {
            return this.ChooseSerializable(name, out value);
        }

        public bool Choose<TResult>(string name, out TResult value) where TResult : Enumeration<TResult>
        {
            return this.Choose(name, out value, s => Enumeration<TResult>.Convert(s));
        }

        public bool Choose<TResult>(string name, out List<TResult> values)
        {
            // The output list is always assigned, even on failure, so callers can use it without a
            // null check.
            values = new SequenceList<TResult>();

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer == null)
                {
                    // A missing child node is a failure here, whereas the Type-taking
                    // ChooseSerializable overloads treat it as success.
                    return false;
                }

                List<TResult> deserialized;
                if (Deserialize(sourceDeserializer.Deserializers, out deserialized))
                {
                    values.AddRange(deserialized);
                }

                // Success even when no items could be built; individual items the factory rejects
                // are silently dropped.
                return true;
            }
            catch (Exception exception)
            {
                LogException<List<TResult>>(name, exception);
            }

            return false;
        }

        public bool Choose<TResult>(IEnumerable<string> names, out List<TResult> values)
        {
            values = new SequenceList<TResult>();

            if (names == null)
            {
                return false;
            }

            // Empty names are skipped, and results from every remaining name are appended in order
            // into one list.
            foreach (var subName in names.Where(name => !string.IsNullOrEmpty(name)))
            {
                List<TResult> deserialized;
                if (Deserialize(this.deserializer.FindDeserializers(subName), out deserialized))
                {
                    values.AddRange(deserialized);
                }
            }

            return true;
        }

        /// <summary>
        /// Deserializes all children of the current node, not of a named child.
        /// </summary>
        public bool Choose<TResult>(out List<TResult> values)
        {
            return Deserialize(this.deserializer.Deserializers, out values);
        }

        public bool Choose(string name, out IntegerValue value)
        {
            return this.ChooseViaInt(name, out value, d => new IntegerValue(d));
        }

        /// <summary>
        /// Tries to retrieve the collection named value.
        /// </summary>
        /// <typeparam name="TResult">The type of the objects in the collection.</typeparam>
        /// <param name="name">The name of the collected objects.</param>
        /// <param name="value">The collected objects.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
        public bool ChooseCollection<TResult>(string name, out List<TResult> value)
        {
            value = new List<TResult>();

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer == null)
                {
                    return false;
                }

                List<TResult> deserialized;
                if (Deserialize(sourceDeserializer.Deserializers, out deserialized))
                {
                    foreach (var item in deserialized)
                    {
                        value.Add(item);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                // Logged under the element type rather than the list type, unlike the List-based
                // Choose overload.
                LogException<TResult>(name, exception);
            }

            return false;
        }

        /// <summary>
        /// Tries to retrieve the collection named value.
        /// </summary>
        /// <typeparam name="TResult">The type of the objects in the collection.</typeparam>
        /// <param name="name">The name of the collected objects.</param>
        /// <param name="value">The collected objects.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
        public bool ChooseCollection<TResult>(string name, out ObservableCollection<TResult> value)
        {
            value = new ObservableCollection<TResult>();

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer == null)
                {
                    return false;
                }

                List<TResult> deserialized;
                if (Deserialize(sourceDeserializer.Deserializers, out deserialized))
                {
                    foreach (var item in deserialized)
                    {
                        value.Add(item);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                LogException<TResult>(name, exception);
            }

            return false;
        }

        /// <summary>
        /// Tries to retrieve the collection named value.
        /// </summary>
        /// <typeparam name="TResult">The type of the objects in the collection.</typeparam>
        /// <param name="name">The name of the collected objects.</param>
        /// <param name="initializer">The member variable initializing assignments.</param>
        /// <param name="value">The collected objects.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
        public bool ChooseCollection<TResult>(string name, Dictionary<string, object> initializer, out ObservableCollection<TResult> value)
        {
            value = new ObservableCollection<TResult>();

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer == null)
                {
                    return false;
                }

                List<TResult> deserialized;
                if (Deserialize(sourceDeserializer.Deserializers, initializer, out deserialized))
                {
                    foreach (var item in deserialized)
                    {
                        value.Add(item);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                LogException<TResult>(name, exception);
            }

            return false;
        }

        /// <summary>
        /// Tries to retrieve the serializable type named value.
        /// </summary>
        /// <typeparam name="TResult">The serialized type.</typeparam>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="value">The de-serialized type.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool ChooseSerializable<TResult>(string name, out TResult value) where TResult : class
        {
            var result = false;
            value = null;

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer != null)
                {
                    // Restored in finally so that an exception from the factory cannot leave later
                    // reads pointing at the child node.
                    var currentDeserializer = this.deserializer;

                    try
                    {
                        this.deserializer = sourceDeserializer;
                        TResult deserialized;
                        if (this.objectFactory.Deserialize(this, out deserialized))
                        {
                            value = deserialized;
                            result = true;
                        }
                    }
                    finally
                    {
                        this.deserializer = currentDeserializer;
                    }
                }
            }
            catch (Exception exception)
            {
                LogException<TResult>(name, exception);
            }

            return result;
        }

        /// <summary>
        /// Tries to retrieve the serializable type named value.
        /// </summary>
        /// <typeparam name="TResult">The serialized type.</typeparam>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="t">The type of the object.</param>
        /// <param name="value">The de-serialized type.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool ChooseSerializable<TResult>(string name, Type t, out TResult value) where TResult : class
        {
            value = null;

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name, t);
                if (sourceDeserializer == null)
                {
                    // This overload reports success with a null value when the node is absent; the
                    // factory failing also still returns true.
                    return true; // An empty or null payload is valid, and can succeed with a null result.
                }

                var currentDeserializer = this.deserializer;

                try
                {
                    this.deserializer = sourceDeserializer;
                    TResult deserialized;
                    if (this.objectFactory.Deserialize(this, out deserialized))
                    {
                        value = deserialized;
                    }
                }
                finally
                {
                    this.deserializer = currentDeserializer;
                }

                return true;
            }
            catch (Exception exception)
            {
                LogException<TResult>(name, exception);
            }

            return false;
        }

        /// <summary>
        /// Tries to retrieve the serializable type named value.
        /// </summary>
        /// <typeparam name="TResult">The serialized type.</typeparam>
        /// <param name="name">The name of the ValuePayload to retrieve.</param>
        /// <param name="t">The type of the object.</param>
        /// <param name="initializer">The programmatic de-serialization parameters.</param>
        /// <param name="value">The de-serialized type.</param>
        /// <returns><c>true</c> if the request succeeded</returns>
        public bool ChooseSerializable<TResult>(string name, Type t, Dictionary<string, object> initializer, out TResult value) where TResult : class
        {
            value = null;

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name, t);
                if (sourceDeserializer == null)
                {
                    return true; // An empty or null payload is valid, and can succeed with a null result.
                }

                var currentDeserializer = this.deserializer;

                try
                {
                    this.deserializer = sourceDeserializer;
                    TResult deserialized;
                    if (this.objectFactory.Deserialize(this, initializer, out deserialized))
                    {
                        value = deserialized;
                    }
                }
                finally
                {
                    this.deserializer = currentDeserializer;
                }

                return true;
            }
            catch (Exception exception)
            {
                LogException<TResult>(name, exception);
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds one object per non-null child deserializer, pointing this source at each child in
        /// turn. Children the factory rejects are skipped, so the result may be shorter than the
        /// input. Returns false only for a null sequence.
        /// </summary>
        private bool Deserialize<TResult>(IEnumerable<IDeserializer> deserializers, Dictionary<string, object> initializer, out List<TResult> values)
        {
            values = new SequenceList<TResult>();

            if (deserializers == null)
            {
                return false;
            }

            foreach (var deserializer1 in deserializers.Where(deserializer1 => deserializer1 != null))
            {
                var currentDeserializer = this.deserializer;

                try
                {
                    this.deserializer = deserializer1;
                    TResult value;
                    if (this.objectFactory.Deserialize(this, initializer, out value))
                    {
                        values.Add(value);
                    }
                }
                finally
                {
                    this.deserializer = currentDeserializer;
                }
            }

            return true;
        }

        private bool Deserialize<TResult>(IEnumerable<IDeserializer> deserializers, out List<TResult> values)
        {
            values = new SequenceList<TResult>();

            if (deserializers == null)
            {
                return false;
            }

            foreach (var deserializer1 in deserializers.Where(deserializer1 => deserializer1 != null))
            {
                var currentDeserializer = this.deserializer;

                try
                {
                    this.deserializer = deserializer1;
                    TResult value;
                    if (this.objectFactory.Deserialize(this, out value))
                    {
                        values.Add(value);
                    }
                }
                finally
                {
                    this.deserializer = currentDeserializer;
                }
            }

            return true;
        }

        private bool ChooseViaInt<TType>(string name, out TType value, Func<int, TType> ctor)
        {
            // Current-culture parsing, as with the plain int overload.
            return Choose(name, out value, s => ctor(int.Parse(s)));
        }

        protected bool ChooseViaDouble<TType>(string name, out TType value, Func<double, TType> ctor)
        {
            return Choose(name, out value, s => ctor(double.Parse(s, CultureInfo.InvariantCulture)));
        }

        protected bool ChooseViaPoint<TType>(string name, out TType value, Func<Point, TType> ctor)
        {
            // The Point is formatted with en-US number format and parsed back with Point.Parse,
            // whose own parsing is culture-invariant, so the comma between X and Y stays
            // unambiguous.
            return Choose(name, out value, s => ctor(Point.Parse(s.ToString(new CultureInfo("en-US", false).NumberFormat))));
        }

        /// <summary>
        /// Shared string-to-value path. A missing value (null raw string) returns false without
        /// logging; an exception from the converter is logged and also returns false with
        /// default(TType).
        /// </summary>
        protected bool Choose<TType>(string name, out TType value, Func<string, TType> ctor)
        {
            string rawValue;
            this.deserializer.Read(name, out rawValue);
            if (rawValue == null)
            {
                value = default(TType);
                return false;
            }

            try
            {
                value = ctor(rawValue);
                return true;
            }
            catch (Exception exception)
            {
                LogException<TType>(name, exception);
            }

            value = default(TType);
            return false;
        }

        public bool Choose(string name, out byte[] value)
        {
            value = null;

            try
            {
                var sourceDeserializer = this.deserializer.FindDeserializer(name);
                if (sourceDeserializer != null)
                {
                    // An absent node still counts as success, with a null array.
                    sourceDeserializer.Read(out value);
                }

                return true;
            }
            catch (Exception exception)
            {
                LogException<byte[]>(name, exception);
            }

            return false;
        }

        public bool Choose(string name, out HorizontalAlignment value)
        {
            string raw;
            this.deserializer.Read(name, out raw);
            if (raw == null)
            {
                // Left is the fallback for both a missing value and an unparsable one; parsing
                // ignores case.
                value = HorizontalAlignment.Left;
                return false;
            }

            try
            {
                return Enum.TryParse(raw, true, out value);
            }
            catch (Exception exception)
            {
                LogException<HorizontalAlignment>(name, exception);
            }

            value = HorizontalAlignment.Left;
            return false;
        }

        private static void LogException<TType>(string name, Exception exception)
        {
            Logger.Warn("Failed to choose '" + name + "' of type '" + typeof(TType).Name + "' because '" + exception.Message + "'.");
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the deserializer only if it is disposable; the factory reference is just
        /// dropped, not disposed.
        /// </summary>
        public void Dispose()
        {
            (this.deserializer as IDisposable)?.Dispose();
            this.objectFactory = null;
        }

        #endregion

        #endregion
    }
}
