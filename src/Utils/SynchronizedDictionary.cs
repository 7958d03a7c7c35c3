/*
 * Wraps a Dictionary so every read and write takes the same private lock; enumeration walks a copy
 * made under that lock, so later changes neither appear in nor break a running loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DalroNia.Utils
{
    /// <summary>
    /// 线程安全的字典（读写均加锁，枚举时取快照）
    /// </summary>
    [Serializable]
    public class SynchronizedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        private readonly object sync = new object();

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException as the wrapped Dictionary does;
            // TryGetValue probes without throwing.
            get { lock (sync) { return dictionary[key]; } }
            set { lock (sync) { dictionary[key] = value; } }
        }

        public bool ContainsKey(TKey key)
        {
            lock (sync) { return dictionary.ContainsKey(key); }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (sync) { return dictionary.TryGetValue(key, out value); }
        }

        public bool Remove(TKey key)
        {
            lock (sync) { return dictionary.Remove(key); }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            List<KeyValuePair<TKey, TValue>> snapshot;
            // Copying under the lock and enumerating outside it keeps the lock from being held for
            // the whole loop.
            lock (sync) { snapshot = new List<KeyValuePair<TKey, TValue>>(dictionary); }
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
