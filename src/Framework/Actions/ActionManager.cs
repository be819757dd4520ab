/*
 * Keeps one list of target and action entries. AddAction starts the action at once, and Update
 * steps a copy of the list. Removal marks the entry, stops its action and drops it, whether asked
 * for, by tag, by target, on a destroyed target, or when the action is done. The copy and the
 * Removed flag let actions add or remove entries during Update: new ones wait for the next frame
 * and removed ones are skipped.
 */
using System.Collections.Generic;

namespace Alpha
{
    // Runs the actions of every target; SceneController ticks it once a frame with Time.deltaTime.
    public class ActionManager
    {
        private class Entry
        {
            public IActionTarget Target;
            public ActionBase Action;
            public bool Removed;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public void AddAction(IActionTarget target, ActionBase action)
        {
            if (target == null || action == null)
                return;
            action.Start(target);
            _entries.Add(new Entry { Target = target, Action = action });
        }

        public void RemoveAction(IActionTarget target, ActionBase action)
        {
            RemoveWhere(e => e.Target == target && e.Action == action);
        }

        public void RemoveAction(IActionTarget target, int tag)
        {
            // Tags default to 0, so tag 0 removes every untagged action of the target.
            RemoveWhere(e => e.Target == target && e.Action.Tag == tag);
        }

        public void RemoveTarget(IActionTarget target)
        {
            RemoveWhere(e => e.Target == target);
        }

        public void Update(float dt)
        {
            foreach (var e in _entries.ToArray())
            {
                if (e.Removed)
                    continue;
                if (IsDestroyed(e.Target))
                {
                    Remove(e);
                    continue;
                }
                e.Action.Step(dt);
                // Step may already have removed its own entry.
                if (!e.Removed && e.Action.IsDone)
                    Remove(e);
            }
        }

        private static bool IsDestroyed(IActionTarget target)
        {
            var unityObject = target as UnityEngine.Object;
            // A destroyed Unity object compares equal to null while the reference itself is still
            // set.
            if (!ReferenceEquals(unityObject, null))
                return unityObject == null;
            var wrapper = target as ActionTargetBase;
            return wrapper != null && wrapper.IsDestroyed;
        }

        private void RemoveWhere(System.Predicate<Entry> match)
        {
            foreach (var e in _entries.ToArray())
                if (!e.Removed && match(e))
                    Remove(e);
        }

        private void Remove(Entry e)
        {
            e.Removed = true;
            e.Action.Stop();
            _entries.Remove(e);
        }
    }
}
