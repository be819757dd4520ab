/*
 * Interval actions that tween one property of an IActionTarget: position, rotation, scale, colour
 * or opacity. Each follows one pattern: the constructor stores a goal or a change, Start calls the
 * base Start and records the target's current value, and Update(t) writes that value plus the
 * change times t back to the target. "To" actions end on an absolute value, while "By" actions add
 * their change to whatever was read at Start. Reading the start value in Start rather than in the
 * constructor means a tween begins from where the target is when it starts running, not from where
 * it was when the action was built.
 */
using UnityEngine;

namespace Alpha
{
    // Which components of a vector an action changes.
    [System.Flags]
    public enum Axes
    {
        X = 1,
        Y = 2,
        Z = 4,
        All = X | Y | Z
    }

    public class ActionPositionTo : ActionInterval
    {
        private readonly Vector3 _to;
        /// <summary>
        /// Recorded in Start; at t = 0 Update writes exactly this value and at t = 1 exactly _to.
        /// </summary>
        private Vector3 _from;

        public ActionPositionTo(Vector3 to, float duration)
            : base(duration)
        {
            _to = to;
        }

        public ActionPositionTo(float x, float y, float z, float duration)
            : this(new Vector3(x, y, z), duration)
        {
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
        }

        internal override void Update(float t)
        {
            // Linear interpolation: from (0,0,0) to (10,0,0), t = 0.3 gives (3,0,0).
            _target.Position = _from + (_to - _from) * t;
        }
    }

    public class ActionPositionBy : ActionInterval
    {
        private readonly Vector3 _delta;
        private Vector3 _from;

        public ActionPositionBy(Vector3 delta, float duration)
            : base(duration)
        {
            _delta = delta;
        }

        public ActionPositionBy(float x, float y, float z, float duration)
            : this(new Vector3(x, y, z), duration)
        {
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
        }

        internal override void Update(float t)
        {
            // The change is relative to the position read at Start, so a delta of (5,0,0) from
            // (2,1,0) ends at (7,1,0).
            _target.Position = _from + _delta * t;
        }
    }

    // Moves to a random point within (rangeX, rangeY) of a centre, picked when it starts; z stays.
    public class ActionPositionRandom : ActionInterval
    {
        private readonly Vector3 _center;
        private readonly float _rangeX;
        private readonly float _rangeY;
        private Vector3 _from;
        private Vector3 _to;

        public ActionPositionRandom(Vector3 center, float rangeX, float rangeY, float duration)
            : base(duration)
        {
            _center = center;
            _rangeX = rangeX;
            _rangeY = rangeY;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
            // Random.Range with floats may return either bound, so the goal lies within the closed
            // range on each axis; it is drawn again every time the action starts.
            _to = new Vector3(_center.x + Random.Range(-_rangeX, _rangeX), _center.y + Random.Range(-_rangeY, _rangeY), _from.z);
        }

        internal override void Update(float t)
        {
            _target.Position = _from + (_to - _from) * t;
        }
    }

    // Moves to a point along an arc that rises above the straight line by (1 - flatness) of the distance.
    public class ActionPositionDropTo : ActionInterval
    {
        private readonly Vector3 _to;
        private readonly float _flatness;
        private Vector3 _from;

        public ActionPositionDropTo(Vector3 to, float duration, float flatness)
            : base(duration)
        {
            _to = to;
            _flatness = flatness;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
        }

        internal override void Update(float t)
        {
            // 4*t*(1-t) is 0 at both ends and 1 at t = 0.5, so the arc peaks halfway. From (0,0,0)
            // to (10,0,0) with flatness 0.5 the peak height is 0.5*10 = 5, giving (5,5,0) at t =
            // 0.5; flatness 1 gives a straight line.
            float height = (1f - _flatness) * Vector3.Distance(_from, _to) * 4f * t * (1f - t);
            _target.Position = _from + (_to - _from) * t + new Vector3(0f, height, 0f);
        }
    }

    // Turns to the given euler angles the short way round.
    public class ActionRotateTo : ActionInterval
    {
        private readonly Vector3 _to;
        private Vector3 _from;
        private Vector3 _delta;

        public ActionRotateTo(Vector3 to, float duration)
            : base(duration)
        {
            _to = to;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Rotation;
            // DeltaAngle returns the signed shortest difference in degrees, so going from 350 to
            // 10 gives +20 rather than -340.
            _delta = new Vector3(Mathf.DeltaAngle(_from.x, _to.x), Mathf.DeltaAngle(_from.y, _to.y), Mathf.DeltaAngle(_from.z, _to.z));
        }

        internal override void Update(float t)
        {
            _target.Rotation = _from + _delta * t;
        }
    }

    public class ActionRotateBy : ActionInterval
    {
        private readonly Vector3 _delta;
        private Vector3 _from;

        public ActionRotateBy(Vector3 delta, float duration)
            : base(duration)
        {
            _delta = delta;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            // No wrapping is applied here, so a delta of 360 on an axis makes a full turn.
            _from = target.Rotation;
        }

        internal override void Update(float t)
        {
            _target.Rotation = _from + _delta * t;
        }
    }

    // Scales to a size; only the given axes change. The (x, y) forms leave z as it is unless Axes say otherwise.
    public class ActionScaleTo : ActionInterval
    {
        private readonly Vector3 _to;
        private readonly Axes _axes;
        private Vector3 _from;

        public ActionScaleTo(Vector3 scale, float duration, Axes axes = Axes.All)
            : base(duration)
        {
            _to = scale;
            _axes = axes;
        }

        public ActionScaleTo(float scale, float duration, Axes axes = Axes.All)
            : this(new Vector3(scale, scale, scale), duration, axes)
        {
        }

        public ActionScaleTo(float x, float y, float duration)
            : this(new Vector3(x, y, 1f), duration, Axes.X | Axes.Y)
        {
        }

        public ActionScaleTo(float x, float y, float duration, Axes axes)
            : this(new Vector3(x, y, 1f), duration, axes)
        {
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Scale;
        }

        internal override void Update(float t)
        {
            // All three components are interpolated, but only the axes selected in _axes are
            // written.
            Vector3 s = _from + (_to - _from) * t;
            // Unselected axes are read back each frame instead of from _from, so changes made to
            // them meanwhile by other code are kept.
            Vector3 current = _target.Scale;
            _target.Scale = new Vector3((_axes & Axes.X) != 0 ? s.x : current.x,
                                        (_axes & Axes.Y) != 0 ? s.y : current.y,
                                        (_axes & Axes.Z) != 0 ? s.z : current.z);
        }
    }

    // Adds to the scale on every axis.
    public class ActionScaleBy : ActionInterval
    {
        private readonly float _delta;
        private Vector3 _from;

        public ActionScaleBy(float delta, float duration)
            : base(duration)
        {
            _delta = delta;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Scale;
        }

        internal override void Update(float t)
        {
            // The same amount goes on every axis: from (1,2,1) with delta 0.5 the end is
            // (1.5,2.5,1.5).
            _target.Scale = _from + new Vector3(_delta, _delta, _delta) * t;
        }
    }

    public class ActionColorTo : ActionInterval
    {
        private readonly Color _to;
        private Color _from;

        public ActionColorTo(Color to, float duration)
            : base(duration)
        {
            _to = to;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color;
        }

        internal override void Update(float t)
        {
            // All four channels, opacity included, move toward the goal.
            _target.Color = _from + (_to - _from) * t;
        }
    }

    // Adds to the red, green and blue; the opacity stays.
    public class ActionColorBy : ActionInterval
    {
        private readonly Color _delta;
        private Color _from;

        public ActionColorBy(Color delta, float duration)
            : base(duration)
        {
            _delta = delta;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color;
        }

        internal override void Update(float t)
        {
            // Opacity is read from the target each frame, so another action changing it at the
            // same time is not overwritten.
            _target.Color = new Color(_from.r + _delta.r * t, _from.g + _delta.g * t, _from.b + _delta.b * t, _target.Color.a);
        }
    }

    // Changes only the opacity.
    public class ActionOpacityTo : ActionInterval
    {
        private readonly float _to;
        private float _from;

        public ActionOpacityTo(float opacity, float duration)
            : base(duration)
        {
            _to = opacity;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color.a;
        }

        internal override void Update(float t)
        {
            // Color is a struct, so the property's value is copied, changed and written back;
            // setting .a on the property directly would not compile.
            Color c = _target.Color;
            c.a = _from + (_to - _from) * t;
            _target.Color = c;
        }
    }

    // Changes only the red, green and blue to a colour; the opacity stays.
    public class ActionDyeHard : ActionInterval
    {
        private readonly Color _to;
        private Color _from;

        public ActionDyeHard(Color to, float duration)
            : base(duration)
        {
            _to = to;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color;
        }

        internal override void Update(float t)
        {
            // Opacity is left at the target's current value each frame, so an opacity action can
            // run alongside.
            _target.Color = new Color(_from.r + (_to.r - _from.r) * t, _from.g + (_to.g - _from.g) * t, _from.b + (_to.b - _from.b) * t, _target.Color.a);
        }
    }
}
