/*
 * An icon sprite and a text label, placed side by side, that can be built only through Load(icon,
 * label, color). That method creates both children, copies the parent's layer and sorting order to
 * them, and positions them. The SortingOrder and Layer setters pass new values to any children
 * already created. The parameterless Load and the Size setter both throw.
 */
using System;
using UnityEngine;

public class ResultParameter : KGUI
{
    private const Single MARGIN = 5;

    #region Childs

    private KSprite _icon;
    private KText _label;

    #endregion

    public override Int32 SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
            if (_icon != null)
                _icon.SortingOrder = value;
            if (_label != null)
                _label.SortingOrder = value;
        }
    }

    public override Int32 Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            // Writes the layer straight to the GameObject and does not call the base setter.
            gameObject.layer = value;
            if (_icon != null)
                _icon.gameObject.layer = value;
            if (_label != null)
                _label.gameObject.layer = value;
        }
    }

    public override void Load()
    {
        throw new System.NotImplementedException("Loading ResultParameter without parameters doesn't supported!");
    }

    public void Load(String icon, String label, Color color)
    {
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.gameObject.layer = gameObject.layer;
        _icon.SortingOrder = SortingOrder;
        _icon.Load("Atlases/Gameplay/Gameplay", icon);

        _label = new GameObject("Label").AddComponent<KText>();
        _label.transform.parent = transform;
        _label.gameObject.layer = gameObject.layer;
        _label.SortingOrder = SortingOrder;
        _label.FontSize = 36;
        _label.FontPath = "Fonts/Rodchenko";
        _label.Text = label;
        _label.Color = color;
        _label.Load();

        // Each child is offset by half of the other's width plus MARGIN. With an icon 40 wide and
        // a label 100 wide, the label sits at x = 25 and the icon at x = −55. The label is lowered
        // by 3.
        _label.transform.localPosition = new Vector3(_icon.Size.x * 0.5f + MARGIN, -3f, 0f);
        _icon.transform.localPosition = new Vector3(_label.Size.x * -0.5f - MARGIN, 0f, 0f);

        // Runs only after both children exist.
        base.Load();
    }

    public override Vector2 Size
    {
        get
        {
            // Width is the sum of both widths plus one MARGIN, for example 100 + 40 + 5 = 145, and
            // height is the taller child; it reads both children, so Load must have run.
            return new Vector2(_label.Size.x + _icon.Size.x + MARGIN, Mathf.Max(_icon.Size.y, _label.Size.y));
        }
        set
        {
            throw new System.NotImplementedException("You can not set the size of ResultParameter!");
        }
    }
}
