/*
 * Draws a progress bar as a background sprite with a clipped copy of the same sprite on top, whose
 * visible width follows Value. Load builds the clipped child before loading the base sprite, and
 * setting Value updates the clip once loading is done. Boost animates Value toward a new level
 * over a fixed number of frames.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("K HUD/KProgressBar")]
public class KProgressBar : KSprite
{
    private tk2dClippedSprite _bar;
    private float _value;

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }

        set
        {
            base.SortingOrder = value;
            if (_bar != null)
                _bar.SortingOrder = value;
        }
    }

    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
            if (_bar != null)
                _bar.gameObject.layer = value;
        }
    }

    public Color BarColor
    {
        get
        {
            return _bar.color;
        }
        set
        {
            _bar.color = value;
        }
    }

    [HideInInspector]
    public float Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            // Before Load there is no bar to clip; Load calls UpdateBar, so the stored value still
            // takes effect.
            if (_isLoaded)
                UpdateBar();
        }
    }

    void UpdateBar()
    {
        // Clamps Value into 0..1 and uses it as the clip width, keeping the rect's x and y: 0.45
        // shows 45% of the bar, 1.3 shows all of it and -0.2 shows none.
        _bar.ClipRect = new Rect(_bar.ClipRect.x, _bar.ClipRect.y, Value > 1 ? 1 : (Value < 0 ? 0 : Value), 1);
    }

    public override void Load(string collection, string sprite)
    {
        var data = Resources.Load(collection, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _bar = new GameObject("Bar").AddComponent<tk2dClippedSprite>();
        _bar.transform.parent = transform;
        _bar.SortingOrder = SortingOrder;
        _bar.gameObject.layer = gameObject.layer;
        _bar.transform.localPosition = new Vector3(0, 0, -0.1f);
        _bar.SetSprite(data, sprite);
        UpdateBar();
        base.Load(collection, sprite);
    }

    public void Boost(float boostValue, System.Action callback = null)
    {
        StartCoroutine(SoftUpdate(boostValue, callback));
    }

    private IEnumerator SoftUpdate(float boostValue, System.Action callback)
    {
        var start = Value;
        var end = start + boostValue;
        // Forty steps of 0.025 end exactly at t = 1, so Value finishes at start + boostValue. The
        // span is 40 frames, so its length in seconds depends on frame rate.
        for (short step = 1; step <= 40; ++step)
        {
           Value = Mathf.Lerp(start, end, step * 0.025f);
           yield return null;
        }
        if (callback != null)
            callback();
    }
}
