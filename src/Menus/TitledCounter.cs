/*
 * A statistics counter: a title in the smaller font with a value in the larger font under it. Load
 * builds both texts, sizes the control from the title and positions them.
 */
using UnityEngine;

// A statistics row: a title line and, under it, the value.
public class TitledCounter : KGUI
{
    public Color TextColor = Color.white;
    public string TitleText = string.Empty;

    private KText _title;
    private KText _value;

    public override void Load()
    {
        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.FontPath = "Fonts/MyriadPro";
        _title.FontSize = 30;
        _title.Color = TextColor;
        _title.Text = TitleText;
        _title.Load();

        _value = new GameObject("Value").AddComponent<KText>();
        _value.transform.parent = transform;
        _value.FontPath = "Fonts/Rodchenko";
        _value.FontSize = 44;
        _value.Color = TextColor;
        _value.Text = string.Empty;
        _value.Load();

        // The width is the title's width but at least 100, and the height is the title height plus
        // 50 for the value.
        _size = new Vector2(Mathf.Max(_title.Size.x, 100f), _title.Size.y + 50f);
        // For example, with a title 40 high the size is 90 high, the title centre sits at y 25
        // (top-aligned) and the value centre at -20.
        _title.transform.localPosition = new Vector3(0f, (_size.y - _title.Size.y) * 0.5f, -0.1f);
        _value.transform.localPosition = new Vector3(0f, -_size.y * 0.5f + 25f, -0.1f);
        base.Load();
    }

    public string Text
    {
        get { return _value.Text; }
        set
        {
            // The value text is set only when it changes.
            if (_value.Text != value)
                _value.Text = value;
        }
    }
}
