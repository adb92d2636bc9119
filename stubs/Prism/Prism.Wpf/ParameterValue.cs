// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Prism
{
    /// <summary>
    /// Typed lookup shared by navigation and dialog parameters.
    /// </summary>
    internal static class ParameterValue
    {
        internal static object Find(IEnumerable<KeyValuePair<string, object>> entries, string key)
        {
            foreach (KeyValuePair<string, object> entry in entries)
            {
                if (entry.Key == key)
                {
                    return entry.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// The value as T: default when missing or null, converted when it is IConvertible.
        /// </summary>
        internal static T Convert<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            if (value == null)
            {
                return default;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)(value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value));
            }

            return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
