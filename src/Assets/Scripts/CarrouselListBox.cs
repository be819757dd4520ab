/*
 * Turns the carousel into a scrolling list with taps disabled. Items keep full size in the middle
 * of the view and only shrink and fade near the edges. The selected item is placed toward the top
 * rather than the centre, and scrolling is clamped so that the first and last items stop inside
 * the view.
 */
using Alpha;
using UnityEngine;

public class CarrouselListBox : CarrouselMenu
{
    protected override void Awake()
    {
        base.Awake();
        TapEnabled = false;
    }

    protected override void UpdateChilds()
    {
        var threshold1 = 1 - ScaleStep;
        var threshold2 = 1 / (ScaleStep * ScaleStep);
        for (int i = 0; i < _childs.Count; i++)
        {
            var child = _childs[i];
            // ratio is the distance from the centre as a fraction of half the view length along
            // the scroll axis, clamped to 0..1.
            var ratio = Mathf.Abs(_positions[i] * 2.0f) /
                        (Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x);
            ratio = Mathf.Clamp01(ratio);
            float scale = 1;
            // Scale stays 1 until ratio passes 1 - ScaleStep, then falls quadratically to 0 at the
            // edge. For example, with ScaleStep 0.25 the threshold is 0.75, and ratio 0.875 gives
            // 1 - 0.125²*16 = 0.75.
            if (ratio > threshold1)
            {
                var squareRatio = ratio - threshold1;
                scale = 1 - squareRatio*squareRatio*threshold2;
            }

            var visible = scale > 0;

            var pos = _positions[i];
            //hack for long building listbox
            if (scale < 1)
            {
                // A shrinking item is pulled toward the centre by up to half a step, so it stays
                // close to its neighbour instead of leaving a gap.
                if (pos > 0)
                {
                    pos -= (DistanceStep/2)*(1f - scale);
                }
                else
                {
                    pos += (DistanceStep/2)*(1f - scale);
                }
            }

            visible = visible && IsPositionInside(pos);

            child.gameObject.SetActive(visible);
            if (visible)
            {
                child.transform.localPosition = Orientation == ScrollOrientation.Vertical
                    ? new Vector3(0, pos, ChildsZMargin)
                    : new Vector3(pos, 0, ChildsZMargin);
                if (Orientation == ScrollOrientation.Vertical)
                {
                    child.transform.localScale = new Vector3(1f, scale, scale);
                }
                else
                {
                    child.transform.localScale = new Vector3(scale, 1f, scale);
                }
                // Opacity follows scale, so edge items fade as they shrink.
                child.Color = Help.SetOpacity(child.Color, scale);
            }
        }
    }

    protected override float CorrectDelta(float delta)
    {
        // The limit is the number of whole steps that fit in half the view, less 0.3 of a step.
        // For example, a view of 600 with step 100 gives 3*100 - 30 = 270.
        var visibleCenter = Mathf.Floor((Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x)*0.5f/DistanceStep)*DistanceStep - DistanceStep*0.3f;
        var position = _positions[_positions.Count - 1] + delta;
        // Stops the last item from rising above -limit. The first-item check runs second, so its
        // result wins when both apply.
        if (position > -visibleCenter)
        {
            delta += -visibleCenter - position;
        }

        position = _positions[0] + delta;
        if (position < visibleCenter)
        {
            delta += visibleCenter - position;
        }

        return delta;
    }

    protected override void Sort()
    {
        // List order is kept as given; only the selected index is validated.
        CheckSelectedIndex();
    }

    protected override void SetPositions()
    {
        // An out-of-range selection falls back to the first item.
        if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
        {
            _selectedIndex = 0;
        }
        //for listbox align
        var quarterSize = Mathf.Floor(ColliderSize.y * 0.5f / DistanceStep);
        var i = 0;
        var index = -_selectedIndex;
        while (i < _positions.Count)
        {
            // The selected item sits a whole number of steps above the centre, with the others one
            // step apart going down. For example, selection 2 with 3 steps and step 100 gives item
            // 2 at 300, item 3 at 200 and item 0 at 500. Only the y size is used, whatever the
            // orientation.
            _positions[i] = -(index) * DistanceStep + quarterSize * DistanceStep;
            i++;
            index = i - _selectedIndex;
        }
    }

    public void CorrectSelection()
    {
        // A zero delta, once corrected, is just the shift needed to bring the list back within the
        // scroll limits.
        Scroll(CorrectDelta(0));
        SetSelection(_selectedIndex);
    }

}
