/*
 * Each item's offset from the centre along the scroll axis lives in _positions, index for index
 * with _childs; drags add the same amount to every offset, SetPositions recomputes them all from
 * _selectedIndex, and UpdateChilds turns offsets into each item's local position, scale, opacity
 * and visibility. When a drag ends, Sort picks the item nearest the centre and StartSnap sets up a
 * distance that Update then plays out frame by frame; JumpTo does the same for a chosen index,
 * while SetSelection places the items at once. In Round style, Shown wraps offsets into a ring of
 * length Count*DistanceStep. Items have to go through AddChilds so the two lists stay the same
 * length.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

// A one-line scrolling menu: its controls stand DistanceStep apart along one axis, shrink and fade away from the
// centre, and the one nearest the centre is selected. Drag to scroll (it snaps to the selection when let go), tap an
// item to bring it to the centre. Style Round wraps the line into a ring.
public class CarrouselMenu : KGUI
{
    public enum ScrollOrientation
    {
        Horizontal,
        Vertical
    }

    public enum ScrollStyle
    {
        Flat,
        Round
    }

    private const float SNAP_SPEED = 10f;

    protected List<KGUI> _childs = new List<KGUI>();
    /// <summary>
    /// Offsets along the scroll axis, before any ring wrapping, one per entry of _childs.
    /// </summary>
    protected List<float> _positions = new List<float>();
    protected int _selectedIndex;

    private BoxCollider2D _collider;
    private Vector2 _colliderSize;
    /// <summary>
    /// Drag distance gathered before the DeadZone is crossed; reset on every new press.
    /// </summary>
    private float _dragged;
    private bool _scrolling;
    /// <summary>
    /// Set by any pan, even one inside the dead zone, so the release that follows is not taken as a
    /// tap.
    /// </summary>
    private bool _panned;
    private bool _snapping;
    /// <summary>
    /// Distance the snap animation still has to move every item.
    /// </summary>
    private float _snapLeft;

    public ScrollOrientation Orientation = ScrollOrientation.Horizontal;
    public ScrollStyle Style = ScrollStyle.Flat;
    public float DistanceStep = 100f;
    public float ScaleStep = 0.2f;
    public float ScaleToAlpha = 1f;
    public float MaxScale = 1f;
    public float DeadZone;
    public float ChildsZMargin;
    public bool TapEnabled = true;
    public bool UserInteractive = true;

    public event Action<KGUI, int> SelectedChanged;

    public Vector2 ColliderSize
    {
        get { return _colliderSize; }
        // The value is stored even before Awake creates the collider, and Awake applies it; it
        // also bounds which items are shown, through IsPositionInside.
        set
        {
            _colliderSize = value;
            if (_collider != null)
                _collider.size = value;
        }
    }

    public int Count
    {
        get { return _childs.Count; }
    }

    public KGUI this[int index]
    {
        get { return _childs[index]; }
    }

    public int SelectedId
    {
        get { return _selectedIndex; }
    }

    protected virtual void Awake()
    {
        _collider = gameObject.AddComponent<BoxCollider2D>();
        _collider.size = _colliderSize;
        gameObject.AddComponent<PressGesture>().StateChanged += OnPressGesture;
        gameObject.AddComponent<ReleaseGesture>().StateChanged += OnReleaseGesture;
        gameObject.AddComponent<SimplePanGesture>().StateChanged += OnPanGesture;
    }

    public void AddChilds(params KGUI[] items)
    {
        foreach (var item in items)
        {
            item.transform.parent = transform;
            _childs.Add(item);
            // A placeholder offset; SetPositions below lays every item out around the current
            // selection.
            _positions.Add(0f);
        }
        SetPositions();
        UpdateChilds();
    }

    public void Clear(bool destroy = false, Transform childsParent = null)
    {
        foreach (var child in _childs)
        {
            if (child == null)
                continue;
            if (destroy)
                Destroy(child.gameObject);
            else
                child.transform.parent = childsParent;
        }
        _childs.Clear();
        _positions.Clear();
        // The selection is reset without raising SelectedChanged.
        _selectedIndex = 0;
        _snapping = false;
    }

    // Selects an item and puts it in place at once.
    public void SetSelection(int index)
    {
        if (_childs.Count == 0)
            return;
        int old = _selectedIndex;
        // Out-of-range indexes are clamped: 7 with five items selects 4, and -1 selects 0.
        _selectedIndex = Mathf.Clamp(index, 0, _childs.Count - 1);
        _snapping = false;
        SetPositions();
        UpdateChilds();
        if (old != _selectedIndex)
            RaiseSelectedChanged();
    }

    // Selects an item and scrolls it into place.
    public void JumpTo(int index)
    {
        if (_childs.Count == 0)
            return;
        int old = _selectedIndex;
        _selectedIndex = Mathf.Clamp(index, 0, _childs.Count - 1);
        StartSnap();
        // The event fires now, before the snap animation has finished.
        if (old != _selectedIndex)
            RaiseSelectedChanged();
    }

    public bool GetPositionOf(KGUI item, out float position)
    {
        int index = _childs.IndexOf(item);
        position = 0f;
        if (index < 0)
            return false;
        // Converts the item's wrapped offset to world space.
        position = transform.TransformPoint(AxisVector(Shown(index))).x;
        return true;
    }

    public void Scroll(float delta)
    {
        delta = CorrectDelta(delta);
        for (int i = 0; i < _positions.Count; i++)
            _positions[i] += delta;
        UpdateChilds();
    }

    // Where the items stand when the selected one is in the centre (rightwards, or downwards when vertical).
    protected virtual void SetPositions()
    {
        for (int i = 0; i < _positions.Count; i++)
            _positions[i] = AxisSign * (i - _selectedIndex) * DistanceStep;
    }

    // A flat menu stops when its first or last item reaches the centre.
    protected virtual float CorrectDelta(float delta)
    {
        if (Style == ScrollStyle.Round || _positions.Count == 0)
            return delta;
        // Horizontal example: item 0 at -50 and delta 80 would put it at +30, so delta is cut to
        // 50 and item 0 stops exactly at the centre.
        float first = AxisSign * (_positions[0] + delta);
        if (first > 0f)
            delta -= AxisSign * first;
        // The same check for the last item, which may not go left of (or above) the centre.
        float last = AxisSign * (_positions[_positions.Count - 1] + delta);
        if (last < 0f)
            delta -= AxisSign * last;
        return delta;
    }

    // After a drag: selects the item nearest the centre and scrolls it into place.
    protected virtual void Sort()
    {
        CheckSelectedIndex();
        StartSnap();
    }

    protected void CheckSelectedIndex()
    {
        if (_childs.Count == 0)
            return;
        int nearest = 0;
        for (int i = 1; i < _positions.Count; i++)
            if (Mathf.Abs(Shown(i)) < Mathf.Abs(Shown(nearest)))
                nearest = i;
        if (nearest == _selectedIndex)
            return;
        _selectedIndex = nearest;
        RaiseSelectedChanged();
    }

    protected bool IsPositionInside(float position)
    {
        // Half the collider's size along the scroll axis; both edges count as inside.
        float half = (Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x) * 0.5f;
        return position >= -half && position <= half;
    }

    protected virtual void UpdateChilds()
    {
        for (int i = 0; i < _childs.Count; i++)
        {
            var child = _childs[i];
            float shown = Shown(i);
            // Shrink grows with distance: ScaleStep 0.2, DistanceStep 100 and an offset of 150
            // give loss 0.3, so scale is 0.7*MaxScale and, with ScaleToAlpha 1, alpha is 0.7; at
            // 500 the loss is 1 and the item is hidden.
            float loss = Mathf.Clamp01(ScaleStep * Mathf.Abs(shown) / DistanceStep);
            float scale = MaxScale * (1f - loss);
            float alpha = Mathf.Clamp01(1f - loss * ScaleToAlpha);
            bool visible = scale > 0f && alpha > 0f && IsPositionInside(shown);
            // Hidden items are deactivated and skip the rest, which also leaves them out of tap
            // hit tests.
            child.gameObject.SetActive(visible);
            if (!visible)
                continue;
            Vector3 position = AxisVector(shown);
            position.z = ChildsZMargin;
            child.transform.localPosition = position;
            child.transform.localScale = new Vector3(scale, scale, scale);
            child.Color = Help.SetOpacity(child.Color, alpha);
        }
    }

    // Callable by the owner to lay the carrousel out at once (CardPicker does so after filling it).
    public new void Start()
    {
        base.Start();
    }

    public override void Load()
    {
        // Lays the items out before the base Load runs.
        SetPositions();
        UpdateChilds();
        base.Load();
    }

    protected virtual void Update()
    {
        if (!_snapping || _positions.Count == 0)
            return;
        // Each frame moves a share min(1, 10*dt) of what is left, an ease-out: at 60 fps about a
        // sixth, so 100 left becomes about 83.3 after one frame.
        float step = _snapLeft * Mathf.Min(1f, SNAP_SPEED * Time.deltaTime);
        // Once less than half a unit would remain, the rest is taken in this frame, so _snapLeft
        // reaches exactly 0.
        if (Mathf.Abs(_snapLeft - step) < 0.5f)
            step = _snapLeft;
        _snapLeft -= step;
        for (int i = 0; i < _positions.Count; i++)
            _positions[i] += step;
        if (_snapLeft == 0f)
        {
            _snapping = false;
            // Rebuilds exact offsets from the selection, which also clears the whole-ring
            // multiples that Round scrolling piles up.
            SetPositions();
        }
        UpdateChilds();
    }

    private void StartSnap()
    {
        if (_positions.Count == 0)
            return;
        // SetPositions works in place, so the current offsets are copied, the goal is read for the
        // selected item, and the copy is put back; every item then moves by that same distance.
        var current = new List<float>(_positions);
        SetPositions();
        _snapLeft = _positions[_selectedIndex] - current[_selectedIndex];
        _positions.Clear();
        _positions.AddRange(current);
        if (Style == ScrollStyle.Round)
            _snapLeft = Mathf.Repeat(_snapLeft + RingLength * 0.5f, RingLength) - RingLength * 0.5f;
        _snapping = true;
    }

    private float AxisSign
    {
        // Vertical uses -1 because positive y points up, so higher indexes go downward.
        get { return Orientation == ScrollOrientation.Vertical ? -1f : 1f; }
    }

    private Vector3 AxisVector(float position)
    {
        return Orientation == ScrollOrientation.Vertical ? new Vector3(0f, position, 0f) : new Vector3(position, 0f, 0f);
    }

    private float RingLength
    {
        // Kept above zero so Mathf.Repeat never gets a zero length when the menu is empty.
        get { return Mathf.Max(1, _positions.Count) * DistanceStep; }
    }

    // Where an item is shown: on a Round menu the line closes into a ring.
    private float Shown(int index)
    {
        if (Style != ScrollStyle.Round)
            return _positions[index];
        // Ring of 500: an offset of 300 gives Repeat(550, 500) = 50, minus 250, so the item is
        // shown at -200 on the other side.
        return Mathf.Repeat(_positions[index] + RingLength * 0.5f, RingLength) - RingLength * 0.5f;
    }

    private void RaiseSelectedChanged()
    {
        // The index check guards against a selection left beyond the list.
        if (SelectedChanged != null && _selectedIndex < _childs.Count)
            SelectedChanged(_childs[_selectedIndex], _selectedIndex);
    }

    private bool AcceptsTouch
    {
        get { return UserInteractive && !IsLocked && Alpha.SceneController.Instance.TouchEnabled && _childs.Count > 0; }
    }

    private void OnPressGesture(object sender, GestureStateChangeEventArgs e)
    {
        // PressGesture reports a touch-down with state Ended; this resets the drag state for the
        // new touch and is not gated by AcceptsTouch.
        if (e.State != Gesture.GestureState.Ended)
            return;
        _panned = false;
        _scrolling = false;
        _dragged = 0f;
    }

    private void OnPanGesture(object sender, GestureStateChangeEventArgs e)
    {
        if (!AcceptsTouch)
            return;
        var pan = (SimplePanGesture)sender;
        if (e.State == Gesture.GestureState.Began || e.State == Gesture.GestureState.Changed)
        {
            _panned = true;
            // Dragging stops any snap still running.
            _snapping = false;
            // Converting to local space makes the scroll follow the menu's own scale and rotation.
            Vector3 local = transform.InverseTransformVector(pan.WorldDeltaPosition);
            float delta = Orientation == ScrollOrientation.Vertical ? local.y : local.x;
            if (!_scrolling)
            {
                _dragged += delta;
                if (Mathf.Abs(_dragged) < DeadZone)
                    return;
                _scrolling = true;
                // Once the dead zone is crossed, the whole amount gathered is applied at once:
                // with DeadZone 10, moves of 4, 4 and 5 scroll by 13 on the third.
                delta = _dragged;
            }
            Scroll(delta);
        }
        else if (e.State == Gesture.GestureState.Ended || e.State == Gesture.GestureState.Cancelled)
        {
            _scrolling = false;
            // Whether or not the dead zone was crossed, the end of a pan selects the nearest item
            // and snaps it into place.
            Sort();
        }
    }

    // A tap (a release without a drag) brings the item under the touch to the centre.
    private void OnReleaseGesture(object sender, GestureStateChangeEventArgs e)
    {
        if (e.State != Gesture.GestureState.Ended || _panned || !TapEnabled || !AcceptsTouch)
            return;
        Vector2 touch = ((Gesture)sender).ScreenPosition;
        int nearest = -1;
        float best = float.MaxValue;
        for (int i = 0; i < _childs.Count; i++)
        {
            if (!_childs[i].gameObject.activeSelf)
                continue;
            // Compared in screen space by squared distance, which needs no square root and keeps
            // the same order.
            float distance = (ToScreen(_childs[i].transform.position) - touch).sqrMagnitude;
            if (distance < best)
            {
                best = distance;
                nearest = i;
            }
        }
        if (nearest >= 0 && nearest != _selectedIndex)
            JumpTo(nearest);
    }

    private static Vector2 ToScreen(Vector3 world)
    {
        Camera camera = Camera.main;
        // Without a main camera the world x and y are used as if they were screen coordinates.
        return camera == null ? new Vector2(world.x, world.y) : (Vector2)camera.WorldToScreenPoint(world);
    }
}
