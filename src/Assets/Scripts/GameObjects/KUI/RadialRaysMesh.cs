/*
 * Builds a star of flat rays as a vertex-coloured mesh, using a centre vertex plus four vertices
 * per ray. The colour goes from the full colour at the centre, through opacity 0.5 at the gradient
 * shift point, to opacity 0 at the ray tip. _dirty is a level, not a set of flags: 0 means idle, 1
 * means only the colours need rewriting, and 2 means a full rebuild. Setters raise the level, and
 * Update and Load call UpdateView, which chooses the rebuild or the colour pass.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RadialRaysMesh : KGUI
{
  private int _dirty = 0;

  private Mesh _mesh;

  [SerializeField]
  private int _raysCount = 8;

  [SerializeField]
  private float _rayAngle = 30.0f;

  [SerializeField]
  private float _rayLenght = 250.0f;

  [SerializeField, Range(0.0f, 1.0f)]
  private float _gradientShift = 0.5f;

  public static RadialRaysMesh Create()
  {
    var rays = new GameObject("RadialRaysMesh").AddComponent<RadialRaysMesh>();
    return rays;
  }

  public override void Load()
  {
    _dirty = 2;
    UpdateView();

    base.Load();
  }

  public int VerticesCount
  {
    get
    {
      if (_mesh != null)
        return _mesh.vertexCount;

      return 0;
    }
  }

  private void RebuildMesh()
  {
    if (_mesh == null)
    {
      _mesh = new Mesh();
      _mesh.MarkDynamic();
    }

    // Each ray is centred on 2*pi*i/count and spans half the ray angle on either side. With 8 rays
    // at 30 degrees, the centres are 45 degrees apart and each ray covers 30 degrees.
    float halfAngle = _rayAngle*Mathf.Deg2Rad*0.5f;

    var transparent = (Color32)Help.SetOpacity(_color, 0.5f);
    var target      = (Color32)Help.SetOpacity(_color, 0.0f);

    // Each ray has an inner and an outer point on each edge and three triangles: one fan triangle
    // from the centre plus a two-triangle outer quad, hence 9 indices. Eight rays give 33 vertices
    // and 72 indices.
    var vertices  = new Vector3[1 + 4*_raysCount];
    var colors    = new Color32[vertices.Length];
    var uvs       = new Vector2[vertices.Length];
    var triangles = new int[9 * _raysCount];

    vertices[0] = Vector3.zero;
    colors[0]   = (Color32)_color;
    uvs[0]      = Vector2.zero;

    for (int i = 0; i < _raysCount; i++)
    {
      int n = i * 4;
      float angle = (Mathf.PI * 2 * i) / _raysCount;

      // First Ray
      Vector3 p = new Vector3(Mathf.Cos(angle + halfAngle), Mathf.Sin(angle + halfAngle), 0.0f);
      vertices[n + 1] = p * _rayLenght * _gradientShift;
      vertices[n + 2] = p * _rayLenght;

      // Second Ray
      p = new Vector3(Mathf.Cos(angle - halfAngle), Mathf.Sin(angle - halfAngle), 0.0f);
      vertices[n + 3] = p * _rayLenght * _gradientShift;
      vertices[n + 4] = p * _rayLenght;

      colors[n + 1] = transparent;
      colors[n + 2] = target;
      colors[n + 3] = transparent;
      colors[n + 4] = target;

      uvs[n + 1] = Vector2.zero;
      uvs[n + 2] = Vector2.zero;
      uvs[n + 3] = Vector2.zero;
      uvs[n + 4] = Vector2.zero;

      int i3 = i * 9;
      triangles[i3 + 0] = 0;
      triangles[i3 + 1] = n + 1;
      triangles[i3 + 2] = n + 3;

      triangles[i3 + 3] = n + 1;
      triangles[i3 + 4] = n + 2;
      triangles[i3 + 5] = n + 3;

      triangles[i3 + 6] = n + 3;
      triangles[i3 + 7] = n + 2;
      triangles[i3 + 8] = n + 4;
    }

    _mesh.Clear();
    _mesh.vertices = vertices;
    _mesh.colors32 = colors;
    _mesh.uv = uvs;
    _mesh.triangles = triangles;

    var filter = GetComponent<MeshFilter>();

    if (filter != null && filter.sharedMesh != _mesh)
      filter.sharedMesh = _mesh;

    var renderer = GetComponent<MeshRenderer>();

    // A material is assigned only when none is set, so one chosen in the inspector is kept.
    if (renderer != null && renderer.sharedMaterial == null)
      renderer.sharedMaterial = Resources.Load<Material>("Materials/PolygonMesh");

    // The reported size is the diameter covered by the ray tips.
    _size.x = _rayLenght*2.0f;
    _size.y = _size.x;
  }

  private void UpdateColor()
  {
    int vc = VerticesCount;

    if (vc < 1)
      return;

    var transparent = (Color32)Help.SetOpacity(_color, 0.5f);
    var target      = (Color32)Help.SetOpacity(_color, 0.0f);

    var colors = new Color32[vc];
    colors[0] = (Color32)_color;

    // Walks the same 1 + 4k layout that RebuildMesh writes, so this colour pattern must match that
    // vertex order.
    for (int i = 1; i < vc; i += 4)
    {
      colors[i]   = transparent;
      colors[i + 1] = target;
      colors[i + 2] = transparent;
      colors[i + 3] = target;
    }

    _mesh.colors32 = colors;
  }

  public override Color Color
  {
    get
    {
      return base.Color;
    }

    set
    {
      base.Color = value;

      // Never lowers a pending full rebuild (2) to a colour-only pass.
      if (_dirty < 1)
        _dirty = 1;
    }
  }

  public int RaysCount
  {
    get
    {
      return _raysCount;
    }
    set
    {
      // At least two rays are always kept.
      _raysCount = Mathf.Max(2, value);
      _dirty = 2;
    }
  }

  public float RayAngle
  {
    get
    {
      return _rayAngle;
    }
    set
    {
      _rayAngle = value;
      _dirty = 2;
    }
  }

  public float RayLenght
  {
    get
    {
      return _rayLenght;
    }
    set
    {
      _rayLenght = value;
      _dirty = 2;
    }
  }

  public float GradientShift
  {
    get
    {
      return _gradientShift;
    }
    set
    {
      _gradientShift = value;
      _dirty = 2;
    }
  }

  public void UpdateView()
  {
    if (_dirty == 2)
      RebuildMesh();
    else if (_dirty == 1)
      UpdateColor();
  }

  protected void Update()
  {
    if (_dirty != 0)
      UpdateView();
  }

}
