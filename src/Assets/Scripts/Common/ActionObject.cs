/*
 * Wraps a Unity object's transform and active state behind overridable properties and forwards
 * requests to start or stop actions on it to the scene controller's action manager. A local-mode
 * flag decides whether Position and Rotation use local or world transform values. Destroying the
 * object asks the manager to drop every action that targets it.
 */
using UnityEngine;
using Alpha;

public class ActionObject : UnityObject, IActionTarget
{
    #region Variables and Properties

    protected Vector2 _size;
    
    /// <summary>
    /// When true, Position and Rotation read and write the transform's local values instead of
    /// world values; Scale is local either way.
    /// </summary>
    private bool _local;
    protected Color _color = Color.white;

    #endregion


    #region Functions

    /// <summary>
    /// Removes this target from the action manager on destroy, so the manager holds no entries for
    /// an object that is gone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        StopAllActions();
    }
	#endregion


    #region Properties

    public virtual Vector2 Size
    {
        get { return _size; }
        set { _size = value; }
    }

    public virtual Vector3 Position
    {
        get
        {
            return _local ? transform.localPosition : transform.position;
        }
        set
        {
            if (_local)
                transform.localPosition = value;
            else
                transform.position = value;
        }
    }

    public virtual Vector3 Rotation
    {
        get
        {
            // Rotation is exposed as Euler angles converted from the quaternion, so a value read
            // back can differ from the one written; for example, a written 370 degrees reads back
            // as 10.
            return _local ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
        }
        set
        {
            if (_local)
                transform.localRotation = Quaternion.Euler(value);
            else
                transform.rotation = Quaternion.Euler(value);
        }
    }

    public virtual Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public virtual Color Color
    {
        // Color is only stored here; nothing in this class applies it to a renderer.
        get { return _color; }
        set { _color = value; }
    }
    
    public virtual bool Visible
    {
        // activeSelf reflects only this object's own flag, so this can be true while a parent is
        // inactive.
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public virtual bool ActionsLocalMode
    {
        get { return _local; }
        set { _local = value; }
    }

    #endregion


    #region IActionTarget Members

    public virtual void RunAction(ActionBase action)
    {
        // Every action call is skipped while the scene controller is shutting down, so its
        // instance is not touched during teardown.
        if(!SceneController.IsShuttingDown)
            SceneController.Instance.ActionManager.AddAction(this, action);
    }

    public virtual void StopAction(ActionBase action)
    {
        if(!SceneController.IsShuttingDown)
            SceneController.Instance.ActionManager.RemoveAction(this, action);
    }

    public virtual void StopAction(int tag)
    {
        if(!SceneController.IsShuttingDown)
            SceneController.Instance.ActionManager.RemoveAction(this, tag);
    }

    public virtual void StopAllActions()
    {
        if(!SceneController.IsShuttingDown)
            SceneController.Instance.ActionManager.RemoveTarget(this);
    }

    #endregion
}
