// Stand-in for the Unity engine: legacy master-server entry (only the name is used).
namespace UnityEngine
{
    public class HostData
    {
    }
}
