using UnityEngine;

namespace Alpha
{
    // What an action reads and changes on the object it runs on.
    public interface IActionTarget
    {
        Vector3 Position { get; set; }
        Vector3 Rotation { get; set; }
        Vector3 Scale { get; set; }
        Color Color { get; set; }
        bool ActionsLocalMode { get; set; }

        void RunAction(ActionBase action);
        void StopAction(ActionBase action);
        void StopAction(int tag);
        void StopAllActions();
    }
}
