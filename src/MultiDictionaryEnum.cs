using System.Collections.Generic;

/// <summary>
/// Walks the values of a MultiDictionary: MoveNext, then Current, as foreach does.
/// </summary>
public struct MultiDictionaryEnum<K1, K2, K3, V>
{
    private Dictionary<(K1, K2, K3), V>.ValueCollection.Enumerator values;

    public MultiDictionaryEnum(Dictionary<(K1, K2, K3), V>.ValueCollection.Enumerator values)
    {
        this.values = values;
    }

    public V Current
    {
        get { return values.Current; }
    }

    public bool MoveNext()
    {
        return values.MoveNext();
    }
}
