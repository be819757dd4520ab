/*
 * Draws a plain coloured rectangle through a RectMesh added in Load; a sorting order set earlier
 * is copied to it, and later setter calls reach it too.
 */
using UnityEngine;

// A flat coloured rectangle as a control (built on RectMesh).
public class KMesh : KGUI
{
    private RectMesh _rect;

    public void Load(Vector2 size, Color color)
    {
        _size = size;
        _rect = gameObject.AddComponent<RectMesh>();
        _rect.SortingOrder = SortingOrder;
        _rect.Build(size, color);
        _color = color;
        base.Load();
    }

    public override Vector2 Size
    {
        get { return _size; }
        set
        {
            _size = value;
            // Before Load there is no mesh yet, so only the stored size changes.
            if (_rect != null)
                _rect.Size = value;
        }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_rect != null)
                _rect.Color = value;
        }
    }

    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (_rect != null)
                _rect.SortingOrder = value;
        }
    }
}
