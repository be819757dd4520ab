/*
 * Turns the base button into a faction tile. The background colour encodes the faction's status,
 * the label sits low, the small icon sits above it and a number sits in the top right corner. With
 * StatusAnimations on, a jailed faction gets a grey tile, shows its jailed count instead of its
 * reputation and is disabled. A reputation at or below the warning level turns the tile red and
 * shakes the number.
 */
using UnityEngine;

/// <summary>
/// Button of a faction (audience panel, army hall picker): icon, name and reputation
/// </summary>
public class FactionButton : KSimpleButton
{
    public static readonly Vector2 DEFAULT_SIZE = new Vector2(200, 160);

    public Faction Faction;
    // Shows the faction's status: jail colour and count, warning colour, a shake when the reputation is low
    public bool StatusAnimations = true;
    // The button's colour (opacity) is applied to the icon too
    public bool ColorAffectOnIcon;

    private KSprite _icon;
    private KText _reputation;

    public KSprite Icon
    {
        get { return _icon; }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            // The icon keeps its own tint and takes only the alpha, and only once Load has created
            // it.
            if (ColorAffectOnIcon && _icon != null)
                _icon.Color = Help.SetOpacity(_icon.Color, value.a);
        }
    }

    public void Load(Faction faction)
    {
        Load(faction, DEFAULT_SIZE);
    }

    public void Load(Faction faction, Vector2 size)
    {
        Faction = faction;
        bool jailed = StatusAnimations && faction.Jailed > 0;
        bool warning = StatusAnimations && faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL;

        // Jailed wins over warning: a jailed faction with a low reputation still gets the grey
        // tile and no shake.
        NormalColor = jailed ? Palette.MiddleGray : warning ? Palette.Red : Palette.Teal;
        FontPath = "Fonts/Rodchenko";
        FontSize = 28;
        TextColor = Color.white;
        Text = faction.Name;
        Size = size;
        Load();
        Label.transform.localPosition = new Vector3(0, -size.y * 0.3f, -0.1f);

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(0, size.y * 0.12f, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", faction.KeyName + "Small");

        _reputation = new GameObject("Reputation").AddComponent<KText>();
        _reputation.transform.parent = transform;
        // Top right corner: with the default 200 by 160 size, the number sits at (70, 55).
        _reputation.transform.localPosition = new Vector3(size.x * 0.5f - 30, size.y * 0.5f - 25, -0.1f);
        _reputation.FontPath = "Fonts/Rodchenko";
        _reputation.FontSize = 30;
        _reputation.Color = Color.white;
        _reputation.Text = jailed ? faction.Jailed.ToString() : faction.Reputation.ToString();
        _reputation.Load();

        if (jailed)
            State = States.Disabled;
        else if (warning)
            Animations.Shake(_reputation);
    }
}
