// Stand-in for the Unity engine: Camera, which keeps its view settings and draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool allowMSAA { get; set; } = true;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, else null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in Engine.FindAll(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }
    }
}
