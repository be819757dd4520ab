using Alpha;
using UnityEngine;

// Top-panel turn number.
public class TurnsCounter : KGUI
{
    private KSprite _icon;
    private KText _text;
    private int _shown = int.MinValue;

    public override void Load()
    {
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(-45f, 0f, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", "TurnsIcon");
        _text = new GameObject("Value").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0f, -3f, -0.1f);
        _text.FontPath = "Fonts/Rodchenko";
        _text.FontSize = 40;
        _text.Color = Palette.AlmostBlack;
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _text.Load();
        Refresh();
        base.Load();
    }

    public string Text
    {
        get { return _text.Text; }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_icon != null)
            {
                _icon.Color = value;
            }
            if (_text != null)
            {
                Color c = _text.Color;
                c.a = value.a;
                _text.Color = c;
            }
        }
    }

    public void IncreaseEffect()
    {
        Refresh();
        _text.StopAllActions();
        _text.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        _text.RunAction(new ActionEaseBounceOut(new ActionScaleTo(1f, 0.5f)));
    }

    private void Refresh()
    {
        _shown = GameSession.Current == null ? 0 : GameSession.Current.Turns;
        _text.Text = _shown.ToString();
    }

    private void Update()
    {
        if (_text != null && GameSession.Current != null && GameSession.Current.Turns != _shown)
        {
            Refresh();
        }
    }
}
