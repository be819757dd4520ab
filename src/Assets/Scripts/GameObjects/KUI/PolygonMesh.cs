/*
 * Renders a flat polygon as a generated mesh, tinted either by per-vertex colors or by a private
 * copy of a shared material. Property setters only record pending work in a dirty-flag byte.
 * Update calls UpdateView each frame, which rebuilds the mesh and material for the set flags and
 * then clears them. Awake forces both rebuilds so a loaded object shows its serialized data. The
 * generated mesh and any cloned material are hidden from saving and destroyed with the component.
 */
using System;
using UnityEngine;
using Alpha;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PolygonMesh : MonoBehaviour
{
  /// <summary>
  /// Bit set of pending rebuilds; both bits may be set at once, and None lets UpdateView return
  /// early.
  /// </summary>
  [Flags]
  private enum DirtyFlags : byte
  {
    None           = 0,
    UpdateMesh     = 1 << 0,
    UpdateMaterial = 1 << 1
  }

  [SerializeField, HideInInspector]
  private Vector3[] _vertices;

  [SerializeField, HideInInspector]
  private int[] _triangles;

  [SerializeField, HideInInspector]
  private PolygonColorMode _colorMode;

  [SerializeField]
  private Color _color = Color.white;

  private Mesh     _mesh;
  private Material _material;

  private MeshFilter   _meshFilter;
  private MeshRenderer _meshRenderer;

  private DirtyFlags _dirty;

  public MeshFilter Filter
  {
    get
    {
      if (_meshFilter == null)
        _meshFilter = GetComponent<MeshFilter>();

      return _meshFilter;
    }
  }

  public MeshRenderer Renderer
  {
    get
    {
      if (_meshRenderer == null)
        _meshRenderer = GetComponent<MeshRenderer>();

      return _meshRenderer;
    }
  }

  /// <summary>
  /// Shadow, probe and reflection features are switched off before the first forced build.
  /// </summary>
  private void Awake()
  {
    Renderer.reflectionProbeUsage    = UnityEngine.Rendering.ReflectionProbeUsage.Off;
    Renderer.shadowCastingMode       = UnityEngine.Rendering.ShadowCastingMode.Off;
    Renderer.receiveShadows          = false;
    Renderer.lightProbeUsage         = UnityEngine.Rendering.LightProbeUsage.Off;

    UpdateMesh(true);
    UpdateMaterial(true);
  }

  private void Update()
  {
    UpdateView();
  }

  private void OnDestroy()
  {
    if (_mesh != null)
    {
      // Destroy is deferred in play mode, while edit mode requires DestroyImmediate.
      if (Application.isPlaying)
        Destroy(_mesh);
      else
        DestroyImmediate(_mesh);

      _mesh = null;
    }

    // Only in Material mode is the material a clone owned here; in other modes it is the shared
    // loaded asset and is left alone.
    if (_material != null && _colorMode == PolygonColorMode.Material)
    {
      if (Application.isPlaying)
        Destroy(_material);
      else
        DestroyImmediate(_material);

      _material = null;
    }
  }

  /// <summary>
  /// Inspector edits mark only the part that carries the color: the material in Material mode,
  /// otherwise the mesh.
  /// </summary>
  private void OnValidate()
  {
    if (ColorMode == PolygonColorMode.Material)
      _dirty |= DirtyFlags.UpdateMaterial;
    else
      _dirty |= DirtyFlags.UpdateMesh;
  }

  public Color Color
  {
    get
    {
      return _color;
    }

    set
    {
      _color = value;

      if (_colorMode == PolygonColorMode.Material)
        _dirty |= DirtyFlags.UpdateMaterial;
      else
        _dirty |= DirtyFlags.UpdateMesh;
    }
  }

  public PolygonColorMode ColorMode
  {
    get
    {
      return _colorMode;
    }

    set
    {
      if (_colorMode == value)
        return;

      // Leaving Material mode destroys the per-instance clone; nulling _material makes
      // UpdateMaterial reload it and clone again if the new mode needs that.
      if (_colorMode == PolygonColorMode.Material)
      {
        if (Application.isPlaying)
          Destroy(_material);
        else
          DestroyImmediate(_material);
      }

      _material = null;
      _colorMode = value;

      _dirty |= DirtyFlags.UpdateMaterial;
      _dirty |= DirtyFlags.UpdateMesh;
    }
  }

  public Vector3[] Vertices
  {
    get
    {
      if (_vertices == null)
        return null;

      // A copy is returned, so callers can change the polygon only through the setter.
      Vector3[] v = new Vector3[_vertices.Length];
      Array.Copy(_vertices, v, _vertices.Length);
      return v;
    }

    set
    {
      _vertices = value;
      // Triangles are rebuilt at once, but the mesh only on the next UpdateView.
      _triangles = Triangulator.Triangulate(_vertices, 0);
      _dirty |= DirtyFlags.UpdateMesh;
    }
  }

  public Vector3 Size
  {
    get
    {
      return _mesh.bounds.size;
    }
  }

  public void UpdateView()
  {
    if (_dirty == DirtyFlags.None)
      return;

    UpdateMesh();
    UpdateMaterial();
  }

  public void UpdateMesh(bool force = false)
  {
    if (!force && (_dirty & DirtyFlags.UpdateMesh) == DirtyFlags.None)
      return;

    if (_mesh == null)
    {
      _mesh = new Mesh();
      _mesh.MarkDynamic();
      _mesh.hideFlags = HideFlags.HideAndDontSave;
    }

    // Clearing first drops the old triangles, so assigning a vertex array of a different length
    // leaves no indices out of range.
    _mesh.Clear();
    _mesh.vertices = _vertices;
    _mesh.normals = new Vector3[0];
    _mesh.tangents = new Vector4[0];

    // Every vertex gets the same color; for example, 5 vertices yield 5 copies of _color.
    if (_vertices != null && _colorMode == PolygonColorMode.Vertex)
    {
      var colors = new Color[_vertices.Length];

      for (int i = 0; i < _vertices.Length; i++)
        colors[i] = _color;

      _mesh.colors = colors;
    }

    _mesh.uv = _vertices != null ? new Vector2[_vertices.Length] : null;
    _mesh.triangles = _triangles;
    _mesh.RecalculateBounds();

    if (Filter.sharedMesh != _mesh)
      Filter.sharedMesh = _mesh;

    _dirty &= ~DirtyFlags.UpdateMesh;
  }

  public void UpdateMaterial(bool force = false)
  {
    if (!force && (_dirty & DirtyFlags.UpdateMaterial) == DirtyFlags.None)
      return;

    if (_material == null)
    {
      // Loads the shared asset; in Material mode it is cloned so that setting its color tints only
      // this polygon.
      _material = Resources.Load<Material>("Materials/PolygonMesh");

      if (_colorMode == PolygonColorMode.Material)
      {
        _material = new Material(_material);
        _material.hideFlags = HideFlags.HideAndDontSave;
      }
    }

    if (ColorMode == PolygonColorMode.Material)
      _material.color = _color;

    if (Renderer.sharedMaterial != _material)
      Renderer.sharedMaterial = _material;

    _dirty &= ~DirtyFlags.UpdateMaterial;
  }
}
