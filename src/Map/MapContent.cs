using UnityEngine;

/// <summary>
/// Pannable and zoomable container of the map regions
/// </summary>
public class MapContent : MonoBehaviour
{
    /// <summary>
    /// Size of the content at scale 1
    /// </summary>
    public Vector2 Size = new Vector2(1000, 1000);

    [SerializeField]
    private Vector2 _position = Vector2.zero;
    [SerializeField]
    private Vector2 _anchorPoint = new Vector2(0.5f, 0.5f);
    [SerializeField]
    private Vector2 _scale = Vector2.one;

    private MapGesture _gesture;

    /// <summary>
    /// Point of the scene where the anchor point of the content is placed
    /// </summary>
    public Vector2 Position
    {
        get { return _position; }
        set
        {
            _position = value;
            Apply();
        }
    }

    /// <summary>
    /// Point of the content (0..1 of its size) placed at <see cref="Position"/>
    /// </summary>
    public Vector2 AnchorPoint
    {
        get { return _anchorPoint; }
        set
        {
            _anchorPoint = value;
            Apply();
        }
    }

    public Vector2 Scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            Apply();
        }
    }

    /// <summary>
    /// Pan gesture of the map; disabled, the map stays still
    /// </summary>
    public MapGesture MapGesture
    {
        get
        {
            // Looked up once, then added when absent. Reading this property can add a component.
            if (_gesture == null)
                _gesture = GetComponent<MapGesture>();
            if (_gesture == null)
                _gesture = gameObject.AddComponent<MapGesture>();
            return _gesture;
        }
    }

    /// <summary>
    /// Position that brings the given point of the content to the given scene point at the given scale
    /// </summary>
    public Vector2 PositionFor(Vector2 contentPoint, Vector2 scenePoint, Vector2 scale)
    {
        // Inverse of Apply. With anchor 0.5, Size 1000 and scale 2, placing content point 100 at
        // scene 0 gives 0 + (500 - 100)·2 = 800.
        return new Vector2(scenePoint.x + (_anchorPoint.x * Size.x - contentPoint.x) * scale.x,
                           scenePoint.y + (_anchorPoint.y * Size.y - contentPoint.y) * scale.y);
    }

    void Apply()
    {
        transform.localScale = new Vector3(_scale.x, _scale.y, 1);
        // Moves the local origin so that the anchor point lands on Position. The z value is kept.
        transform.localPosition = new Vector3(_position.x - _anchorPoint.x * Size.x * _scale.x,
                                              _position.y - _anchorPoint.y * Size.y * _scale.y,
                                              transform.localPosition.z);
    }
}
