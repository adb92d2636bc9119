// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System.Collections;
using System.Collections.Generic;

namespace Prism.Regions
{
    /// <summary>
    /// Key/value parameters passed along a navigation request, in insertion order.
    /// </summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The value of the first entry with the key, or null.
        /// </summary>
        public object this[string key] => ParameterValue.Find(entries, key);

        /// <summary>
        /// Adds an entry.
        /// </summary>
        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// True when an entry has the key.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return entries.Exists(e => e.Key == key);
        }

        /// <summary>
        /// The value of the key as T (default when missing).
        /// </summary>
        public T GetValue<T>(string key)
        {
            return ParameterValue.Convert<T>(this[key]);
        }

        /// <inheritdoc/>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
