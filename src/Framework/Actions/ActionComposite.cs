/*
 * Builds larger actions out of smaller ones: a sequence, a parallel union and an endless repeat,
 * plus a delay and two one-shot instants. The manager starts each composite once and then steps
 * it. Each composite turns its own progress into Start, Update and Stop calls on its children and
 * hands them its target. The timing of a sequence or a union is fixed by its children's durations
 * when it is built.
 */
using UnityEngine;

namespace Alpha
{
    // Runs its actions one after another; each starts when the one before it ends.
    public class ActionSequence : ActionInterval
    {
        /// <summary>
        /// _starts[i] is the time, measured from the start of the sequence, at which child i
        /// begins. Durations 1, 0 and 2 give starts 0, 1 and 1 and a total of 3.
        /// </summary>
        private readonly ActionFiniteTime[] _actions;
        private readonly float[] _starts;
        /// <summary>
        /// A child is started lazily, at the first Update that reaches it; _currentStarted records
        /// whether that has happened.
        /// </summary>
        private int _current;
        private bool _currentStarted;

        public ActionSequence(params ActionFiniteTime[] actions)
            : base(TotalDuration(actions))
        {
            _actions = actions;
            _starts = new float[actions.Length];
            float start = 0f;
            for (int i = 0; i < actions.Length; i++)
            {
                _starts[i] = start;
                start += actions[i].Duration;
            }
        }

        // The flag (MM_General_Page) changes nothing: the sequence runs the same either way.
        public ActionSequence(bool flag, params ActionFiniteTime[] actions)
            : this(actions)
        {
        }

        private static float TotalDuration(ActionFiniteTime[] actions)
        {
            float d = 0f;
            foreach (var a in actions)
                d += a.Duration;
            return d;
        }

        /// <summary>
        /// Resetting here lets the same sequence be started again, as ActionRepeatForever does.
        /// </summary>
        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _current = 0;
            _currentStarted = false;
        }

        /// <summary>
        /// Stop is passed on only to a child that has already been started.
        /// </summary>
        internal override void Stop()
        {
            base.Stop();
            if (_current < _actions.Length && _currentStarted)
                _actions[_current].Stop();
        }

        /// <summary>
        /// In one call the loop finishes every child whose time ran out, so a long frame can skip
        /// through several of them. With durations 1, 0 and 2 and t = 0.5 (1.5 s), child 0 gets
        /// Update(1), child 1 gets Update(1), and child 2 gets Update(0.25).
        /// </summary>
        internal override void Update(float t)
        {
            float time = t * Duration;
            while (_current < _actions.Length && !_stopped)
            {
                var action = _actions[_current];
                if (!_currentStarted)
                {
                    action.Start(_target);
                    _currentStarted = true;
                }
                bool last = _current == _actions.Length - 1;
                // At t = 1 every child gets exactly 1, so rounding in t * Duration cannot leave
                // one short of its end.
                float local = action.Duration > 0f ? (t >= 1f ? 1f : (time - _starts[_current]) / action.Duration) : 1f;
                // The last child is held below its end until the sequence itself reaches t = 1, so
                // both finish in the same frame. Earlier children are clamped to 1, so they never
                // get more than their end.
                if (local >= 1f && !(last && t < 1f))
                {
                    action.Update(last ? local : 1f);
                    if (last)
                        return;
                    _current++;
                    _currentStarted = false;
                    continue;
                }
                action.Update(local);
                return;
            }
        }
    }

    // Runs its actions together; it lasts as long as the longest one.
    public class ActionUnion : ActionInterval
    {
        private readonly ActionFiniteTime[] _actions;

        public ActionUnion(params ActionFiniteTime[] actions)
            : base(MaxDuration(actions))
        {
            _actions = actions;
        }

        /// <summary>
        /// An empty union lasts 0.
        /// </summary>
        private static float MaxDuration(ActionFiniteTime[] actions)
        {
            float d = 0f;
            foreach (var a in actions)
                d = Mathf.Max(d, a.Duration);
            return d;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            foreach (var a in _actions)
                a.Start(target);
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var a in _actions)
                a.Stop();
        }

        /// <summary>
        /// Each child's progress is the elapsed time divided by its own duration, capped at 1. In a
        /// 2 s union a 0.5 s child gets 0.4 at t = 0.1 and 1 from t = 0.25 on. Short children keep
        /// getting Update(1) every frame until the longest one ends. If a child causes the union to
        /// be stopped, the rest are not updated.
        /// </summary>
        internal override void Update(float t)
        {
            foreach (var a in _actions)
            {
                if (_stopped)
                    return;
                if (a.Duration <= 0f)
                    a.Update(1f);
                else if (a.Duration >= Duration)
                    a.Update(t);
                else
                    a.Update(Mathf.Min(1f, t * Duration / a.Duration));
            }
        }
    }

    // Runs an action again and again; it never ends by itself.
    public class ActionRepeatForever : ActionBase
    {
        private readonly ActionInterval _action;
        private float _elapsed;

        public ActionRepeatForever(ActionInterval action)
        {
            _action = action;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _elapsed = 0f;
            _action.Start(target);
        }

        internal override void Stop()
        {
            base.Stop();
            _action.Stop();
        }

        /// <summary>
        /// A zero-length child runs and is restarted once per step.
        /// </summary>
        internal override void Step(float dt)
        {
            if (_action.Duration <= 0f)
            {
                _action.Update(1f);
                if (!_stopped)
                    _action.Start(_target);
                return;
            }
            // Each full period finishes the child, subtracts its duration and restarts it.
            // Duration 0.5 with 0.4 elapsed and dt 0.7 finishes twice and then calls Update(0.2).
            // The child gets Update directly, so its own elapsed time is never used.
            _elapsed += dt;
            while (_elapsed >= _action.Duration && !_stopped)
            {
                _action.Update(1f);
                _elapsed -= _action.Duration;
                if (!_stopped)
                    _action.Start(_target);
            }
            if (!_stopped)
                _action.Update(_elapsed / _action.Duration);
        }

        /// <summary>
        /// Never done, so only removal or a destroyed target ends it.
        /// </summary>
        internal override bool IsDone
        {
            get { return false; }
        }
    }

    // Waits.
    public class ActionDelay : ActionInterval
    {
        public ActionDelay(float duration)
            : base(duration)
        {
        }
    }

    // Calls a function with the target once.
    public class ActionCallFunc : ActionInstant
    {
        private readonly System.Action<IActionTarget> _func;

        /// <summary>
        /// A null function is allowed and does nothing; the function gets the target the action was
        /// started on.
        /// </summary>
        public ActionCallFunc(System.Action<IActionTarget> func)
        {
            _func = func;
        }

        protected override void Execute()
        {
            if (_func != null)
                _func(_target);
        }
    }

    // Destroys a game object (given itself or by one of its components).
    public class ActionDestroy : ActionInstant
    {
        private readonly GameObject _gameObject;

        public ActionDestroy(GameObject gameObject)
        {
            _gameObject = gameObject;
        }

        /// <summary>
        /// The object is taken from the component when the action is built, not when it runs.
        /// </summary>
        public ActionDestroy(Component component)
            : this(component.gameObject)
        {
        }

        protected override void Execute()
        {
            // Unity's == treats a destroyed object as null, so an object that is already gone is
            // skipped.
            if (_gameObject != null)
                Object.Destroy(_gameObject);
        }
    }
}
