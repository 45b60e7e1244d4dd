// Stand-in for the Unity engine: network and node ids reported with a connection.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }

    public enum NodeID : ushort
    {
        Invalid = 0
    }
}
