/*
 * Dictionary keyed by a Tuple of three values, with overloads that build the tuple; Tuple compares
 * its items by value, so equal key parts reach the same entry.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    // This is a convenience class, allowing creation of three keyed dictionaries.
    public class ThreeKeyDictionary<TKey1, TKey2, TKey3, TValue>
        : Dictionary<Tuple<TKey1, TKey2, TKey3>, TValue>
    {
        public static Tuple<TKey1, TKey2, TKey3> Key(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            return new Tuple<TKey1, TKey2, TKey3>(key1, key2, key3);
        }

        public TValue this[TKey1 key1, TKey2 key2, TKey3 key3]
        {
            // A missing combination throws KeyNotFoundException, while the setter adds or
            // replaces.
            get { return this[Key(key1, key2, key3)]; }
            set { this[Key(key1, key2, key3)] = value; }
        }

        public void Add(TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            Add(Key(key1, key2, key3), value);
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            return ContainsKey(Key(key1, key2, key3));
        }
    }
}
