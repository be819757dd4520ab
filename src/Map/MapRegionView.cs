/*
 * Colours a region's PolygonMesh with the midpoint of two region colours, multiplied by the
 * displayed colour that MapObject passes down from its parents. Each colour setter and each change
 * in displayed colour rebuilds the fill.
 */
using UnityEngine;

/// <summary>
/// Filled shape of a region on the map: gradient colours and outline
/// </summary>
public class MapRegionView : MapObject
{
    [SerializeField]
    private Color _regionColor1 = Color.white;
    [SerializeField]
    private Color _regionColor2 = Color.white;
    [SerializeField]
    private Color _edgeColor = Color.black;

    private PolygonMesh _fill;

    public Color RegionColor1
    {
        get { return _regionColor1; }
        set
        {
            _regionColor1 = value;
            UpdateMesh();
        }
    }

    public Color RegionColor2
    {
        get { return _regionColor2; }
        set
        {
            _regionColor2 = value;
            UpdateMesh();
        }
    }

    public Color EdgeColor
    {
        get { return _edgeColor; }
        set
        {
            _edgeColor = value;
            UpdateMesh();
        }
    }

    /// <summary>
    /// Rebuild the colours of the region shape
    /// </summary>
    public void UpdateMesh()
    {
        // The PolygonMesh is looked up on first use; if the object has none, the method does
        // nothing.
        if (_fill == null)
            _fill = GetComponent<PolygonMesh>();

        if (_fill != null)
            _fill.Color = Color.Lerp(_regionColor1, _regionColor2, 0.5f) * _displayedColor;
    }

    protected override void OnColorChanged()
    {
        UpdateMesh();
    }
}
