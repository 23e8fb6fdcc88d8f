// Stand-in of the Unity engine: Shader (plain: a name; Find gives a shader of that name, one per name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader shader;
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader(name);
                    shaders[name] = shader;
                }
            }
            return shader;
        }
    }
}
