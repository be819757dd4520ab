/*
 * Shows a line of text through a TextLabel component added to the same GameObject. Font path,
 * size, alignment, colour, text and maximum width are stored in fields and copied onto the label
 * when Load runs. After that, each setter also updates the label directly. Load runs only once,
 * and Size needs the label, so Size is usable only after Load.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KText")]
public class KText : KGUI
{
    public string FontPath;

    [HideInInspector]
    public TextLabel Label;

    private TextLabel.HorizontalAlignment _horizontal;
    private TextLabel.VerticalAlignment _vertical;
    private int _fontSize;
    /// <summary>
    /// The text shown until Text is set.
    /// </summary>
    private string _text = "0";
    private float _maxWidth;

    public Vector2 Margin = Vector2.zero;

    public bool StartFadingFromCurrentA = false;

    public TextLabel.HorizontalAlignment HorizontalAlignment
    {
        get
        {
            return _horizontal;
        }
        set
        {
            _horizontal = value;
            if (Label != null)
                Label.Horizontal = value;
        }
    }

    public TextLabel.VerticalAlignment VerticalAlignment
    {
        get
        {
            return _vertical;
        }

        set
        {
            _vertical = value;
            if (Label != null)
                Label.Vertical = value;
        }
    }

    public int FontSize
    {
        get
        {
            return _fontSize;
        }

        set
        {
            _fontSize = value;
            if (Label != null)
                Label.FontSize = value;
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
            // The label lives on this GameObject, so setting the layer here covers the label too.
            gameObject.layer = value;
        }
    }

    public override void Load()
    {
        if (_isLoaded)
            return;

        Label = gameObject.AddComponent<TextLabel>();
        Label.Font = Resources.Load<Font>(FontPath);
        // This font path alone gets an extra line spacing of 5.
        if (FontPath == "Fonts/MyriadPro")
            Label.SpacingY = 5;
        Label.FontSize = FontSize;
        Label.Text = Text;
        Label.Color = _color;
        Label.Horizontal = HorizontalAlignment;
        Label.Vertical = VerticalAlignment;
        Label.SortingOrder = SortingOrder;
        Label.gameObject.layer = Layer;
        // MaxWidth is kept in meters and converted to pixels here and in its setter; 2.5 at 100
        // pixels per meter gives 250.
        Label.MaxWidth = (int)(_maxWidth * Alpha.SceneController.Instance.PixelsPerMeter);
        base.Load();
    }

    public override Vector2 Size
    {
        get
        {
            // A dirty label is updated first so that the size reflects the latest text, and then
            // Margin is added on both axes.
            if (Label != null && Label.Dirty)
                Label.Update();
            return Label.Size + Margin;
        }
    }

    public override Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;

            if (Label != null)
                Label.Color = value;
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;

            if (Label != null)
                Label.Text = value;
        }
    }

    public float MaxWidth
    {
        get
        {
            return _maxWidth;
        }
        set
        {
            _maxWidth = value;
            if (Label != null)
                Label.MaxWidth = (int)(value * Alpha.SceneController.Instance.PixelsPerMeter);
        }
    }
}
