/*
 * Fixed colours for the game's controls, each written as 0–255 bytes in a Color32 and kept as a
 * Color with 0–1 channels; Gray's 128, for example, becomes about 0.502. As readonly struct
 * fields, they give callers copies that can be changed without touching the palette.
 */
using UnityEngine;

// The game's named colours.
public static class Palette
{
    /// <summary>
    /// Every colour here is opaque (alpha 255) except WhiteTransparent.
    /// </summary>
    public static readonly Color AlmostBlack = new Color32(30, 30, 30, 255);
    public static readonly Color Gray = new Color32(128, 128, 128, 255);
    public static readonly Color MiddleGray = new Color32(160, 160, 160, 255);
    public static readonly Color LightGray = new Color32(210, 210, 210, 255);
    public static readonly Color SoftGray = new Color32(230, 230, 230, 255);
    public static readonly Color ButtonsGray = new Color32(200, 200, 200, 255);
    /// <summary>
    /// White at zero alpha: invisible, but with white RGB, so raising only the alpha reveals plain
    /// white.
    /// </summary>
    public static readonly Color WhiteTransparent = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Red and DarkRed use the red channel alone with green and blue at 0; HighlightRed lifts green
    /// and blue to 60 for a paler tone.
    /// </summary>
    public static readonly Color Red = new Color32(218, 0, 0, 255);
    public static readonly Color DarkRed = new Color32(150, 0, 0, 255);
    public static readonly Color HighlightRed = new Color32(255, 60, 60, 255);
    public static readonly Color Invade = new Color32(190, 20, 20, 255);
    public static readonly Color Rate = new Color32(226, 36, 36, 255);
    public static readonly Color Orange = new Color32(255, 140, 0, 255);
    public static readonly Color Gold = new Color32(255, 200, 0, 255);
    public static readonly Color FreeYellow = new Color32(255, 220, 40, 255);
    public static readonly Color LightYellow = new Color32(255, 240, 160, 255);

    public static readonly Color MoneyGreen = new Color32(110, 200, 60, 255);
    public static readonly Color LightGreen = new Color32(150, 230, 110, 255);
    public static readonly Color DarkGreen = new Color32(30, 120, 40, 255);
    public static readonly Color VungleGreen = new Color32(60, 180, 110, 255);
    public static readonly Color RankGreen = new Color32(90, 190, 50, 255);
    public static readonly Color PlagueGreen = new Color32(140, 170, 40, 255);
    public static readonly Color Teal = new Color32(0, 150, 150, 255);
    public static readonly Color DarkTeal = new Color32(0, 90, 100, 255);

    public static readonly Color ButtonsBlue = new Color32(80, 170, 240, 255);
    public static readonly Color RankBlue = new Color32(50, 120, 220, 255);
    public static readonly Color Facebook = new Color32(59, 89, 152, 255);
    public static readonly Color SecurityButton = new Color32(40, 60, 110, 255);

    public static readonly Color Cataclysm = new Color32(70, 80, 110, 255);
    public static readonly Color Plague = new Color32(100, 130, 30, 255);
    public static readonly Color Fog = new Color32(200, 200, 210, 255);
    public static readonly Color PlagueFog = new Color32(170, 200, 90, 255);

    /// <summary>
    /// Five skin tones, indexes 0 to 4, ordered from lightest to darkest: their channel sums fall
    /// 668, 560, 398, 262, 183. Any index outside that range throws IndexOutOfRangeException.
    /// </summary>
    public static readonly Color[] SkinColors =
    {
        new Color32(255, 224, 189, 255),
        new Color32(234, 192, 134, 255),
        new Color32(198, 134, 66, 255),
        new Color32(141, 85, 36, 255),
        new Color32(90, 56, 37, 255),
    };
}
