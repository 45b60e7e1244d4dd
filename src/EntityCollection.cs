using System.Collections.ObjectModel;

/// <summary>
/// The networked entities, kept in the order they were added and found by their ID. The ID must be
/// set before Add and must not change while the entity is in the collection; adding a second
/// entity with the same ID throws.
/// </summary>
public class EntityCollection : KeyedCollection<short, ShEntity>
{
    protected override short GetKeyForItem(ShEntity entity)
    {
        return entity.ID;
    }
}
