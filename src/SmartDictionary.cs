/*
 * Dictionary wrapper whose indexer returns default(V), such as 0 or null, for a missing key
 * instead of throwing. Its setter adds a new key or overwrites an existing one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmartDictionary<K, V> {
    private Dictionary<K, V> internalDictionary = new Dictionary<K, V>();

    public V this[K key] {
        get {
            if (internalDictionary.ContainsKey(key)) {
                return internalDictionary[key];
            } else {
                return default(V);
            }
        }
        set {
            if (internalDictionary.ContainsKey(key)) {
                internalDictionary[key] = value;
            } else {
                internalDictionary.Add(key, value);
            }
        }
    }
}
