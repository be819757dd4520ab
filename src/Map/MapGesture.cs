/*
 * Moves the MapContent on the same object by each pan step. Awake finds or adds a SimplePanGesture
 * and subscribes to its Panned event. OnEnable and OnDisable switch that gesture on and off along
 * with this component.
 */
using System;
using TouchScript.Gestures.Simple;
using UnityEngine;

/// <summary>
/// Pans the map content after the finger
/// </summary>
public class MapGesture : MonoBehaviour
{
    private MapContent _content;
    private SimplePanGesture _pan;

    void Awake()
    {
        _content = GetComponent<MapContent>();
        _pan = GetComponent<SimplePanGesture>();
        if (_pan == null)
            _pan = gameObject.AddComponent<SimplePanGesture>();
        _pan.Panned += OnPanned;
    }

    void OnEnable()
    {
        if (_pan != null)
            _pan.enabled = true;
    }

    void OnDisable()
    {
        if (_pan != null)
            _pan.enabled = false;
    }

    void OnPanned(object sender, EventArgs e)
    {
        // Needs a MapContent on this object, or _content is null here; the z of the world delta is
        // dropped, and the Position setter moves the transform.
        _content.Position += (Vector2)_pan.WorldDeltaPosition;
    }
}
