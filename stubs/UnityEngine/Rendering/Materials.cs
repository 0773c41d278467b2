// Stand-in for Unity's UnityEngine.Material, MaterialPropertyBlock and Shader: property stores keyed by Shader.PropertyToID ids; nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Holds the float, vector and texture values of a material or property block.
    /// Kept in serialized lists, so a field-by-field copy of the owner copies the values too.
    /// </summary>
    [Serializable]
    internal class StandInPropertySheet
    {
        [Serializable]
        internal struct FloatEntry
        {
            public int id;
            public float value;
        }

        [Serializable]
        internal struct VectorEntry
        {
            public int id;
            public Vector4 value;
        }

        [Serializable]
        internal struct TextureEntry
        {
            public int id;
            public Texture value;
        }

        [SerializeField] private List<FloatEntry> _floats = new List<FloatEntry>();
        [SerializeField] private List<VectorEntry> _vectors = new List<VectorEntry>();
        [SerializeField] private List<TextureEntry> _textures = new List<TextureEntry>();

        private List<FloatEntry> Floats => _floats ?? (_floats = new List<FloatEntry>());
        private List<VectorEntry> Vectors => _vectors ?? (_vectors = new List<VectorEntry>());
        private List<TextureEntry> Textures => _textures ?? (_textures = new List<TextureEntry>());

        public void SetFloat(int id, float value)
        {
            List<FloatEntry> list = Floats;
            FloatEntry entry = new FloatEntry { id = id, value = value };
            int index = list.FindIndex(e => e.id == id);
            if (index >= 0)
            {
                list[index] = entry;
            }
            else
            {
                list.Add(entry);
            }
        }

        public void SetVector(int id, Vector4 value)
        {
            List<VectorEntry> list = Vectors;
            VectorEntry entry = new VectorEntry { id = id, value = value };
            int index = list.FindIndex(e => e.id == id);
            if (index >= 0)
            {
                list[index] = entry;
            }
            else
            {
                list.Add(entry);
            }
        }

        public bool TryGetVector(int id, out Vector4 value)
        {
            int index = Vectors.FindIndex(e => e.id == id);
            value = index >= 0 ? Vectors[index].value : new Vector4(0f, 0f, 0f, 0f);
            return index >= 0;
        }

        public void SetTexture(int id, Texture value)
        {
            List<TextureEntry> list = Textures;
            TextureEntry entry = new TextureEntry { id = id, value = value };
            int index = list.FindIndex(e => e.id == id);
            if (index >= 0)
            {
                list[index] = entry;
            }
            else
            {
                list.Add(entry);
            }
        }

        public void Clear()
        {
            Floats.Clear();
            Vectors.Clear();
            Textures.Clear();
        }

        public void CopyFrom(StandInPropertySheet other)
        {
            Clear();
            if (other == null)
            {
                return;
            }
            Floats.AddRange(other.Floats);
            Vectors.AddRange(other.Vectors);
            Textures.AddRange(other.Textures);
        }
    }

    public class Shader : Object
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        static Shader()
        {
            Engine.Resetting += () =>
            {
                lock (s_lock)
                {
                    s_found.Clear();
                }
            };
        }

        private Shader()
        {
        }

        /// <summary>
        /// There are no shader files here, so every name finds a placeholder shader of that name
        /// (the same one each time until the world is reset).
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (s_lock)
            {
                Shader shader;
                if (!s_found.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader();
                    shader.name = name;
                    s_found[name] = shader;
                }
                return shader;
            }
        }

        /// <summary>
        /// The same name always gives the same id for the life of the process.
        /// </summary>
        public static int PropertyToID(string name)
        {
            string key = name ?? string.Empty;
            lock (s_lock)
            {
                int id;
                if (!s_propertyIds.TryGetValue(key, out id))
                {
                    id = s_propertyIds.Count + 1;
                    s_propertyIds[key] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        [SerializeField] private Shader _shader;
        [SerializeField] private StandInPropertySheet _properties = new StandInPropertySheet();

        private StandInPropertySheet Properties => _properties ?? (_properties = new StandInPropertySheet());

        // For reflection-based copies only; code builds materials from a shader or a material.
        private Material()
        {
        }

        public Material(Shader shader)
        {
            _shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            _shader = source._shader;
            Properties.CopyFrom(source.Properties);
            name = source.name;
        }

        /// <summary>
        /// The values are stored, but this Material has no getters, so they can only be carried on
        /// by copying through new Material(source). Unity's Material can also read them back with
        /// GetFloat, GetVector and GetTexture.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            Properties.SetFloat(nameID, value);
        }

        public void SetVector(string name, Vector4 value)
        {
            SetVector(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            Properties.SetVector(nameID, value);
        }

        public void SetTexture(string name, Texture value)
        {
            SetTexture(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            Properties.SetTexture(nameID, value);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly StandInPropertySheet _properties = new StandInPropertySheet();

        internal StandInPropertySheet Properties => _properties;

        public void SetFloat(int nameID, float value)
        {
            _properties.SetFloat(nameID, value);
        }

        public void SetVector(string name, Vector4 value)
        {
            SetVector(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            _properties.SetVector(nameID, value);
        }

        public Vector4 GetVector(int nameID)
        {
            Vector4 value;
            _properties.TryGetVector(nameID, out value);
            return value;
        }
    }
}
