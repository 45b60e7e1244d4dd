// Stand-in for the Unity engine: AudioListener, with the global volume.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
