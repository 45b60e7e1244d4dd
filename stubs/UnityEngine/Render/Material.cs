// Stand-in for the Unity engine: Material, a shader with a colour and a main texture.
namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy, as Renderer.materials makes for its own use.</summary>
        internal Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name + " (Instance)";
        }
    }
}
