// Stand-in for UnityEngine's renderers and mesh holders (Renderer, MeshRenderer, SpriteRenderer,
// MeshFilter) and UnityEngine.Rendering's enums: data holders, nothing is drawn.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0
    }

    public enum ReflectionProbeUsage
    {
        Off = 0
    }

    public enum LightProbeUsage
    {
        Off = 0
    }
}

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        bool _enabled = true;
        Material[] _sharedMaterials = new Material[0];
        [NonSerialized] bool _instanced;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public int sortingOrder { get; set; }
        /// <summary>
        /// These three start at Off in this stub, and receiveShadows starts at false, while a
        /// MeshRenderer added in Unity casts and receives shadows by default.
        /// </summary>
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1]; else _sharedMaterials = (Material[])_sharedMaterials.Clone(); _sharedMaterials[0] = value; _instanced = false; }
        }

        /// <summary>Like Unity: the first read makes the renderer's own copies of its shared materials.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instanced = true; }
        }

        void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            _sharedMaterials = _sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public partial class MeshFilter : Component
    {
        Mesh _mesh;
        [NonSerialized] bool _instanced;

        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; _instanced = false; } }

        /// <summary>Like Unity: the first read of a shared mesh makes the filter's own copy.</summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null) { _mesh = new Mesh(); _instanced = true; }
                else if (!_instanced) { _mesh = (Mesh)Object.Instantiate(_mesh); _mesh.name = _mesh.name.Replace("(Clone)", "") + " Instance"; _instanced = true; }
                return _mesh;
            }
            set { _mesh = value; _instanced = true; }
        }
    }
}
