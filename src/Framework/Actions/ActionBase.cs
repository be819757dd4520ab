using UnityEngine;

namespace Alpha
{
    // Base of every action. The ActionManager starts an action on its target and steps it with the frame time.
    public abstract class ActionBase
    {
        protected IActionTarget _target;
        protected bool _stopped;

        public int Tag { get; set; }

        internal virtual void Start(IActionTarget target)
        {
            _target = target;
            _stopped = false;
        }

        internal virtual void Stop()
        {
            _stopped = true;
        }

        internal abstract void Step(float dt);

        internal abstract bool IsDone { get; }
    }

    // An action that ends: Update gets the share of its time done (0..1; eases may go beyond).
    public abstract class ActionFiniteTime : ActionBase
    {
        private float _elapsed;

        public float Duration { get; protected set; }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _elapsed = 0f;
        }

        internal override void Step(float dt)
        {
            _elapsed += dt;
            Update(Duration > 0f ? Mathf.Min(1f, _elapsed / Duration) : 1f);
        }

        internal override bool IsDone
        {
            get { return _elapsed >= Duration; }
        }

        internal virtual void Update(float t)
        {
        }
    }

    // An action that lasts a time; its Start(target) and Update(t) are overridden by the actions built on it.
    public class ActionInterval : ActionFiniteTime
    {
        public ActionInterval(float duration)
        {
            Duration = Mathf.Max(0f, duration);
        }
    }

    // An action done at once (duration 0): Update(1) runs it a single time.
    public abstract class ActionInstant : ActionFiniteTime
    {
        private bool _done;

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _done = false;
        }

        internal override void Update(float t)
        {
            if (_done || _stopped)
                return;
            _done = true;
            Execute();
        }

        protected abstract void Execute();
    }
}
