/*
 * A concrete GradientMesh that builds a single rectangle of ContentSize and passes its colours,
 * opacity and spread to a copy of the Materials/RadialGradient material. UvShift and Proportional
 * change only the UV window, while UvSpread touches both the mesh and the material.
 * ActionUvShiftTo animates UvShift over time on a RadialGradient target. The component also runs
 * in edit mode, so its mesh and material are hidden and not saved.
 */
using System;
using UnityEngine;
using Alpha;

[ExecuteInEditMode]
public class RadialGradient : GradientMesh
{
  public class ActionUvShiftTo : ActionInterval
  {
    private float _startValue;
    private float _delta;

    public ActionUvShiftTo(float value, float duration) : base(duration)
    {
      _delta = value;
    }

    internal override void Start(IActionTarget target)
    {
      base.Start(target);

      // The action's target must be a RadialGradient. The stored end value becomes a delta from
      // the current shift.
      _startValue = ((RadialGradient)_target).UvShift;
      _delta -= _startValue;
    }

    internal override void Update(float f)
    {
      ((RadialGradient)_target).UvShift = _startValue + _delta * f;
    }
  }

  [SerializeField, Range(0.0f, 0.5f)]
  private float _uvShift;

  [SerializeField, Range(0.0f, 0.5f)]
  private float _uvSpread;

  [SerializeField]
  private bool _proportional = true;

  public bool Proportional
  {
    get
    {
      return _proportional;
    }

    set
    {
      if (_proportional == value)
        return;

      _proportional = value;
      _dirty |= DirtyFlags.Mesh;
    }
  }

  public float UvShift
  {
    get
    {
      return _uvShift;
    }

    set
    {
      if (_uvShift == value)
        return;

      _uvShift = value;
      _dirty |= DirtyFlags.Mesh;
    }
  }

  public float UvSpread
  {
    get
    {
      return _uvSpread;
    }

    set
    {
      if (_uvSpread == value)
        return;

      _uvSpread = value;
      _dirty |= DirtyFlags.Mesh | DirtyFlags.Material;
    }
  }

  public override void RebuildMesh(bool force = false)
  {
    if (!force && (_dirty & DirtyFlags.Mesh) == DirtyFlags.None)
      return;

    if (_mesh == null)
    {
      _mesh = new Mesh();
      _mesh.hideFlags = HideFlags.HideAndDontSave;
      _mesh.MarkDynamic();
    }

    _mesh.Clear();

    _mesh.vertices = new Vector3[] {
      new Vector3(0.0f, 0.0f, 0.0f),
      new Vector3(0.0f, _contentSize.y, 0.0f),
      new Vector3(_contentSize.x, _contentSize.y, 0.0f),
      new Vector3(_contentSize.x, 0.0f, 0.0f)
    };

    float u0 = _uvShift;
    float v0 = _uvShift;

    // Proportional mode crops the UV window on the longer side so the gradient stays round. For a
    // 400 x 200 size, u0 = 1 and v0 = 0.5, so with no shift u spans 0..1 and v spans 0.25..0.75.
    // UvShift narrows the window further, scaled by that ratio.
    if (_proportional)
    {
      u0 = Mathf.Min(1.0f, _contentSize.x / _contentSize.y);
      v0 = Mathf.Min(1.0f, _contentSize.y / _contentSize.x);

      u0 = (1.0f - u0) / 2.0f + _uvShift * u0;
      v0 = (1.0f - v0) / 2.0f + _uvShift * v0;
    }

    // UVs are mirrored around 0.5, so a shift of 0.5 collapses the window to the centre.
    float u1 = 1.0f - u0;
    float v1 = 1.0f - v0;

    _mesh.uv = new Vector2[] {
      new Vector2(u0, v0),
      new Vector2(u0, v1),
      new Vector2(u1, v1),
      new Vector2(u1, v0)
    };

    _mesh.triangles = new int[] {
      0, 1, 2,
      0, 2, 3
    };

    _mesh.RecalculateBounds();

    if (Filter.sharedMesh != _mesh)
      Filter.sharedMesh = _mesh;

    _dirty &= ~DirtyFlags.Mesh;
  }

  public override void UpdateMaterial(bool force = false)
  {
    if (!force && (_dirty & DirtyFlags.Material) == DirtyFlags.None)
      return;

    if (_material == null)
    {
      // Makes a per-object copy of the asset so that colour changes do not reach other users of
      // it.
      _material = new Material(Resources.Load<Material>("Materials/RadialGradient"));
      _material.hideFlags = HideFlags.HideAndDontSave;
    }

    _material.SetColor("_color1", _color1);
    _material.SetColor("_color2", _color2);
    _material.SetFloat("_opacity", _opacity);
    _material.SetFloat("_spread", _uvSpread);

    if (Renderer.sharedMaterial != _material)
      Renderer.sharedMaterial = _material;

    _dirty &= ~DirtyFlags.Material;
  }
}
