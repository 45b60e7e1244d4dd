using System.Collections.Generic;

/// <summary>
/// A dictionary keyed by three values at once. Enumerating it gives the values. Setting a key that
/// is not there adds it; getting one that is not there throws, as Dictionary does.
/// </summary>
public class MultiDictionary<K1, K2, K3, V>
{
    private Dictionary<(K1, K2, K3), V> dictionary = new Dictionary<(K1, K2, K3), V>();

    public V this[K1 key1, K2 key2, K3 key3]
    {
        get { return dictionary[(key1, key2, key3)]; }
        set { dictionary[(key1, key2, key3)] = value; }
    }

    public bool ContainsKey(K1 key1, K2 key2, K3 key3)
    {
        return dictionary.ContainsKey((key1, key2, key3));
    }

    public bool Remove(K1 key1, K2 key2, K3 key3)
    {
        return dictionary.Remove((key1, key2, key3));
    }

    public void Clear()
    {
        dictionary.Clear();
    }

    /// <summary>
    /// The dictionary must not change while it is being enumerated.
    /// </summary>
    public MultiDictionaryEnum<K1, K2, K3, V> GetEnumerator()
    {
        return new MultiDictionaryEnum<K1, K2, K3, V>(dictionary.Values.GetEnumerator());
    }
}
