// Stand-in for the Unity engine: the legacy network class (only its send rate is used).
namespace UnityEngine
{
    public static class Network
    {
        public static float sendRate { get; set; } = 15f;
    }
}
