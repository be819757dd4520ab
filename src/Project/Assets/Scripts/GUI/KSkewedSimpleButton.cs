/*
 * A button drawn as a coloured quadrilateral that can be skewed into a parallelogram, with a
 * TextLabelEx for its caption and a polygon collider matching the shape. Awake adds the mesh,
 * collider and label before the base Awake and sets a default size of screen width by 190. Every
 * change to Size or Skew rebuilds the mesh vertices and collider points together. Load turns off
 * the base button's Label child and box collider, so only the skewed shape and its own label
 * remain. The pressed tint is derived from the normal colour and cached until NormalColor changes.
 */
using UnityEngine;

public class KSkewedSimpleButton : KButton
{
    private Color _normalColor = Palette.Red;
    private Color? _pressedColor;
    private const float COLOR_SHIFT = 0.1f;
    private PolygonMesh _mesh;
    private PolygonCollider2D _collider;
    private TextLabelEx _label;

    public static readonly Vector2 DEFAULT_SIZE = new Vector2(235, 75);

    protected override void Awake()
    {
        _mesh = gameObject.AddComponent<PolygonMesh>();
        _collider = gameObject.AddComponent<PolygonCollider2D>();
        // The label is a child offset slightly on z, and its Skew value also serves as the
        // button's skew.
        _label = new GameObject("LabelEx").AddComponent<TextLabelEx>();
        _label.transform.parent = transform;
        _label.transform.localPosition = new Vector3(0, 0, -0.1f);
        _size = new Vector3(Help.ScreenSize.x, 190);
        base.Awake();
    }

    /// <summary>
    /// Inside this class, Label means this TextLabelEx, so Layer, Size and Color reach it.
    /// </summary>
    public TextLabelEx Label
    {
        get
        {
            return _label;
        }
    }

    public Vector2 Skew
    {
        get
        {
            return _label.Skew;
        }
        set
        {
            _label.Skew = value;
            GenerateVertices();
        }
    }

    private void  GenerateVertices()
    {
        // Horizontal skew shifts x in proportion to height, and vertical skew shifts y in
        // proportion to width, with half of the shift on each side. For example, Size (200, 100)
        // and Skew (0.2, 0) give skewArea.x = 100 * 0.2 * 0.5 = 10.
        var skewArea = Vector2.zero;
        if (Skew.x != 0)
            skewArea.x = Size.y * Skew.x * 0.5f;
        if (Skew.y != 0)
            skewArea.y = Size.x * Skew.y * 0.5f;

        var halfSize = Size * 0.5f;

        // Corners run bottom-left, top-left, top-right, bottom-right. With the numbers above they
        // are (-110, -50), (-90, 50), (110, 50) and (90, -50), so the top edge slides right by 10
        // and the bottom edge slides left by 10.
        _mesh.Vertices = new Vector3[] {
            new Vector3(-halfSize.x - skewArea.x, -halfSize.y - skewArea.y, 0),
            new Vector3(-halfSize.x + skewArea.x, halfSize.y - skewArea.y, 0),
            new Vector3(halfSize.x + skewArea.x, halfSize.y + skewArea.y, 0),
            new Vector3(halfSize.x - skewArea.x, -halfSize.y + skewArea.y, 0) };
        _mesh.UpdateView();
        // The collider uses the same four points, so touches match the drawn shape.
        _collider.points = new Vector2[] {
            new Vector2(-halfSize.x - skewArea.x, -halfSize.y - skewArea.y),
            new Vector2(-halfSize.x + skewArea.x, halfSize.y - skewArea.y),
            new Vector2(halfSize.x + skewArea.x, halfSize.y + skewArea.y),
            new Vector2(halfSize.x - skewArea.x, -halfSize.y + skewArea.y) };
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
            _pressedColor = null;
        }
    }

    public Color PressedColor
    {
        get
        {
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
                _mesh.gameObject.layer = value;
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
                if (_mesh != null) _mesh.Color = PressedColor;
            }
            else
            {
                if (_mesh != null) _mesh.Color = NormalColor;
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
            if (Label != null)
                Label.MaxWidth = (int)(_size.x * 0.9f);
            GenerateVertices();
        }
    }

    public override void Load()
    {
        _mesh.Color = NormalColor;
        base.Load();
        // Find and GetComponent must succeed here or these calls throw. Hiding these objects
        // leaves the text to the TextLabelEx and hit tests to the polygon collider.
        transform.Find("Label").gameObject.SetActive(false);
        GetComponent<BoxCollider2D>().enabled = false;
        // The caption is set up only when a font path is given. It copies text, font, colour,
        // anchors and offsets from the base button settings and wraps at 90% of the width.
        if (FontPath != string.Empty)
        {
             _label.gameObject.layer = Layer;
            _label.transform.parent = gameObject.transform;
            _label.SortingOrder = SortingOrder;
            _label.transform.localPosition = new Vector3(TextOffsetX, TextOffsetY, -0.02f);
            _label.Font = Resources.Load<Font>(FontPath);
            _label.FontSize = FontSize;
            _label.Text = Text;
            _label.Color = TextColor;
            _label.Horizontal = TextHorizontalAnchor;
            _label.Vertical = TextVerticalAnchor;
            _label.MaxWidth = (int)(_size.x * 0.9f);
        }
        // Re-applies the stored sorting order through the setter once loading is done.
        SortingOrder = SortingOrder;
    }

    public override string Text
    {
        // The text is stored in the TextLabelEx itself, so it can be read and set before Load.
        get
        {
            return _label.Text;
        }
        set
        {
            _label.Text = value;
        }
    }

    public override Color Color
    {
        get
        {
            if (!_isLoaded)
                this.Load();
            return _mesh.Color;
        }
        set
        {
            if (!_isLoaded)
                this.Load();
            if (_mesh != null)
                _mesh.Color = value;
            // Only the alpha passes to the label, which keeps its own RGB.
            if (Label != null)
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
        }
    }
}
