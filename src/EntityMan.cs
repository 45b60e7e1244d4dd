/*
 * Looks up entity prefabs by short index in an inspector-assigned array, returning null for
 * out-of-range indexes or, in the generic form, for a type mismatch.
 */
using UnityEngine;


public class EntityMan : MonoBehaviour {

    [SerializeField]
    private ShEntity[] entityArray;

    public ShEntity GetEntity(short index)
    {
        if (index >= 0 && index < entityArray.Length)
        {
            return entityArray[index];
        }
        return null;
    }

    public T GetEntity<T>(short index) where T : ShEntity
    {
        return GetEntity(index) as T;
    }

    public int GetEntityIndex(ShEntity entity)
    {
        return entity.index;
    }
}
