/*
 * A button drawn as a tinted, resizable sliced rectangle that takes a lighter tint while pressed.
 * LoadSprite creates the rectangle before the base Load runs. The overridden Size, SortingOrder
 * and Layer setters keep the rectangle, label and collider in step with the button. The pressed
 * tint is derived from the normal colour on first use and cached until the normal colour changes.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSimpleButton")]
public class KSimpleButton : KButton
{
    private Color _normalColor = Palette.Red;
    private Color? _pressedColor;
    private const float COLOR_SHIFT = 0.1f;

    public static readonly Vector2 DEFAULT_SIZE = new Vector2(235, 75);

    protected KSlicedSprite _sprite;

    public Color NormalColor
    {
        get
        {
            return _normalColor;
        }
        set
        {
            _normalColor = value;
            // Clearing the cache makes PressedColor derive its tint again from the new normal
            // colour, which drops any explicitly set pressed colour.
            _pressedColor = null;
        }
    }

    public Color PressedColor
    {
        get
        {
            // Computed once and cached: each RGB channel is raised by 0.1 and alpha is kept, so
            // (0.5, 0.2, 0.2, 1) becomes (0.6, 0.3, 0.3, 1).
            return (_pressedColor ?? (_pressedColor = new Color(_normalColor.r + COLOR_SHIFT,
                                                                _normalColor.g + COLOR_SHIFT,
                                                                _normalColor.b + COLOR_SHIFT,
                                                                _normalColor.a))).Value;
        }
        set
        {
            _pressedColor = value;
        }
    }

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }

        set
        {
            base.SortingOrder = value;
            if (_isLoaded)
                _sprite.GetComponent<Renderer>().sortingOrder = value;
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
            if (_isLoaded)
            {
                _sprite.gameObject.layer = value;
                Label.gameObject.layer = value;
            }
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
            if (_state == States.Pressed)
            {
                if (_sprite != null) _sprite.Color = PressedColor;
            }
            else
            {
                if (_sprite != null) _sprite.Color = NormalColor;
            }
        }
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
            // Label text wraps at 90% of the button width; a width of 235 gives int(211.5) = 211.
            if (Label != null)
                Label.MaxWidth = (int)(_size.x * 0.9f);
            if (_sprite != null)
                _sprite.Size = _size;
            if (GetComponent<Collider2D>() != null)
                (GetComponent<Collider2D>() as BoxCollider2D).size = new Vector2(_size.x, _size.y);
        }
    }

    public override void Load()
    {
        // The sprite must exist before base.Load so that the rest of loading and the setters below
        // can reach it.
        LoadSprite();
        base.Load();
        if (FontPath != string.Empty)
            Label.MaxWidth = (int)(_size.x * 0.9f);
        // Re-assigning runs the setter again now that the sprite exists, pushing the stored order
        // onto its renderer.
        SortingOrder = SortingOrder;
    }

    protected virtual void LoadSprite()
    {
        _sprite = gameObject.AddComponent<KSlicedSprite>();
        _sprite.Load("Atlases/Gameplay/Gameplay", "Rect");
        _sprite.Size = Size;
        _sprite.Color = _normalColor;
    }

    public override Color Color
    {
        get
        {
            // Reading or writing Color loads the button on demand.
            if (!_isLoaded)
                this.Load();
            return _sprite.Color;
        }
        set
        {
            if (!_isLoaded)
                this.Load();
            if (_sprite != null)
                _sprite.Color = value;
            if (Label != null)
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
        }
    }
}
