// Stand-in for a touch screen: the host's tap/drag commands touch an object through TouchScript's gestures.
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

namespace TouchScript
{
    public static class InputSimulator
    {
        private const int DragSteps = 5;

        // Press and release on the target: its and its parents' Press and Release gestures, then the nearest Tap gesture.
        public static bool Tap(GameObject target)
        {
            List<Gesture> hit = Hit(target);
            if (hit.Count == 0)
                return false;

            Vector2 screen = ToScreen(target.transform.position);
            Recognize<PressGesture>(hit, screen, false);
            Recognize<ReleaseGesture>(hit, screen, false);
            Recognize<TapGesture>(hit, screen, true);
            return true;
        }

        // A touch pressed on one object and moved onto the other: the nearest pan gesture of the first runs Began/Changed/Ended.
        public static bool Drag(GameObject from, GameObject to)
        {
            List<Gesture> hit = Hit(from);
            if (hit.Count == 0)
                return false;

            Vector3 start = from.transform.position;
            Vector3 end = new Vector3(to.transform.position.x, to.transform.position.y, start.z);
            Recognize<PressGesture>(hit, ToScreen(start), false);

            SimplePanGesture pan = (SimplePanGesture)hit.Find(g => g is SimplePanGesture && g.isActiveAndEnabled);
            if (pan != null)
            {
                pan.MoveTo(ToScreen(start));
                Vector3 previous = start;
                for (int i = 1; i <= DragSteps && pan.isActiveAndEnabled; i++)
                {
                    Vector3 current = Vector3.Lerp(start, end, (float)i / DragSteps);
                    pan.MoveTo(ToScreen(current));
                    pan.SetDelta(previous, current);
                    pan.SetState(i == 1 ? Gesture.GestureState.Began : Gesture.GestureState.Changed);
                    previous = current;
                }
                pan.SetDelta(end, end);
                pan.SetState(pan.isActiveAndEnabled ? Gesture.GestureState.Ended : Gesture.GestureState.Cancelled);
            }

            Recognize<ReleaseGesture>(hit, ToScreen(end), false);
            return true;
        }

        private static List<Gesture> Hit(GameObject target)
        {
            var hit = new List<Gesture>();
            if (target == null || !target.activeInHierarchy || !TouchManager.AcceptsTouches)
                return hit;
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (Gesture g in t.GetComponents<Gesture>())
                    if (g.isActiveAndEnabled)
                        hit.Add(g);
            return hit;
        }

        private static void Recognize<T>(List<Gesture> hit, Vector2 screen, bool nearestOnly) where T : Gesture
        {
            foreach (Gesture g in hit)
            {
                if (!(g is T) || !g.isActiveAndEnabled)
                    continue;
                g.MoveTo(screen);
                g.SetState(Gesture.GestureState.Recognized);
                if (nearestOnly)
                    return;
            }
        }

        private static Vector2 ToScreen(Vector3 world)
        {
            Camera camera = Camera.main;
            return camera == null ? new Vector2(world.x, world.y) : (Vector2)camera.WorldToScreenPoint(world);
        }
    }
}
