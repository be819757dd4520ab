/*
 * A sprite button whose sprite is a nine-sliced tk2d sprite, so it can be resized without
 * stretching its borders. It replaces the base LoadSprite with one that builds the sliced sprite
 * from the stored size. The border properties pass straight through to that sprite.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KResizableButton")]
public class KSlicedButton : KSpriteButton
{
    /// <summary>
    /// The border accessors cast the button's sprite, so they work only after Load has created the
    /// sliced sprite.
    /// </summary>
    public float BorderBottom
    {
        get
        {
            return (_sprite as tk2dSlicedSprite).borderBottom;
        }
        set
        {
            (_sprite as tk2dSlicedSprite).borderBottom = value;
        }
    }

    public float BorderTop
    {
        get
        {
            return (_sprite as tk2dSlicedSprite).borderTop;
        }
        set
        {
            (_sprite as tk2dSlicedSprite).borderTop = value;
        }
    }

    public float BorderLeft
    {
        get
        {
            return (_sprite as tk2dSlicedSprite).borderLeft;
        }
        set
        {
            (_sprite as tk2dSlicedSprite).borderLeft = value;
        }
    }

    public float BorderRight
    {
        get
        {
            return (_sprite as tk2dSlicedSprite).borderRight;
        }
        set
        {
            (_sprite as tk2dSlicedSprite).borderRight = value;
        }
    }

    protected override void LoadSprite()
    {
        _data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        // Centre anchoring makes the dimensions grow evenly around the object's origin, and the
        // size stored before loading becomes the sprite's dimensions.
        _sprite.SortingOrder = SortingOrder;
        (_sprite as tk2dSlicedSprite).anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        (_sprite as tk2dSlicedSprite).dimensions = _size;
    }

    public override Vector2 Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
            // Before the sprite exists, only the stored size changes, and LoadSprite picks it up
            // later.
            if (_sprite != null)
            {
                (_sprite as tk2dSlicedSprite).dimensions = _size;
                this.collider.size = _size;
            }
        }
    }

    public override Color Color
    {
        get
        {
            if (!_isLoaded)
                this.Load();
            return _sprite.color;
        }
        set
        {
            if (!_isLoaded)
                this.Load();
            _sprite.color = value;
            // Only the alpha goes to the label, so the label keeps its own colour.
            if (Label != null)
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
        }
    }
}
