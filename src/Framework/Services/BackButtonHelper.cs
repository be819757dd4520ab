using System.Collections.Generic;
using UnityEngine;

// Something that answers the device back key. A null action means "ignore the key now".
public interface IBackCatcher
{
    System.Action OnBackButtonPressed { get; }
}

// Keeps a stack of back-key catchers; the last added one answers the device back key.
public class BackButtonHelper : MonoBehaviour
{
    private static BackButtonHelper _instance;

    private readonly List<IBackCatcher> _catchers = new List<IBackCatcher>();

    public static BackButtonHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("BackButtonHelper").AddComponent<BackButtonHelper>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public void Add(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
        _catchers.Add(catcher);
    }

    public void Free(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        _catchers.RemoveAll(c => c is Object && (Object)c == null);
        if (_catchers.Count == 0)
        {
            return;
        }

        System.Action action = _catchers[_catchers.Count - 1].OnBackButtonPressed;
        if (action != null)
        {
            action();
        }
    }
}
