// Stand-in for TouchScript's gestures (Tap, Press, Release, SimplePan): recognised when InputSimulator touches their object.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public Gesture.GestureState State { get; private set; }

        public GestureStateChangeEventArgs(Gesture.GestureState state)
        {
            State = state;
        }
    }

    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized = Ended
        }

        private GestureState _state = GestureState.Possible;

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State
        {
            get { return _state; }
        }

        public Vector2 ScreenPosition { get; private set; }

        internal void MoveTo(Vector2 screenPosition)
        {
            ScreenPosition = screenPosition;
        }

        // Sets the state, raises StateChanged; a finished gesture goes back to Possible.
        internal void SetState(GestureState state)
        {
            _state = state;
            OnStateSet(state);
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(state));
            if (state == GestureState.Ended || state == GestureState.Cancelled || state == GestureState.Failed)
                _state = GestureState.Possible;
        }

        protected virtual void OnStateSet(GestureState state)
        {
        }
    }

    public class TapGesture : Gesture
    {
        public float TimeLimit = float.PositiveInfinity;
    }

    public class PressGesture : Gesture
    {
    }

    public class ReleaseGesture : Gesture
    {
    }
}

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public event EventHandler<EventArgs> Panned;

        public Vector3 WorldDeltaPosition { get; private set; }

        internal void SetDelta(Vector3 worldFrom, Vector3 worldTo)
        {
            WorldDeltaPosition = worldTo - worldFrom;
        }

        protected override void OnStateSet(GestureState state)
        {
            if ((state == GestureState.Began || state == GestureState.Changed) && Panned != null)
                Panned(this, EventArgs.Empty);
        }
    }
}
