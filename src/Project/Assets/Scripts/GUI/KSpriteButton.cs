/*
 * A button shown as a single tk2d sprite whose colour and sprite change with its state. Pressed
 * uses a derived tint; disabled uses DisabledColor and an "Inactive" variant of the sprite when
 * the collection has one. Load does nothing until NormalSpritePath is set; then it creates the
 * sprite, runs the base load and applies the normal colour. Reading or writing Color loads the
 * button on demand, and the SortingOrder and Layer setters reach the sprite and label when they
 * exist.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSpriteButton")]
public class KSpriteButton : KButton
{
    private Color _normalColor = Color.white;
    public Color DisabledColor = Color.white;
    private Color? _pressedColor;
    private const float COLOR_SHIFT = 0.1f;

    protected tk2dSpriteCollectionData _data;
    protected tk2dBaseSprite _sprite;

    public string NormalSpritePath = string.Empty;
    public string CollectionPath = string.Empty;
    
    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }

        set
        {
            base.SortingOrder = value;
            if (_sprite != null)
                _sprite.SortingOrder = value;

            if (Label != null)
                Label.SortingOrder = value;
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
            if (_sprite != null)
                _sprite.gameObject.layer = value;

            if (Label != null)
                Label.gameObject.layer = value;
        }
    }

    public Color NormalColor
    {
        get
        {
            return _normalColor;
        }
        set
        {
            _normalColor = value;
            // Clearing the cache makes PressedColor re-derive from the new normal colour.
            _pressedColor = null;
        }
    }

    public Color PressedColor
    {
        get
        {
            // Each RGB channel moves by 0.1: up, unless that would pass 1, in which case down.
            // White (1, 1, 1) becomes (0.9, 0.9, 0.9), and (0.5, 0.95, 1) becomes (0.6, 0.85,
            // 0.9). Alpha is kept and the result is cached.
            return (_pressedColor ?? (_pressedColor = new Color(_normalColor.r + COLOR_SHIFT > 1 ? _normalColor.r - COLOR_SHIFT : _normalColor.r + COLOR_SHIFT,
                                                                _normalColor.g + COLOR_SHIFT > 1 ? _normalColor.g - COLOR_SHIFT : _normalColor.g + COLOR_SHIFT,
                                                                _normalColor.b + COLOR_SHIFT > 1 ? _normalColor.b - COLOR_SHIFT : _normalColor.b + COLOR_SHIFT,
                                                                _normalColor.a))).Value;
        }
        set
        {
            _pressedColor = value;
        }
    }

    public override States State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            // Needs the sprite and collection data from Load, since SetSprite is called on them
            // directly.
            Color = _state == States.Pressed ? PressedColor : (_state == States.Disabled ? DisabledColor : NormalColor);
            _sprite.SetSprite(_data, _state == States.Disabled ? DisabledSpritePath : NormalSpritePath);    
        }
    }

    public string DisabledSpritePath
    {
        get
        {
            // For example, "Play" looks for "PlayInactive". An id of 0 counts as not found, and
            // the normal sprite is used instead.
            string path = NormalSpritePath + "Inactive";
            return _data.GetSpriteIdByName(path) == 0 ? NormalSpritePath : path;
        }
    }

    public override Vector2 Size
    {
        get
        {
            return _sprite.GetBounds().size;
        }
        set
        {
            throw new System.NotImplementedException("You can not set a KSpriteButton size");
        }
    }

    /// <summary>
    /// Scales the tk2d sprite itself rather than the GameObject's transform.
    /// </summary>
    public void SetInternalScale(float scale)
    {
        _sprite.scale = new Vector3(scale, scale, scale);
    }

    public void SetInternalScale(float x, float y, float z)
    {
        _sprite.scale = new Vector3(x, y, z);
    }

    public override void Load()
    {
        // Without a sprite name there is nothing to show, so loading is skipped.
        if (NormalSpritePath == string.Empty)
            return;

        LoadSprite();
        base.Load();
        // Applies the normal tint now that the sprite exists.
        Color = NormalColor;
    }

    protected virtual void LoadSprite()
    {
        _data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        _sprite.SortingOrder = SortingOrder;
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
            // Only the alpha goes to the label, so state tints don't recolour the text.
            if (Label != null)
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
        }
    }
}
