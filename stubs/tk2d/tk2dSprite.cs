// Stand-in for 2D Toolkit's tk2dSprite, tk2dSlicedSprite and tk2dClippedSprite (data holders, no mesh is built).
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public float borderLeft = 0.2f;
    public float borderRight = 0.2f;
    public float borderTop = 0.2f;
    public float borderBottom = 0.2f;

    private Vector2 _dimensions = new Vector2(50f, 50f);
    private Anchor _anchor = Anchor.LowerLeft;

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public Anchor anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    public void SetBorder(float left, float bottom, float right, float top)
    {
        borderLeft = left;
        borderBottom = bottom;
        borderRight = right;
        borderTop = top;
    }

    protected override Vector2 MeshSize
    {
        get { return _dimensions; }
    }

    protected override Vector2 AnchorOffset(Vector2 size)
    {
        int a = (int)_anchor;
        return new Vector2((1 - a % 3) * size.x * 0.5f, (1 - a / 3) * size.y * 0.5f);
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    /// <summary>
    /// The rect is only stored; no mesh is clipped to it, unlike 2D Toolkit.
    /// </summary>
    private Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return _clipRect; }
        set { _clipRect = value; }
    }
}
