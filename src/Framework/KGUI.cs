using UnityEngine;

// Base of every control: loads once, keeps its layer on the game object and hands its opacity down to the controls under it.
public class KGUI : ActionObject
{
    protected bool _isLoaded;
    private int _sortingOrder;

    // Busy: the screen ignores input and the back key for now.
    public bool IsLocked { get; set; }

    public virtual int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    public virtual int Layer
    {
        get { return gameObject.layer; }
        set { Alpha.RuntimeTools.SetLayer(gameObject, value, true); }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            SetChildrenOpacity(transform, value.a);
        }
    }

    private static void SetChildrenOpacity(Transform parent, float opacity)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            var control = child.GetComponent<KGUI>();
            if (control != null)
            {
                if (control._isLoaded)
                    control.Color = Help.SetOpacity(control.Color, opacity);
            }
            else
                SetChildrenOpacity(child, opacity);
        }
    }

    public virtual void Load()
    {
        _isLoaded = true;
    }

    // A control nobody loaded loads itself before its first frame.
    protected virtual void Start()
    {
        if (!_isLoaded)
            Load();
    }

    public virtual void Close(System.Action callBack)
    {
        Destroy(gameObject);
        if (callBack != null)
            callBack();
    }
}
