/*
 * Builds one achievement row: an icon, a black caption and a white description text, placed side
 * by side. Load(achievement, size) creates the three children, measures them, sizes the row,
 * positions the children and then calls the base Load. The Layer and SortingOrder overrides pass
 * new values to the children once _isLoaded is set. The Color override passes only the alpha on.
 */
using System;
using UnityEngine;

public class AchievementView : KGUI
{
    private const float OFFSET = 10.0f;

    private KSprite _icon;
    private KText _caption;
    private KText _description;

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            base.Layer = value;
            if (_isLoaded)
            {
                _icon.Layer = value;
                _caption.Layer = value;
                _description.Layer = value;
            }
        }
    }
    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;

            if (_isLoaded)
            {
                _icon.SortingOrder = value;
                _caption.SortingOrder = value;
                _description.SortingOrder = value;
            }
        }
    }

    public override void Load()
    {
        // Only Load(achievement, ...) can build this view; the parameterless overload exists to
        // throw.
        throw new System.NotSupportedException("Loading AchievementView without parameters doesn't supported!");
    }

    public void Load(Achievement achievement)
    {
        // A zero size means the row takes its size only from the measured content, because
        // Vector2.Max keeps the larger value.
        Load(achievement, Vector2.zero);
    }

    public void Load(Achievement achievement, Vector2 size)
    {
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.Layer = Layer;
        _icon.SortingOrder = SortingOrder;
        // Achievements that are not gained show the shared "locked" sprite instead of the sprite
        // named after the achievement.
        if (achievement.Gained)
            _icon.Load("Atlases/Achievements/Achievements", achievement.Name);
        else
            _icon.Load("Atlases/Achievements/Achievements", "locked");

        _caption = new GameObject("Caption").AddComponent<KText>();
        _caption.transform.parent = transform;
        _caption.Layer = Layer;
        _caption.SortingOrder = SortingOrder;
        _caption.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _caption.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _caption.FontPath = "Fonts/Rodchenko";
        _caption.FontSize = 29;
        _caption.Color = Color.black;
        _caption.Text = LangLibrary.GetText(achievement.Caption);
        _caption.Load();

        _description = new GameObject("Description").AddComponent<KText>();
        _description.transform.parent = transform;
        _description.Layer = Layer;
        _description.SortingOrder = SortingOrder;
        // The description wraps at 85% of screen width minus the icon width, leaving room for the
        // icon beside it.
        _description.MaxWidth =  Help.ScreenSize.x * 0.85f - _icon.Size.x;
        _description.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _description.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _description.FontSize = 30;
        _description.FontPath = "Fonts/MyriadPro";
        _description.Color = Color.white;
        // The localized text is a format string; the formatted Count fills its {0} slot.
        _description.Text = String.Format(LangLibrary.GetText(achievement.Desctiption), Help.FormatMoney(achievement.Count));
        _description.Load();

        _size.x = 0;
        // Example: icon 100, caption 30, description 40 gives max(100, 30+40+20) = 100. Width
        // stays 0 unless the size argument is larger.
        _size.y = Mathf.Max(_icon.Size.y, _caption.Size.y + _description.Size.y + OFFSET * 2);
        _size = Vector2.Max(_size, size);

        Vector2 pos = -_size / 2;
        _icon.transform.localPosition = new Vector3(pos.x + _icon.Size.x * 0.5f, 0);
        pos.x += _icon.Size.x + OFFSET;
        // Each text line is offset by half of the other line's height plus OFFSET, so the caption
        // and description sit as a stacked pair centred on y = 0.
        _description.transform.localPosition = new Vector3(pos.x, (_caption.Size.y + OFFSET) * -0.5f, -1f);
        _caption.transform.localPosition = new Vector3(pos.x, (_description.Size.y + OFFSET) * 0.5f, 0);

        base.Load();
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            
            // Only the alpha is applied, so each child keeps its own RGB colour.
            _icon.Color = Help.SetOpacity(_icon.Color, value.a);
            _caption.Color = Help.SetOpacity(_caption.Color, value.a);
            _description.Color = Help.SetOpacity(_description.Color, value.a);
        }
    }
}
