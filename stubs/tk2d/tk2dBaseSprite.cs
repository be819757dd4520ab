// Stand-in for 2D Toolkit's sprite base class (holds colour, scale, sorting; draws nothing).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        MiddleCenter
    }

    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;
    private int _sortingOrder;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    public int SortingOrder
    {
        get { return _sortingOrder; }
        set
        {
            _sortingOrder = value;
            var r = GetComponent<MeshRenderer>();
            if (r != null)
                r.sortingOrder = value;
        }
    }

    /// <summary>
    /// Empty body, so the collection and name are ignored; 2D Toolkit switches the sprite shown.
    /// </summary>
    public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
    }

    // Local-space bounds of the sprite's mesh.
    public Bounds GetBounds()
    {
        Vector2 size = MeshSize;
        Vector2 offset = AnchorOffset(size);
        return new Bounds(new Vector3(offset.x * _scale.x, offset.y * _scale.y, 0f),
                          new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), 0f));
    }

    public Bounds GetUntrimmedBounds()
    {
        return GetBounds();
    }

    protected virtual Vector2 MeshSize
    {
        // Every sprite measures the same 64 by 64 here, whatever art was set.
        get { return tk2dSpriteDefinition.BlankSize; }
    }

    protected virtual Vector2 AnchorOffset(Vector2 size)
    {
        return Vector2.zero;
    }
}
