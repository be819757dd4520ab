/*
 * Adapters that let actions drive Unity components: ActionTargetBase implements IActionTarget over
 * a component's transform, and each subclass supplies the component as Owner and, where the
 * component has one, its colour. Position and rotation go to local or world space depending on the
 * local flag, while scale always uses localScale. Run and stop calls forward to the scene's
 * ActionManager, keyed by this target, and are dropped once SceneController reports that it is
 * shutting down.
 */
using UnityEngine;

namespace Alpha
{
    // Lets actions run on a plain Unity object: position, rotation and scale of its transform (local by default).
    public abstract class ActionTargetBase : IActionTarget
    {
        /// <summary>
        /// Chooses local or world space for Position and Rotation; it can be changed later through
        /// ActionsLocalMode.
        /// </summary>
        private bool _local;

        protected ActionTargetBase(bool local)
        {
            _local = local;
        }

        protected abstract Component Owner { get; }

        internal bool IsDestroyed
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so this
            // turns true once the owner or its object is destroyed.
            get { return Owner == null; }
        }

        // The transform that the actions move (callers reach the object's hierarchy through it).
        public Transform transform
        {
            get { return Owner.transform; }
        }

        public Vector3 Position
        {
            get { return _local ? transform.localPosition : transform.position; }
            set
            {
                if (_local)
                    transform.localPosition = value;
                else
                    transform.position = value;
            }
        }

        public Vector3 Rotation
        {
            // eulerAngles comes back normalised to the 0..360 range, so a rotation written as 370
            // reads back as 10.
            get { return _local ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles; }
            set
            {
                if (_local)
                    transform.localRotation = Quaternion.Euler(value);
                else
                    transform.rotation = Quaternion.Euler(value);
            }
        }

        public Vector3 Scale
        {
            // Scale is local in both modes; there is no world-space setter for scale.
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public virtual Color Color
        {
            // The base target has no colour: reads give white and writes are ignored, so colour
            // and opacity actions change nothing on it.
            get { return Color.white; }
            set { }
        }

        public bool ActionsLocalMode
        {
            get { return _local; }
            // Actions read their start value in Start, so switching the mode while one runs makes
            // it keep writing values read in the other space.
            set { _local = value; }
        }

        public void RunAction(ActionBase action)
        {
            // While the scene shuts down the call does nothing rather than reach
            // SceneController.Instance.
            if (!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.AddAction(this, action);
        }

        public void StopAction(ActionBase action)
        {
            if (!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveAction(this, action);
        }

        public void StopAction(int tag)
        {
            if (!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveAction(this, tag);
        }

        public void StopAllActions()
        {
            if (!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveTarget(this);
        }
    }

    // A transform; it has no colour. The actions of every target end when they are done or the object is destroyed,
    // so runOnce asks nothing more.
    public class ActionTransformTarget : ActionTargetBase
    {
        private readonly Transform _transform;

        public ActionTransformTarget(Transform transform, bool runOnce = false)
            : base(true)
        {
            _transform = transform;
        }

        protected override Component Owner
        {
            get { return _transform; }
        }
    }

    // A mesh renderer: its transform and its material colour.
    public class ActionMeshRendererTarget : ActionTargetBase
    {
        private readonly MeshRenderer _renderer;

        public ActionMeshRendererTarget(MeshRenderer renderer, bool runOnce = false)
            : base(true)
        {
            _renderer = renderer;
        }

        protected override Component Owner
        {
            get { return _renderer; }
        }

        public override Color Color
        {
            // Renderer.material gives this renderer its own material instance, so the colour
            // change does not spread to other renderers sharing the material.
            get { return _renderer.material.color; }
            set { _renderer.material.color = value; }
        }
    }

    // A sprite renderer: its transform and colour.
    public class ActionSpriteRendererTarget : ActionTargetBase
    {
        private readonly SpriteRenderer _renderer;

        public ActionSpriteRendererTarget(SpriteRenderer renderer, bool runOnce = false)
            : base(true)
        {
            _renderer = renderer;
        }

        public SpriteRenderer Target
        {
            get { return _renderer; }
        }

        protected override Component Owner
        {
            get { return _renderer; }
        }

        public override Color Color
        {
            get { return _renderer.color; }
            set { _renderer.color = value; }
        }
    }

    // A tk2d sprite: its transform and colour.
    public class ActionTk2dBaseSpriteTarget : ActionTargetBase
    {
        private readonly tk2dBaseSprite _sprite;

        /// <summary>
        /// Unlike the other targets, this one lets the caller choose world space through local.
        /// </summary>
        public ActionTk2dBaseSpriteTarget(tk2dBaseSprite sprite, bool runOnce = false, bool local = true)
            : base(local)
        {
            _sprite = sprite;
        }

        protected override Component Owner
        {
            get { return _sprite; }
        }

        public override Color Color
        {
            get { return _sprite.color; }
            set { _sprite.color = value; }
        }
    }
}
