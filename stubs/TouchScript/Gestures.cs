// Stand-in for TouchScript's gestures (Tap, Press, Release, SimplePan): recognised when InputSimulator touches their object.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public Gesture.GestureState State { get; private set; }
        public Gesture.GestureState PreviousState { get; private set; }

        public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState)
        {
            State = state;
            PreviousState = previousState;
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
        public Vector2 PreviousScreenPosition { get; private set; }

        internal void MoveTo(Vector2 screenPosition)
        {
            PreviousScreenPosition = ScreenPosition;
            ScreenPosition = screenPosition;
        }

        // Sets the state, raises the gesture's own event, then StateChanged; a finished gesture goes back to Possible.
        internal void SetState(GestureState state)
        {
            var previous = _state;
            _state = state;
            OnStateSet(state);
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(state, previous));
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

        public event EventHandler<EventArgs> Tapped;

        protected override void OnStateSet(GestureState state)
        {
            if (state == GestureState.Recognized && Tapped != null)
                Tapped(this, EventArgs.Empty);
        }
    }

    public class PressGesture : Gesture
    {
        public event EventHandler<EventArgs> Pressed;

        protected override void OnStateSet(GestureState state)
        {
            if (state == GestureState.Recognized && Pressed != null)
                Pressed(this, EventArgs.Empty);
        }
    }

    public class ReleaseGesture : Gesture
    {
        public event EventHandler<EventArgs> Released;

        protected override void OnStateSet(GestureState state)
        {
            if (state == GestureState.Recognized && Released != null)
                Released(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public event EventHandler<EventArgs> PanStarted;
        public event EventHandler<EventArgs> Panned;
        public event EventHandler<EventArgs> PanCompleted;

        public Vector3 WorldDeltaPosition { get; private set; }
        public Vector3 LocalDeltaPosition { get; private set; }

        internal void SetDelta(Vector3 worldFrom, Vector3 worldTo)
        {
            WorldDeltaPosition = worldTo - worldFrom;
            var parent = transform.parent;
            LocalDeltaPosition = parent == null ? WorldDeltaPosition : parent.InverseTransformPoint(worldTo) - parent.InverseTransformPoint(worldFrom);
        }

        protected override void OnStateSet(GestureState state)
        {
            if (state == GestureState.Began && PanStarted != null)
                PanStarted(this, EventArgs.Empty);
            if ((state == GestureState.Began || state == GestureState.Changed) && Panned != null)
                Panned(this, EventArgs.Empty);
            if (state == GestureState.Ended && PanCompleted != null)
                PanCompleted(this, EventArgs.Empty);
        }
    }
}
