// Part of the engine stand-in (replaces Unity): Shader, found by name, and the ids of shader property names.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly List<string> propertyNames = new List<string>();

        /// <summary>The shader of that name. The stand-in builds every shader asked for: it draws with none of them.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>The same id for the same name for the whole run, as the engine gives.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
            {
                id = propertyNames.Count;
                propertyIds[name] = id;
                propertyNames.Add(name);
            }
            return id;
        }

        internal static string PropertyName(int id)
        {
            return id >= 0 && id < propertyNames.Count ? propertyNames[id] : string.Empty;
        }
    }
}
