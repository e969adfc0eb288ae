/*
 * Provides a key-value dictionary that implements IDictionary by handing storage to a BackingMap
 * of key-value pairs, with most reads and writes guarded by one private lock. Every insert goes
 * through the pair-based Add, which removes any existing entry for the key before adding. This
 * makes the indexer setter act as a replace. Keys and Values return list copies taken under the
 * lock, and the pair-based Contains and Remove look only at the key.
 */
using System;
using System.Collections.Generic;

namespace tordaVel.Player
{
    public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {

        readonly BackingMap<TKey, TValue> map = new BackingMap<TKey, TValue>();
        /// <summary>
        /// Single monitor shared by all locked members. C# lock is reentrant, so the indexer setter
        /// can call Add, which takes this lock again, on the same thread.
        /// </summary>
        readonly object thisLock = new object();

        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePair<TKey, TValue>(key, value));

        }

        public override string ToString()
        {
            return map.ToString();
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (thisLock)
                {
                    var item = map[key];
                    return item.Value;
                }

            }
            set
            {
                lock (thisLock)
                {
                    Add(key, value);

                }
            }
        }

        public int Count
        {
            get
            {
                lock (thisLock)
                {
                    return map.Count;
                }

            }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        public ICollection<TKey> Keys
        {
            get
            {
                lock (thisLock)
                {
                    // Built as a separate list under the lock, so callers can keep or change it
                    // without touching the map or seeing later changes.
                    var keys = new List<TKey>();
                    foreach (var keyValuePair in map)
                    {
                        keys.Add(keyValuePair.Key);
                    }
                    return keys;
                }

            }
        }
        public ICollection<TValue> Values
        {
            get
            {
                lock (thisLock)
                {
                    var values = new List<TValue>();
                    foreach (var keyValuePair in map)
                    {
                        values.Add(keyValuePair.Value);

                    }
                    return values;
                }

            }
        }


        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (thisLock)
            {
                // Removing first means adding a key that is already present replaces its pair
                // instead of storing a second one. Remove returns false for an absent key, and
                // that result is ignored here.
                Remove(item.Key);
                map.Add(item);
            }
        }

        public void Clear()
        {
            lock (thisLock)
            {
                map.Clear();
            }
        }

        /// <summary>
        /// Matches on the key alone, so a pair with the same key but a different value still counts
        /// as contained.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ContainsKey(item.Key);
        }

        public bool ContainsKey(TKey key)
        {
            lock (thisLock)
            {
                return map.Contains(key);
            }

        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (thisLock)
            {
                map.CopyTo(array, arrayIndex);
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return map.GetEnumerator();

        }

        /// <summary>
        /// Deletes the entry for item.Key even when the stored value differs from item.Value.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (thisLock)
            {
                // The check and the read run under one lock, so no other locked call can remove
                // the key between them. An absent key yields default(TValue), for example 0 when
                // TValue is int.
                if (map.Contains(key))
                {
                    value = map[key].Value;
                    return true;
                }
                value = default(TValue);
                return false;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return map.GetEnumerator();
        }
        public bool Remove(TKey key)
        {
            lock (thisLock)
            {
                return map.Remove(key);

            }
        }
    }


}
