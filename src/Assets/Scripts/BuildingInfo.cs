/*
 * Shows one building parameter as an icon followed by a left-aligned value label. Load(parameter,
 * counter) creates the two children and UpdateView refreshes the icon sprite and text. The sorting
 * order and layer setters pass their value to the children, and the combined size is computed from
 * both children.
 */
using System;
using Alpha;
using UnityEngine;

public class BuildingInfo : KGUI
{
    private const float MARGIN = 10f;

    private KSprite _icon;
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
            // The null checks allow the setter to run before Load has created the children.
            if (_icon != null) _icon.SortingOrder = value;
            if (_label != null) _label.SortingOrder = value;
        }
    }

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            gameObject.layer = value;
            if (_icon != null) _icon.gameObject.layer = value;
            if (_label != null) _label.gameObject.layer = value;
        }
    }

    public override void Load()
    {
        // Only Load(parameter, counter) builds this widget, because the icon sprite and text
        // depend on the parameter.
        throw new NotImplementedException("Loading BuildingInfo without parameters doesn't supported!");
    }

    public void Load(BuildingParam parameter, int counter)
    {
        var name = GetName(parameter);

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.gameObject.layer = gameObject.layer;
        _icon.SortingOrder = SortingOrder;
        _icon.Load("Atlases/Gameplay/Gameplay", "Buildings" + name);
        // The icon's left edge sits at the widget origin; the label starts MARGIN past the icon's
        // right edge.
        _icon.transform.localPosition = new Vector3(_icon.Size.x * 0.5f, 0, 0);

        _label = new GameObject("Label").AddComponent<KText>();
        _label.transform.parent = transform;
        _label.gameObject.layer = gameObject.layer;
        _label.SortingOrder = SortingOrder;
        _label.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _label.FontSize = 36;
        _label.FontPath = "Fonts/MyriadPro";
        _label.Color = Color.black;
        _label.Load();
        _label.transform.localPosition = new Vector3(_icon.Size.x + MARGIN, 0, 0);

        UpdateView(parameter, counter);

        base.Load();
    }

    public void UpdateView(BuildingParam parameter, int counter)
    {
        var name = GetName(parameter);
        _icon.SpriteName = "Buildings" + name;

        if (parameter == BuildingParam.Money)
        {
            _label.Text = Help.FormatMoney(counter);
            // Money values under 50,000 get a percent sign; larger values are shown as a plain
            // amount.
            if (counter < 50000)
            {
                _label.Text += " %";
            }
        }
        else
        {
            // Other parameters show the count followed by the localized word form chosen for that
            // count, using the key "Building." plus the parameter name.
            _label.Text = string.Format("{0} {1}", counter, LangLibrary.GetNumeral(counter, "Building." + name));
        }
    }

    /// <summary>
    /// Maps the parameter to the suffix shared by the sprite name and the text key. Reputation uses
    /// "Cross" and Time uses "Turn", and any other value leaves the suffix empty.
    /// </summary>
    private string GetName(BuildingParam parameter)
    {
        var name = string.Empty;
        switch (parameter)
        {
            case BuildingParam.Jail:
                name = "Jail";
                break;
            case BuildingParam.Money:
                name = "Money";
                break;
            case BuildingParam.Reputation:
                name = "Cross";
                break;
            case BuildingParam.Time:
                name = "Turn";
                break;
        }
        return name;
    }

    public override Vector2 Size
    {
        // Width covers the icon, the margin and the label; height is the taller of the two.
        get { return new Vector2(_label.Size.x + _icon.Size.x + MARGIN, Mathf.Max(_icon.Size.y, _label.Size.y)); }
        set { throw new NotSupportedException("You can not set the size of BuildingInfo!"); }
    }
}
