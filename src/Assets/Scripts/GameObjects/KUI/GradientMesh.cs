/*
 * Base for a MeshFilter/MeshRenderer view whose geometry and shading come from a content size, two
 * colours and an opacity. Property setters only record what changed in _dirty. Update calls
 * UpdateView every frame, which hands the work to the subclass's RebuildMesh and UpdateMaterial,
 * and those are expected to clear their own flag bits. Start forces one full build, OnValidate
 * marks both parts dirty after inspector edits, and OnDestroy releases the owned mesh and
 * material.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public abstract class GradientMesh : KGUI
{
  protected MeshFilter _meshFilter;
  protected MeshRenderer _meshRenderer;

  protected Mesh _mesh;
  protected Material _material;

  /// <summary>
  /// Pending work is kept as separate bits so that a colour change does not rebuild the geometry.
  /// </summary>
  protected DirtyFlags _dirty;

  [Flags]
  protected enum DirtyFlags : byte
  {
    None     = 0,
    Mesh     = 1 << 0,
    Material = 1 << 1
  }

  [SerializeField]
  protected Vector2 _contentSize = new Vector2(400.0f, 400.0f);

  [SerializeField]
  protected Color _color1 = Color.white;

  [SerializeField]
  protected Color _color2 = Color.grey;

  [SerializeField, Range(0.0f, 1.0f)]
  protected float _opacity = 1.0f;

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

  protected override void Start()
  {
    base.Start();
    UpdateView(true);
  }

  protected virtual void Update()
  {
    UpdateView();
  }

  protected override void OnDestroy()
  {
    if (_mesh != null)
    {
      // The editor does not allow Destroy outside play mode, so edit-mode teardown uses
      // DestroyImmediate.
      if (Application.isPlaying)
        Destroy(_mesh);
      else
        DestroyImmediate(_mesh);
    }

    if (_material != null)
    {
      if (Application.isPlaying)
        Destroy(_material);
      else
        DestroyImmediate(_material);
    }

    if (Application.isPlaying)
      base.OnDestroy();
  }

  protected virtual void OnValidate()
  {
    _dirty = DirtyFlags.Mesh | DirtyFlags.Material;
  }

  public Color Color1
  {
    get
    {
      return _color1;
    }

    set
    {
      if (_color1 == value)
        return;

      _color1 = value;
      _dirty |= DirtyFlags.Material;
    }
  }

  public Color Color2
  {
    get
    {
      return _color2;
    }

    set
    {
      if (_color2 == value)
        return;

      _color2 = value;
      _dirty |= DirtyFlags.Material;
    }
  }

  public float Opacity
  {
    get
    {
      return _opacity;
    }

    set
    {
      if (_opacity == value)
        return;

      _opacity = value;
      // Keeps the inherited colour's alpha in step with opacity, so that Opacity and Color read
      // back the same value.
      _color.a = value;
      _dirty |= DirtyFlags.Material;
    }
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
      // Routes the alpha through Opacity so the material gets flagged, and the equality check
      // there skips the work when alpha is unchanged.
      Opacity = value.a;
    }
  }

  public Vector2 ContentSize
  {
    get
    {
      return _contentSize;
    }

    set
    {
      if (_contentSize == value)
        return;

      _contentSize = value;
      _dirty |= DirtyFlags.Mesh;
    }
  }

  public void UpdateView(bool force = false)
  {
    // A clean frame does nothing unless forced, which keeps the per-frame Update cheap.
    if (!force && _dirty == DirtyFlags.None)
      return;

    RebuildMesh(force);
    UpdateMaterial(force);
  }

  public abstract void RebuildMesh(bool force = false);
  public abstract void UpdateMaterial(bool force = false);
}
