// Stand-in for the Unity engine: Light and LensFlare, which keep their values and light nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class LensFlare : Behaviour
    {
    }
}
