using UnityEngine;

namespace Alpha
{
    public static class RuntimeTools
    {
        // Puts an object (and, when recursive, everything under it) on a layer.
        public static void SetLayer(GameObject go, int layer, bool recursive = true)
        {
            if (go == null)
                return;
            go.layer = layer;
            if (!recursive)
                return;
            foreach (Transform child in go.transform)
                SetLayer(child.gameObject, layer, true);
        }

        // A gentle endless pulse of the scale around its size (1 when the amplitude and duration are 0).
        public static ActionBase CreatePulseAction(float amplitude, float duration, float delay)
        {
            if (amplitude <= 0f)
                amplitude = 0.05f;
            if (duration <= 0f)
                duration = 0.5f;
            return new ActionRepeatForever(new ActionSequence(
                new ActionDelay(delay),
                new ActionEaseSinInOut(new ActionScaleTo(1f + amplitude, duration)),
                new ActionEaseSinInOut(new ActionScaleTo(1f, duration))));
        }
    }
}

// The same layer setter as an extension of GameObject (used where Alpha is not imported).
public static class GameObjectExtensions
{
    public static void SetLayer(this GameObject go, int layer, bool recursive = true)
    {
        Alpha.RuntimeTools.SetLayer(go, layer, recursive);
    }
}
