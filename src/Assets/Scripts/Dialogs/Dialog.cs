/*
 * Gives every dialog its shared open and close flow. Awake subscribes OnClosing to OnCloseHandler,
 * so each close request (InvokeClosing, the back button, or subclass code) blocks touch, hides the
 * pool backdrop and animates the dialog out. The fast variant is used when DialogsPool still holds
 * priority dialogs. The animate methods here finish at once and fall through to private
 * post-steps. After closing, the dialog is either hidden, or freed from BackButtonHelper with the
 * pool asked for the next dialog and, for Destroy, the object destroyed.
 */
using System;
using UnityEngine;
using Alpha;

public delegate void DialogHandler(DialogResult result);

public class Dialog : KGUI, IBackCatcher
{
    public const int LAYER = 8;
    public const int ORDER = 1;

    public enum CloseBehavior
    {
        Destroy,
        Hide,
        JustShowNext,
    }

    /// <summary>
    /// Result passed to OnCloseHandler when the dialog is dismissed without an explicit answer,
    /// such as by the back button.
    /// </summary>
    public DialogResult DefaultCloseAnswer = DialogResult.Cancel;

    protected bool isClosing;
    protected bool isOpening = true;

    public DialogHandler OnCloseHandler;
    public Action        Callback;

    public Action OnOpened;

    protected virtual void Awake()
    {
        // A subclass that overrides Awake without calling base loses this subscription, and
        // closing requests would then skip OnClosing.
        OnCloseHandler += OnClosing;
    }

    protected virtual void OnClosing(DialogResult result)
    {
        isClosing = true;
        SceneController.Instance.TouchEnabled = false;
        DialogsPoolEffects.Hide();
        // IsBackAction is true while the pool's priority stack is non-empty, which happens after
        // ShowDialogImmediate pushed this dialog over another.
        if (SceneController.Instance.DialogsPool.IsBackAction)
        {
            FastAnimateOut();
        }
        else
        {
            AnimateOut();
        }
    }

    public virtual void AnimateIn()
    {
        PostAnimateIn();
    }

    public virtual void FastAnimateIn()
    {
        PostAnimateIn();
    }

    // Все, что нужно сделать после открытия
    private void PostAnimateIn()
    {
        if (OnOpened != null)
        {
            OnOpened();
            // Cleared after the call so the listener fires once, even if a hidden dialog is
            // animated in again later.
            OnOpened = null;
        }
        
        isOpening = false;
        // Re-enables the touch that ShowNext and OnClosing turned off.
        SceneController.Instance.TouchEnabled = true;
    }


    public virtual void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        PostAnimateOut(afterClose);
    }

    public virtual void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        PostAnimateOut(afterClose);
    }

    // Все, что нужно сделать впосле закрытия
    private void PostAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        switch (afterClose)
        {
            case CloseBehavior.Hide:
                Visible = false;
                break;
            case CloseBehavior.JustShowNext:
                BackButtonHelper.Instance.Free(this);
                // The object stays alive here, and the next dialog is shown with the fast
                // animation.
                SceneController.Instance.DialogsPool.ShowNext(true);
                break;
            case CloseBehavior.Destroy:
                BackButtonHelper.Instance.Free(this);
                SceneController.Instance.DialogsPool.ShowNext();
                Destroy(gameObject);
                break;
        }
    }

    public void InvokeClosing(DialogResult res)
    {
        OnCloseHandler(res);
    }

    protected override void OnDestroy()
    {
        if (Callback != null)
        {
            Callback();
        }
        base.OnDestroy();
    }

    #region IBackCatcher

    public virtual System.Action OnBackButtonPressed
    {
        // Returning null while opening or closing makes a back press do nothing, so a close cannot
        // start twice.
        get { return isClosing || isOpening ? null : (() =>
        {
            OnCloseHandler(DefaultCloseAnswer);
        }); }
    }

    #endregion
}
