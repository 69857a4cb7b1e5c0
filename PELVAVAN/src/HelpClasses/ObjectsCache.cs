/*
 * Keeps up to MaxCacheSize values by key and, when full, evicts the entry whose last use is
 * oldest. cacheDict holds the values, and cacheHistory holds the tick count of each key's last Add
 * or Get; the two dictionaries always hold the same keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace PELVAVAN.HelpClasses
{
    class ObjectsCache<K, T> : IEnumerable<T>
    {
        public int MaxCacheSize { get; set; }
        private Dictionary<K, long> cacheHistory = new Dictionary<K, long>();
        private Dictionary<K, T> cacheDict = new Dictionary<K, T>();

        public ObjectsCache(int cacheSize = 15)
        {
            MaxCacheSize = cacheSize;
        }

        public bool Add(K name, T value)
        {
            // Special call for a preventing re-add of object
            if (cacheDict.ContainsKey(name))
                return false;

            // If count of objects after addition is greater then max cache, then
            // we need to remove old object and then add 
            // else just add
            if (cacheDict.Count + 1 > MaxCacheSize)
            {
                // With MaxCacheSize 15 and 15 entries, adding a sixteenth first removes the least
                // recently used key. With MaxCacheSize 0 or less and an empty cache there is
                // nothing to remove, so Add throws.
                if (removeOldObject())
                {
                    add_(name, value);
                    return true;
                }
                else
                {
                    throw new Exception("Can't remove old object from cache.");
                }
            }
            else
            {
                add_(name, value);
                return true;
            }
        }

        public T Get(K name)
        {
            // The dictionary indexer throws KeyNotFoundException for a missing key, so only a
            // successful read refreshes the entry's timestamp.
            T obj = cacheDict[name];
            cacheHistory[name] = DateTime.Now.Ticks;
            return obj;
        }

        public T TryGet(K name)
        {
            if (cacheDict.ContainsKey(name))
            {
                return Get(name);
            }
            // For a missing key this returns default(T), which cannot be told apart from a stored
            // default value.
            return default(T);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Enumerating leaves the timestamps alone, so it does not change which entry is
            // evicted next.
            return cacheDict.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return cacheDict.Values.GetEnumerator();
        }

        private void checkInvariants()
        {
        }

        private bool removeOldObject()
        {
            if (cacheHistory.Count > 0)
            {
                // Find an oldest cached object
                var lambda = from pair in cacheHistory orderby pair.Value select pair;
                // Get first key of the oldest object
                K key = lambda.First().Key;
                remove_(key);
                return true;
            }
            return false;
        }

        private void remove_(K key)
        {
            cacheDict.Remove(key);
            cacheHistory.Remove(key);
        }

        private void add_(K name, T value)
        {
            cacheHistory.Add(name, DateTime.Now.Ticks);
            cacheDict.Add(name, value);
        }
    }
}
