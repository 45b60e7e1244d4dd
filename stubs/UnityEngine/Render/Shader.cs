// Stand-in for the Unity engine: Shader, known by name only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            // This stub creates and caches a shader for any unknown name, whereas Unity's
            // Shader.Find returns null for a name it cannot find.
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }
    }
}
