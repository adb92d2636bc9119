/*
 * Stores per-KcpDataType values in two dictionaries. The Session type maps to an IntPtr store, and
 * every other type maps to a string store. GetValue and Remove pick the store by that rule, and a
 * missing key yields IntPtr.Zero or string.Empty. GetValue returns object, so callers cast
 * according to the type they asked for.
 */
using System;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.P2PCommunication
{
    internal class KcpCache
    {
        /// <summary>
        /// String values for every type except Session.
        /// </summary>
        private Dictionary<KcpDataType, string> _cache;

        /// <summary>
        /// IntPtr values, which GetValue and Remove read only for Session.
        /// </summary>
        private Dictionary<KcpDataType, IntPtr> _ptrCache;

        public KcpCache()
        {
            _cache = new Dictionary<KcpDataType, string>();
            _ptrCache = new Dictionary<KcpDataType, IntPtr>();
        }

        /// <summary>
        /// Inserts the value or overwrites an existing one.
        /// </summary>
        public void SetValue(KcpDataType type, string value)
        {
            if (_cache.ContainsKey(type))
            {
                _cache[type] = value;
            }
            else
            {
                _cache.Add(type, value);
            }
        }

        /// <summary>
        /// Any type can be written here, but only Session is read back from this store.
        /// </summary>
        public void SetValue(KcpDataType type, IntPtr value)
        {
            if (_ptrCache.ContainsKey(type))
            {
                _ptrCache[type] = value;
            }
            else
            {
                _ptrCache.Add(type, value);
            }
        }

        public object GetValue(KcpDataType type)
        {
            if (type == KcpDataType.Session)
            {
                if (!_ptrCache.ContainsKey(type))
                {
                    return IntPtr.Zero;
                }

                return _ptrCache[type];
            }

            if (!_cache.ContainsKey(type))
            {
                return string.Empty;
            }

            return _cache[type];
        }

        /// <summary>
        /// Removing a key that is absent does nothing.
        /// </summary>
        public void Remove(KcpDataType type)
        {
            if (type == KcpDataType.Session)
            {
                if (_ptrCache.ContainsKey(type))
                {
                    _ptrCache.Remove(type);
                }

                return;
            }

            if (_cache.ContainsKey(type))
            {
                _cache.Remove(type);
            }
        }

        /// <summary>
        /// Only drops the stored IntPtr values, and frees nothing they point to.
        /// </summary>
        public void ClearCache()
        {
            _cache.Clear();
            _ptrCache.Clear();
        }
    }
}
