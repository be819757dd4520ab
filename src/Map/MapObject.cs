using UnityEngine;

/// <summary>
/// Map element whose colour is multiplied by the colours of the map elements above it
/// </summary>
public class MapObject : ActionObject
{
    protected Color _displayedColor = Color.white;

    public override Color Color
    {
        get { return _color; }
        set
        {
            _color = value;
            UpdateDisplayedColor();
        }
    }

    /// <summary>
    /// Recompute the own displayed colour from the parents and pass it down to the children
    /// </summary>
    public void UpdateDisplayedColor()
    {
        Color parent = Color.white;
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            MapObject mo = t.GetComponent<MapObject>();
            if (mo != null)
            {
                parent = mo._displayedColor;
                break;
            }
        }

        _displayedColor = _color * parent;
        OnColorChanged();
        Cascade(transform);
    }

    static void Cascade(Transform parent)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            MapObject mo = child.GetComponent<MapObject>();
            if (mo != null)
                mo.UpdateDisplayedColor();
            else
                Cascade(child);
        }
    }

    protected virtual void OnColorChanged()
    {
    }
}
