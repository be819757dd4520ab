/*
 * Keeps an ordered list of child controls and, on Sort, stacks them along one axis centred on the
 * panel's origin, with Margin at both ends and Offset between neighbours. Sort must be called
 * after children change or resize, because adding or removing a child does not move anything.
 */
using System.Collections.Generic;
using UnityEngine;

public enum Orientation
{
    Vertical,
    Horizontal
}

// Lays its controls out in a column (top to bottom) or a row (left to right), centred on its origin.
public class StackPanel : KGUI
{
    private readonly List<KGUI> _childs = new List<KGUI>();

    public Orientation Orientation = Orientation.Vertical;
    public float Offset;
    public float ZOffset;
    public float Margin;

    public int ChildsCount
    {
        get { return _childs.Count; }
    }

    public KGUI this[int index]
    {
        get { return _childs[index]; }
    }

    // A control that is already in the panel keeps its place.
    public void AddChild(KGUI child, int index = -1)
    {
        // The reparenting and the copied Layer and SortingOrder happen even for a child already in
        // the list; an index outside the list appends.
        child.transform.parent = transform;
        child.Layer = Layer;
        child.SortingOrder = SortingOrder;
        if (_childs.Contains(child))
            return;
        if (index < 0 || index >= _childs.Count)
            _childs.Add(child);
        else
            _childs.Insert(index, child);
    }

    public void RemoveChild(KGUI child)
    {
        _childs.Remove(child);
    }

    public void Clear()
    {
        _childs.Clear();
    }

    public void Sort()
    {
        bool vertical = Orientation == Orientation.Vertical;
        float length = 2 * Margin + Offset * Mathf.Max(0, _childs.Count - 1);
        float thickness = 0f;
        foreach (var child in _childs)
        {
            Vector2 size = child.Size;
            length += vertical ? size.y : size.x;
            thickness = Mathf.Max(thickness, vertical ? size.x : size.y);
        }

        // Placement starts at the leading edge inside the margin and steps by each child's half
        // size. Example: vertical, Margin 10, Offset 5, heights 40 and 60 give length 125 and
        // children at y 32.5 and -22.5.
        float position = length * 0.5f - Margin;
        for (int i = 0; i < _childs.Count; i++)
        {
            Vector2 size = _childs[i].Size;
            float half = (vertical ? size.y : size.x) * 0.5f;
            position -= half;
            _childs[i].transform.localPosition = vertical
                ? new Vector3(0f, position, ZOffset * i)
                : new Vector3(-position, 0f, ZOffset * i);
            position -= half + Offset;
        }

        _size = vertical ? new Vector2(thickness, length) : new Vector2(length, thickness);
    }
}
