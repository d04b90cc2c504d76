// Stand-in for Photon Fusion's NetworkDictionary: a dictionary kept by the state authority.
using System.Collections.Generic;

namespace Fusion
{
    public class NetworkDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        public int Count => _items.Count;

        /// <summary>
        /// False when the key is already there.
        /// </summary>
        public bool Add(TKey key, TValue value) => _items.TryAdd(key, value);

        public bool TryGet(TKey key, out TValue value) => _items.TryGetValue(key, out value);

        public bool Remove(TKey key) => _items.Remove(key);

        public TValue Set(TKey key, TValue value) => _items[key] = value;

        public bool ContainsKey(TKey key) => _items.ContainsKey(key);
    }
}
