/*
 * Caches one Material per shader name. Get builds the material on the first request and returns
 * the same instance after that. Dispose destroys every cached material.
 */
namespace UnityEngine.PostProcessing
{
    using System;
    using System.Collections.Generic;

    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // A missing shader throws and nothing is cached, so a later Get for that name
                // calls Shader.Find again.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last '/', so "Hidden/Bloom" becomes
                // "PostFX - Bloom". With no slash, LastIndexOf returns -1 and the whole name is
                // kept.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            foreach (var material in m_Materials.Values)
                GraphicsUtils.Destroy(material);

            // Once cleared, the factory can be reused, and a later Get builds new materials.
            m_Materials.Clear();
        }
    }
}
