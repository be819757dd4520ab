// Stand-in for UnityEngine's renderers and mesh holders (Renderer, MeshRenderer, SpriteRenderer, LineRenderer, TextMesh,
// MeshFilter) and UnityEngine.Rendering's enums: data holders, nothing is drawn.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        BlendProbesAndSkybox = 2,
        Simple = 3
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2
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
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1]; else _sharedMaterials = (Material[])_sharedMaterials.Clone(); _sharedMaterials[0] = value; _instanced = false; }
        }

        public Material[] sharedMaterials { get { return (Material[])_sharedMaterials.Clone(); } set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; } }

        /// <summary>Like Unity: the first read makes the renderer's own copies of its shared materials.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; _instanced = true; }
        }

        void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            _sharedMaterials = _sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }

        /// <summary>World-space bounds of the mesh (MeshFilter) or sprite; a point at the position otherwise.</summary>
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return TransformBounds(mf.sharedMesh.bounds);
                return new Bounds(transform.position, Vector3.zero);
            }
        }

        internal Bounds TransformBounds(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 mn = local.min, mx = local.max;
            Bounds b = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }

        public override Bounds bounds
        {
            get { return sprite == null ? new Bounds(transform.position, Vector3.zero) : TransformBounds(sprite.bounds); }
        }
    }

    public enum LineAlignment
    {
        View = 0,
        Local = 1
    }

    public partial class LineRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool loop { get; set; }
        public LineAlignment alignment { get; set; }

        public void SetPositions(Vector3[] positions) { }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public partial class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void Clear() { }
    }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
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
