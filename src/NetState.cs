using UnityEngine;

/// <summary>
/// One recorded pose of a physical entity at a time. A class, so a state taken from a queue or
/// held in a field can be changed in place.
/// </summary>
public class NetState
{
    public float timestamp;
    public Vector3 position;
    public Quaternion rotation;
    public byte stance;

    public NetState()
    {
    }

    public NetState(float timestamp, Vector3 position, Quaternion rotation, byte stance)
    {
        Set(timestamp, position, rotation, stance);
    }

    public void Set(NetState other)
    {
        Set(other.timestamp, other.position, other.rotation, other.stance);
    }

    public void Set(float timestamp, Vector3 position, Quaternion rotation, byte stance)
    {
        this.timestamp = timestamp;
        this.position = position;
        this.rotation = rotation;
        this.stance = stance;
    }
}
