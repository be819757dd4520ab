/*
 * Builds a small counter widget: a red sprite with a white number centred on it and a black text
 * label beside it. Only the parameterised Load creates the three child objects. Until it runs,
 * UpdateCounter and Size find null fields, so it must come first. The SortingOrder and Layer
 * setters pass their value on to whichever children exist. Size reports the combined footprint of
 * label and icon.
 */
using System;
using UnityEngine;

public class SimpleCounter : KGUI 
{
    /// <summary>
    /// Gap between the icon and the label, used in layout and in Size.
    /// </summary>
    private const float MARGIN = 5;

    private KSprite _icon;
    private KText _counter;
    private KText _label;

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;

            if (_icon != null)
            {
                _icon.SortingOrder = value;
            }

            if (_counter != null)
            {
                _counter.SortingOrder = value;
            }

            if (_label != null)
            {
                _label.SortingOrder = value;
            }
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
            // Writes the Unity layer straight to this object and to each child object that exists.
            gameObject.layer = value;

            if (_icon != null)
            {
                _icon.gameObject.layer = value;
            }

            if (_counter != null)
            {
                _counter.gameObject.layer = value;
            }

            if (_label != null)
            {
                _label.gameObject.layer = value;
            }
        }
    }

    /// <summary>
    /// Throws, because the widget needs a count and a label; callers must use the overload below.
    /// </summary>
    public override void Load()
    {
        throw new System.NotImplementedException("Loading SimpleCounter without parameters doesn't supported!");
    }

    public void Load(int counter, string label, bool centered = true)
    {
        // The sprite and its number are built first; the label comes after them.
        _icon = new GameObject("CounterBack").AddComponent<KSprite>();        
        _icon.transform.parent = gameObject.transform;
        _icon.gameObject.layer = gameObject.layer;
        _icon.SortingOrder = SortingOrder;

        _icon.Color = Palette.Red;

        _icon.transform.localPosition = Vector3.zero;

        _icon.Load("Atlases/Gameplay/Gameplay",
                   "ButtonCounter");

        _counter = new GameObject("Counter").AddComponent<KText>();        
        // The number is parented to the icon, not to this object, so the layout translations of
        // the icon below move the number with it.
        _counter.transform.parent = _icon.transform;
        _counter.gameObject.layer = gameObject.layer;
        _counter.SortingOrder = SortingOrder;

        _counter.FontPath = "Fonts/Rodchenko";
        _counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _counter.FontSize = 36;

        _counter.Color = Color.white;

        _counter.Text = counter.ToString();
        _counter.transform.localPosition = new Vector3(0, -4, -4);

        _label = new GameObject("Label").AddComponent<KText>();        
        _label.transform.parent = transform;
        _label.gameObject.layer = gameObject.layer;
        _label.SortingOrder = SortingOrder;

        _label.transform.localPosition = Vector3.zero;
        _label.FontSize = 36;

        _label.FontPath = "Fonts/MyriadPro";
        _label.Text = label;

        _label.Color = Color.black;
        // The label is loaded here so that its Size is available for the layout below.
        _label.Load();               

        // Centered example with a label 100 wide and an icon 40 wide: the icon moves to x = -55
        // and the label to x = 25, so the pair sits on both sides of the origin.
        if (centered)
        {
            _icon.transform.Translate(_label.Size.x * (-0.5f) - MARGIN, 0, 0);
            _label.transform.Translate(_icon.Size.x * 0.5f + MARGIN, 3, -2);
        }
        else
        {
            // Left-aligned example with an icon 40 wide: the icon moves right by 20 and the label
            // to x = 50, and the label text is then left-aligned.
            _icon.transform.Translate(_icon.Size.x * 0.5f, 0, 0);
            _label.transform.Translate(_icon.Size.x + MARGIN * 2, 3, -2);

            _label.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        }	

        base.Load();
    }

    public void UpdateCounter(int count)
    {
        // Only the number text changes; the layout is not recomputed, so a wider number does not
        // move the label.
        _counter.Text = count.ToString();
    }

    public override Vector2 Size
    {
        get
        {
            // Width is both parts plus two margins, e.g. 100 + 40 + 10 = 150; height is the taller
            // of the two.
            return new Vector2(_label.Size.x + _icon.Size.x + MARGIN * 2,
                               Mathf.Max(_icon.Size.y, _label.Size.y));
        }
        set
        {
            throw new System.NotImplementedException("You can not set the size of SimpleCounter!");
        }
    }
}
