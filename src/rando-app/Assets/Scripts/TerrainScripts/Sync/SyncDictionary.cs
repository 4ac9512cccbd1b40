using System;
using System.Collections.Generic;
 

namespace Terrain_AutoDDS
{
    /// <summary>
    /// Every member takes syncLock, so each call is atomic on its own. A ContainsKey followed by
    /// the indexer is still two separate locked calls.
    /// </summary>
    public class SyncDictionary<tkey,tvalue>
    {
        readonly object syncLock = new object();
        

        Dictionary<tkey,tvalue> dict;
        /// <summary>
        /// Mirrors the keys of dict; every mutation updates both under the same lock.
        /// </summary>
        HashSet<tkey> keyset;


        public tvalue this[tkey key]
        {
            get
            {
                lock(syncLock)
                {
                    // A missing key throws KeyNotFoundException.
                    return dict[key];
                }
            }
            set
            {
                lock(syncLock)
                {
                    // Set adds or overwrites. Add below throws ArgumentException on a duplicate,
                    // before keyset is touched.
                    dict[key] = value;
                    keyset.Add(key);
                }
            }
        }

        /// <summary>Number of entries in the dictionnary.
        /// </summary>
        public int Count
        {
            get
            {
                lock(syncLock)
                {
                    return this.dict.Count;
                }
            }
        }


        public bool ContainsKey(tkey item)
        {
            lock(syncLock)
            {
                return this.keyset.Contains(item);
            }
        }

        /// <summary>Create a dictionnary synchronized on key and entry.
        /// </summary>
        public SyncDictionary(int initSize = 10)
        {
            dict = new Dictionary<tkey,tvalue>(initSize);
            keyset = new HashSet<tkey>();
        }

        /// <summary>Adds an entry to the dictionnary.
        /// </summary>
        /// <param name="key">Key value</param>
        /// <param name="val">Entry value</param>
        public void Add(tkey key, tvalue val)
        {
            lock(syncLock)
            {
                this.dict.Add(key, val);
                this.keyset.Add(key);
            }
        }


        /// <summary>Removes an entry from the dictionnary with the given key
        /// </summary>
        /// <param name="key">Key to remove from the dictionnary </param>
        public void Remove(tkey key)
        {
            lock(syncLock)
            {
                // Removing an absent key is a no-op for both collections.
                this.dict.Remove(key);
                this.keyset.Remove(key);
            }
        }

        /// <summary>Removes all elements from the dictionnary
        /// </summary>
        public void Clear()
        {
            lock(syncLock)
            {
                this.dict.Clear();
                this.keyset.Clear();
            }
        }


        /// <summary>Return a snapshot of the keys of this dictionary.</summary>
        /// <returns></returns>
        public tkey[] GetKeysArray()
        {
            lock (syncLock)
            {
                // Copied under the lock, so the array is a consistent snapshot that later changes
                // don't affect.
                tkey[] keysArray = new tkey[this.dict.Keys.Count];
                this.dict.Keys.CopyTo(keysArray,0);

                return keysArray;
            }
        }

    }
}
