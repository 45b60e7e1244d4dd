// Stand-in for the Unity engine: the rendering paths a camera can be set to.
namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        Forward = 1,
        DeferredShading = 3
    }
}
