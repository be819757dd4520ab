/*
 * Shows dialogs one at a time under a single modal camera that is created once, kept across scene
 * loads and registered as a touch layer. ShowDialog appends to a first-in-first-out queue.
 * ShowDialogImmediate hides the current dialog and pushes it and the new one onto a priority
 * stack, so both come before any queued dialog. ShowNext activates the next dialog, or turns the
 * camera off and restores touch when nothing is pending. Closing dialogs call it again from
 * PostAnimateOut. During a scene transition a coroutine defers showing. DialogsPoolEffects adds a
 * faded backdrop and a sound lowpass while dialogs are pending.
 */
using System.Collections;
using System.Collections.Generic;
using TouchScript;
using TouchScript.Layers;
using UnityEngine;
using Alpha;

public class DialogsPool
{
    private GameObject _camera;
    private Dialog _current;

    private CameraLayer2D _cameraLayer;

    private Queue<Dialog> _basePool = new Queue<Dialog>();
    private Stack<Dialog> _priorityPool = new Stack<Dialog>();

    public DialogsPool()
    {
        _camera = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/modalCamera"));
        _camera.transform.position = Help.ScreenCenter;
        _camera.SetActive(false);
        Object.DontDestroyOnLoad(_camera.gameObject);

        BoxCollider2D cl = _camera.AddComponent<BoxCollider2D>();
        // The collider spans the target screen size, so the camera's touch layer covers the whole
        // screen.
        cl.size = Help.TargetScreenSize;

        _cameraLayer = _camera.GetComponent<CameraLayer2D>();
        TouchManager.Instance.AddLayer(_cameraLayer, 0);
    }

    public bool IsBackAction
    {
        get { return _priorityPool.Count > 0; }
    }

    public int Length
    {
        // Counts only queued dialogs. Count adds the priority stack, and neither includes the
        // dialog currently shown.
        get { return _basePool.Count; }
    }

    public void ShowDialog(Dialog dialog)
    {
        _basePool.Enqueue(dialog);

        dialog.Visible = false;
        dialog.transform.parent = _camera.transform;

        // Starts only when nothing is showing and no transition is running. Otherwise the dialog
        // waits for the current one to close, or for the wait coroutine to finish.
        if (_current == null && !IsNeedToWait())
        {
            ShowNext();
        }
    }

    public void ShowDialogImmediate(Dialog dialog)
    {
        if (_current == null)
        {
            ShowDialog(dialog);
            return;
        }

        // The old dialog is pushed first and the new one second, so Pop returns the new dialog,
        // then the old one after it closes.
        _priorityPool.Push(_current);
        _current.AnimateOut(Dialog.CloseBehavior.Hide);
        _current = null;

        _priorityPool.Push(dialog);
        dialog.Visible = false;
        dialog.transform.parent = _camera.transform;

        if (!IsNeedToWait())
        {
            ShowNext();
        }
    }

    public void ShowNext(bool fast = false)
    {
        if (_basePool.Count == 0 && _priorityPool.Count == 0)
        {
            _current = null;
            SceneController.Instance.TouchEnabled = true;
            _camera.SetActive(false);
            return;
        }

        DialogsPoolEffects.Show();

        SceneController.Instance.TouchEnabled = false;
        _camera.SetActive(true);

        // Снизим приоритет TouchLayer из-за проблем с TemplateGrid
        int index = TouchManager.Instance.Layers.IndexOf(_cameraLayer);
        // If another layer was inserted ahead of this one, the modal layer is moved back to index
        // 0.
        if (index > 0)
        {
            TouchManager.Instance.ChangeLayerIndex(index, 0);
        }
        
        if (_priorityPool.Count > 0)
        {
            _current = _priorityPool.Pop();
            if (fast)
            {
                // The fast flag affects only stack dialogs. Queued dialogs always use AnimateIn.
                _current.FastAnimateIn();
            }
            else
            {
                _current.AnimateIn();
            }
        }
        else
        {
            _current = _basePool.Dequeue();
            _current.AnimateIn();
        }

        BackButtonHelper.Instance.Add(_current);

        _current.Visible = true;
    }

    private bool IsNeedToWait()
    {
        // At most one wait coroutine runs at a time. While it exists, callers are told to wait,
        // and it calls ShowNext itself when the transition ends.
        if (SceneTranslatorManager.Instance.TransitionInProgress && _waitForLoadingComplete == null)
        {
            _waitForLoadingComplete = SceneTranslatorManager.Instance.StartCoroutine(WaitForLoadingComplete());
        }
        return _waitForLoadingComplete != null;
    }

    private Coroutine _waitForLoadingComplete;
    private IEnumerator WaitForLoadingComplete()
    {
        while (SceneTranslatorManager.Instance.TransitionInProgress)
        {
            yield return null;
        }

        _waitForLoadingComplete = null;
        ShowNext();
    }

    public int Count { get { return _basePool.Count + _priorityPool.Count; } }

    public Transform Root { get { return _camera.transform; } }
}

public static class DialogsPoolEffects
{
    private static RadialGradient _fade;
    private const float SHOW_DURATION = 0.3f;
    private const float HIDE_DURATION = 0.3f;
    private const float OPACITY = 0.55f;

    public static void Show()
    {
        // Only one backdrop exists at a time, and none is created when no dialogs are pending.
        if (_fade != null || SceneController.Instance.DialogsPool.Count == 0) return;

        SoundManager.Instance.Lowpass(true);

        _fade = new GameObject("Fade").AddComponent<RadialGradient>();
        _fade.Layer = Dialog.LAYER;
        _fade.ContentSize = Help.TargetScreenSize;
        _fade.transform.parent = SceneController.Instance.DialogsPool.Root;
        // Offset by half its size so the gradient is centred on the camera. The z of 10 keeps it
        // behind the dialogs.
        _fade.transform.localPosition = new Vector3(-_fade.ContentSize.x * 0.5f, -_fade.ContentSize.y * 0.5f, 10.0f);
        _fade.Proportional = false;
        _fade.Color1 = new Color32(6, 0, 39, 255);
        _fade.Color2 = new Color32(6, 0, 39, 0);
        _fade.Opacity = 0.0f;
        _fade.UvShift = 0.15f;
        _fade.UvSpread = 0.2f;
        _fade.UpdateView(false);

        // After 0.2 seconds, eases opacity from 0 to 0.55 and UvShift from 0.15 to 0.1, both over
        // 0.3 seconds.
        _fade.RunAction(new ActionSequence(
                                new ActionDelay(0.2f),
                                new ActionEaseSinOut(new ActionUnion(new RadialGradient.ActionUvShiftTo(0.1f, SHOW_DURATION), new ActionOpacityTo(OPACITY, SHOW_DURATION)))
                        ));
    }

    public static void Hide()
    {
        // Runs only when no dialogs remain pending, so closing one dialog while another waits
        // keeps the backdrop.
        if (_fade == null || SceneController.Instance.DialogsPool.Count != 0) return;

        SoundManager.Instance.Lowpass(false);

        _fade.StopAllActions();
        _fade.RunAction(
                                new ActionSequence(
                                    new ActionDelay(0.1f),
                                    new ActionEaseSinIn(new ActionUnion(new RadialGradient.ActionUvShiftTo(0.15f, HIDE_DURATION), new ActionOpacityTo(0.0f, HIDE_DURATION))),
                                    new ActionDestroy(_fade.gameObject)
                                    )
                        );
        // The field is cleared at once while the old object finishes fading and destroys itself. A
        // Show during that fade therefore builds a new backdrop.
        _fade = null;
    }
}
