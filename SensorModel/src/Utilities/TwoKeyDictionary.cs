/*
 * Dictionary keyed by a Tuple of two values, with overloads that build the tuple; Tuple compares
 * items by value, so equal key pairs address one entry.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    // This is a convenience class, allowing creation of two keyed dictionaries.
    public class TwoKeyDictionary<TKey1, TKey2, TValue>
        : Dictionary<Tuple<TKey1, TKey2>, TValue>
    {
        public static Tuple<TKey1, TKey2> Key(TKey1 key1, TKey2 key2)
        {
            return new Tuple<TKey1, TKey2>(key1, key2);
        }

        public TValue this[TKey1 key1, TKey2 key2]
        {
            get { return this[Key(key1, key2)]; }
            set { this[Key(key1, key2)] = value; }
        }

        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            // Throws ArgumentException if the pair is already present.
            Add(Key(key1, key2), value);
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            return ContainsKey(Key(key1, key2));
        }

        public void Remove(TKey1 key1, TKey2 key2)
        {
            // Removing an absent pair does nothing, and unlike Dictionary.Remove no result is
            // returned.
            if (ContainsKey(key1, key2))
            {
                Remove(Key(key1, key2));
            }   
        }
    }
}
