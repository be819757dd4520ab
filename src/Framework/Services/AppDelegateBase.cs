using UnityEngine;

// Base of the boot scene's application delegate: turns Unity's messages into the application's life cycle.
public abstract class AppDelegateBase : MonoBehaviour
{
    private bool _initialized;
    private bool _paused;

    protected void Start()
    {
        ApplicationInit();
        _initialized = true;
    }

    protected void OnApplicationPause(bool pause)
    {
        if (!_initialized || pause == _paused)
        {
            return;
        }

        _paused = pause;
        if (pause)
        {
            ApplicationResignActive();
        }
        else
        {
            ApplicationBecomeActive();
        }
    }

    protected void OnApplicationQuit()
    {
        if (_initialized && !_paused)
        {
            ApplicationResignActive();
        }
    }

    // Called once, when the application starts.
    protected internal virtual void ApplicationInit()
    {
    }

    // Called when the application comes back from the background.
    protected internal virtual void ApplicationBecomeActive()
    {
    }

    // Called when the application goes to the background or quits.
    protected internal virtual void ApplicationResignActive()
    {
    }
}
