using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// General helpers: screen geometry, formatting, random numbers, vectors, colours.
// Game-flow helpers (ExitToMap, ResetGame...) are added by the screens in their own partial files.
public static partial class Help
{
    // Design resolution (world units = design pixels, origin at the lower-left corner of the design screen).
    private const float DESIGN_WIDTH = 640f;
    private const float DESIGN_HEIGHT = 1136f;

    private static System.Random _random;
    private static Texture2D _texture;

    public static readonly NumberFormatInfo MoneyFormat = new NumberFormatInfo { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };

    // Shared random numbers; seeded from UnityEngine.Random on first use, so the host's seed makes it repeatable
    // (the host sets it to null when it seeds a new run).
    public static System.Random Random
    {
        get
        {
            if (_random == null)
            {
                _random = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
            }
            return _random;
        }
        set { _random = value; }
    }

    #region Screen

    public static Vector3 ScreenSize
    {
        get { return new Vector3(DESIGN_WIDTH, DESIGN_HEIGHT, 0f); }
    }

    public static Vector3 ScreenCenter
    {
        get { return new Vector3(DESIGN_WIDTH * 0.5f, DESIGN_HEIGHT * 0.5f, 0f); }
    }

    // The area visible on the device: the whole design screen, widened or heightened to the device's aspect.
    public static Vector3 TargetScreenSize
    {
        get
        {
            float aspect = (float)Screen.width / Screen.height;
            if (aspect >= DESIGN_WIDTH / DESIGN_HEIGHT)
            {
                return new Vector3(DESIGN_HEIGHT * aspect, DESIGN_HEIGHT, 0f);
            }
            return new Vector3(DESIGN_WIDTH, DESIGN_WIDTH / aspect, 0f);
        }
    }

    // Half of the visible area (an offset from the centre, not a position).
    public static Vector3 TargetScreenCenter
    {
        get { return TargetScreenSize * 0.5f; }
    }

    public static Vector3 TargetScreenZero
    {
        get { return ScreenCenter - TargetScreenCenter; }
    }

    public static Vector3 TargetScreenMax
    {
        get { return ScreenCenter + TargetScreenCenter; }
    }

    public static Vector2 TargetScreenScale
    {
        get
        {
            Vector3 size = TargetScreenSize;
            return new Vector2(size.x / DESIGN_WIDTH, size.y / DESIGN_HEIGHT);
        }
    }

    #endregion

    #region Formatting

    public static string FormatMoney(int amount)
    {
        return amount.ToString("N0", MoneyFormat);
    }

    public static Version ToVersion(this string version)
    {
        return new Version(version);
    }

    #endregion

    #region Colours, vectors, textures

    public static Color SetOpacity(Color color, float opacity)
    {
        return new Color(color.r, color.g, color.b, opacity);
    }

    public static bool IsTheSame(Color a, Color b)
    {
        const float e = 0.01f;
        return Mathf.Abs(a.r - b.r) < e && Mathf.Abs(a.g - b.g) < e && Mathf.Abs(a.b - b.b) < e && Mathf.Abs(a.a - b.a) < e;
    }

    public static Vector3 Translate(this Vector3 v, float dx, float dy, float dz = 0f)
    {
        return new Vector3(v.x + dx, v.y + dy, v.z + dz);
    }

    // A white texture, so that a material shows its own colour.
    public static Texture2D GetTexture()
    {
        if (_texture == null)
        {
            _texture = new Texture2D(1, 1);
            _texture.SetPixel(0, 0, Color.white);
            _texture.Apply();
        }
        return _texture;
    }

    #endregion

    #region Serialization

    public static void Write(BinaryWriter writer, Vector2 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
    }

    public static Vector2 ReadVector2(BinaryReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        return new Vector2(x, y);
    }

    #endregion
}
