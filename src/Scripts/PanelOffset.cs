/*
 * An empty layout element that only reserves vertical space: it reports a width of 0 and a height
 * of Height.
 */
using UnityEngine;
using Alpha;

// Отступ под большую панельку
public class PanelOffset : KGUI
{
    public int Height;

    public PanelOffset()
    {
    }

    public override Vector2 Size
    {
        get { return new Vector2(0, Height); }
        // Only the y value is kept, cut to an int.
        set { Height = (int)value.y; }
    }
}
