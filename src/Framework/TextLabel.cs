using System.Collections.Generic;
using UnityEngine;

// A text on the screen: holds its text, font, size, colour and alignment and works out the size of its block.
// Nothing is drawn here: a glyph is taken as half the font size wide.
public class TextLabel : MonoBehaviour
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    private string _text = string.Empty;
    private int _fontSize = 30;
    private int _maxWidth;
    private float _spacingY;
    private Vector2 _size;
    private bool _dirty = true;

    public Font Font;
    public Color Color = Color.white;
    public HorizontalAlignment Horizontal = HorizontalAlignment.Center;
    public VerticalAlignment Vertical = VerticalAlignment.Center;
    public int SortingOrder;

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            _dirty = true;
        }
    }

    public int FontSize
    {
        get { return _fontSize; }
        set
        {
            _fontSize = value;
            _dirty = true;
        }
    }

    // Width in pixels at which lines wrap; 0 = no wrapping.
    public int MaxWidth
    {
        get { return _maxWidth; }
        set
        {
            _maxWidth = value;
            _dirty = true;
        }
    }

    public float SpacingY
    {
        get { return _spacingY; }
        set
        {
            _spacingY = value;
            _dirty = true;
        }
    }

    public bool Dirty
    {
        get { return _dirty; }
    }

    public Vector2 Size
    {
        get
        {
            if (_dirty)
                Update();
            return _size;
        }
    }

    // The lines as laid out (wrapped at MaxWidth).
    private string[] GetLines()
    {
        var lines = new List<string>();
        float glyph = _fontSize * 0.5f;
        foreach (string paragraph in _text.Split('\n'))
        {
            if (_maxWidth <= 0 || paragraph.Length * glyph <= _maxWidth)
            {
                lines.Add(paragraph);
                continue;
            }
            string line = string.Empty;
            foreach (string word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && candidate.Length * glyph > _maxWidth)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                    line = candidate;
            }
            lines.Add(line);
        }
        return lines.ToArray();
    }

    public void Update()
    {
        if (!_dirty)
            return;
        string[] lines = GetLines();
        int longest = 0;
        foreach (string line in lines)
            longest = Mathf.Max(longest, line.Length);
        _size = new Vector2(longest * _fontSize * 0.5f, lines.Length * _fontSize + (lines.Length - 1) * _spacingY);
        _dirty = false;
    }
}

// A text label whose glyphs are slanted by Skew.
public class TextLabelEx : TextLabel
{
    public Vector2 Skew;
}
