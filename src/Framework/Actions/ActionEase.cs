/*
 * Each ease wraps an inner interval of the same duration, passes Start and Stop on to it, and
 * gives it Ease(t) in place of the raw progress. Every curve maps 0 to 0 and any t of 1 or more to
 * exactly 1, so the inner action ends at its end value. In between, the back and elastic curves
 * leave 0..1, so inner actions get values outside it.
 */
using UnityEngine;

namespace Alpha
{
    // Runs an action with its time reshaped by an easing curve.
    public abstract class ActionEase : ActionInterval
    {
        protected readonly ActionInterval _action;

        /// <summary>
        /// The duration is copied from the inner action once, when the ease is built.
        /// </summary>
        protected ActionEase(ActionInterval action)
            : base(action.Duration)
        {
            _action = action;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            _action.Start(target);
        }

        internal override void Stop()
        {
            base.Stop();
            _action.Stop();
        }

        internal override void Update(float t)
        {
            _action.Update(Ease(t));
        }

        protected abstract float Ease(float t);
    }

    public class ActionEaseExponentialIn : ActionEase
    {
        public ActionEaseExponentialIn(ActionInterval action) : base(action) { }

        /// <summary>
        /// 2^(10(t-1)) gives 0.03125 at t = 0.5 but about 0.001 just above 0, hence the explicit 0.
        /// </summary>
        protected override float Ease(float t)
        {
            return t <= 0f ? 0f : (t >= 1f ? 1f : Mathf.Pow(2f, 10f * (t - 1f)));
        }
    }

    public class ActionEaseExponentialOut : ActionEase
    {
        public ActionEaseExponentialOut(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            // The formula gives 0.96875 at t = 0.5 but only 1 - 2^-10 at t = 1, hence the forced
            // 1.
            return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }

    public class ActionEaseExponentialInOut : ActionEase
    {
        public ActionEaseExponentialInOut(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            if (t <= 0f || t >= 1f)
                return Mathf.Clamp01(t);
            // Time is doubled and each half is scaled into half the range. t = 0.25 gives 0.015625
            // and t = 0.75 gives 0.984375.
            t *= 2f;
            if (t < 1f)
                return 0.5f * Mathf.Pow(2f, 10f * (t - 1f));
            return 0.5f * (2f - Mathf.Pow(2f, -10f * (t - 1f)));
        }
    }

    public class ActionEaseSinIn : ActionEase
    {
        public ActionEaseSinIn(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            return t >= 1f ? 1f : 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
        }
    }

    public class ActionEaseSinOut : ActionEase
    {
        public ActionEaseSinOut(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            return t >= 1f ? 1f : Mathf.Sin(t * Mathf.PI * 0.5f);
        }
    }

    public class ActionEaseSinInOut : ActionEase
    {
        public ActionEaseSinInOut(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            return t >= 1f ? 1f : -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
        }
    }

    // Goes a little back before moving on (overshoot 1.70158 by default).
    public class ActionEaseBackIn : ActionEase
    {
        private readonly float _overshoot;

        public ActionEaseBackIn(ActionInterval action, float overshoot = 1.70158f)
            : base(action)
        {
            _overshoot = overshoot;
        }

        protected override float Ease(float t)
        {
            // Dips below 0 first: with the default overshoot, t = 0.5 gives about -0.088.
            return t >= 1f ? 1f : t * t * ((_overshoot + 1f) * t - _overshoot);
        }
    }

    // Goes a little past the end and comes back.
    public class ActionEaseBackOut : ActionEase
    {
        private readonly float _overshoot;

        public ActionEaseBackOut(ActionInterval action, float overshoot = 1.70158f)
            : base(action)
        {
            _overshoot = overshoot;
        }

        protected override float Ease(float t)
        {
            if (t >= 1f)
                return 1f;
            // The mirror of back-in: with the default overshoot, t = 0.5 gives about 1.088.
            t -= 1f;
            return t * t * ((_overshoot + 1f) * t + _overshoot) + 1f;
        }
    }

    public class ActionEaseBounceOut : ActionEase
    {
        public ActionEaseBounceOut(ActionInterval action) : base(action) { }

        protected override float Ease(float t)
        {
            if (t >= 1f)
                return 1f;
            // Four parabolas, split at about 0.364, 0.727 and 0.909. t = 0.5 falls in the second
            // one: 0.5 - 1.5/2.75 ≈ -0.0455, which gives 0.015625 + 0.75 = 0.765625.
            if (t < 1f / 2.75f)
                return 7.5625f * t * t;
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    // Springs at the start (period 0.3 by default; a negative period swings the other way).
    public class ActionEaseElasticIn : ActionEase
    {
        private readonly float _period;

        public ActionEaseElasticIn(ActionInterval action, float period = 0.3f)
            : base(action)
        {
            _period = period;
        }

        protected override float Ease(float t)
        {
            // A zero period would divide by zero in the sine, so it returns plain clamped t. With
            // period 0.3, t = 0.9 gives -0.25, and the formula reaches exactly 1 at t = 1.
            if (t <= 0f || t >= 1f || _period == 0f)
                return Mathf.Clamp01(t);
            float s = _period / 4f;
            t -= 1f;
            return -Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * Mathf.PI * 2f / _period);
        }
    }

    // Springs at the end (period 0.3 by default).
    public class ActionEaseElasticOut : ActionEase
    {
        private readonly float _period;

        public ActionEaseElasticOut(ActionInterval action, float period = 0.3f)
            : base(action)
        {
            _period = period;
        }

        protected override float Ease(float t)
        {
            // With period 0.3, t = 0.1 gives 0.5 * sin(π/6) + 1 = 1.25, so the value passes its
            // end early and settles back to 1.
            if (t <= 0f || t >= 1f || _period == 0f)
                return Mathf.Clamp01(t);
            float s = _period / 4f;
            return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * Mathf.PI * 2f / _period) + 1f;
        }
    }
}
