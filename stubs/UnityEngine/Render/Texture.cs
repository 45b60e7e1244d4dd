// Stand-in for the Unity engine: textures, blank placeholders of a given size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y)
        {
            return Color.white;
        }
    }
}
