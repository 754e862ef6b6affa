// Part of the engine stand-in (replaces Unity): Material, which keeps its shader and its properties by name and draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [Serializable]
        private class FloatProperty
        {
            public string name;
            public float value;
        }

        // Colors and vectors share one table, as in the engine.
        [Serializable]
        private class VectorProperty
        {
            public string name;
            public Vector4 value;
        }

        [Serializable]
        private class TextureProperty
        {
            public string name;
            public Texture texture;
            public Vector2 scale = Vector2.one;
        }

        [SerializeField] private Shader shaderValue;
        [SerializeField] private bool enableInstancingValue;
        [SerializeField] private List<FloatProperty> floats = new List<FloatProperty>();
        [SerializeField] private List<VectorProperty> vectors = new List<VectorProperty>();
        [SerializeField] private List<TextureProperty> textures = new List<TextureProperty>();

        // For Instantiate.
        private Material() { }

        public Material(Shader shader)
        {
            shaderValue = shader;
        }

        /// <summary>A copy of the material: its shader and every property.</summary>
        public Material(Material source)
        {
            name = source.name;
            shaderValue = source.shaderValue;
            enableInstancingValue = source.enableInstancingValue;
            foreach (FloatProperty p in source.floats)
            {
                floats.Add(new FloatProperty { name = p.name, value = p.value });
            }
            foreach (VectorProperty p in source.vectors)
            {
                vectors.Add(new VectorProperty { name = p.name, value = p.value });
            }
            foreach (TextureProperty p in source.textures)
            {
                textures.Add(new TextureProperty { name = p.name, texture = p.texture, scale = p.scale });
            }
        }

        public Shader shader
        {
            get { return shaderValue; }
            set { shaderValue = value; }
        }

        public bool enableInstancing
        {
            get { return enableInstancingValue; }
            set { enableInstancingValue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        private static T Find<T>(List<T> list, Func<T, string> nameOf, string name) where T : class
        {
            foreach (T item in list)
            {
                if (nameOf(item) == name)
                {
                    return item;
                }
            }
            return null;
        }

        public float GetFloat(string name)
        {
            FloatProperty p = Find(floats, f => f.name, name);
            return p != null ? p.value : 0f;
        }

        public float GetFloat(int nameID) { return GetFloat(Shader.PropertyName(nameID)); }

        public void SetFloat(string name, float value)
        {
            FloatProperty p = Find(floats, f => f.name, name);
            if (p == null)
            {
                floats.Add(new FloatProperty { name = name, value = value });
            }
            else
            {
                p.value = value;
            }
        }

        public void SetFloat(int nameID, float value) { SetFloat(Shader.PropertyName(nameID), value); }

        public Vector4 GetVector(string name)
        {
            VectorProperty p = Find(vectors, v => v.name, name);
            return p != null ? p.value : default(Vector4);
        }

        public void SetVector(string name, Vector4 value)
        {
            VectorProperty p = Find(vectors, v => v.name, name);
            if (p == null)
            {
                vectors.Add(new VectorProperty { name = name, value = value });
            }
            else
            {
                p.value = value;
            }
        }

        public Color GetColor(string name)
        {
            Vector4 v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetColor(string name, Color value)
        {
            SetVector(name, new Vector4(value.r, value.g, value.b, value.a));
        }

        private TextureProperty TextureSlot(string name)
        {
            TextureProperty p = Find(textures, t => t.name, name);
            if (p == null)
            {
                p = new TextureProperty { name = name };
                textures.Add(p);
            }
            return p;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            TextureSlot(name).scale = value;
        }

        /// <summary>Activates a pass for drawing with GL: there is always one, and nothing is drawn.</summary>
        public bool SetPass(int pass)
        {
            return pass == 0;
        }
    }
}
