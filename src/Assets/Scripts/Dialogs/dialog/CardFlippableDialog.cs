/*
 * Lets a dialog open out of a card view and close back into it. With a card, the card flies to the
 * screen centre and collapses, then the dialog grows from that spot. Closing reverses this and
 * returns the card to its saved pose, or to the carousel slot the menu reports. Without a card,
 * the dialog slides in from one side and out the other. AnimateIn saves the card's position, scale
 * and rotation, and both close methods read them back, so AnimateIn must run before a card close.
 */
using System;
using UnityEngine;
using Alpha;

public abstract class CardFlippableDialog : Dialog
{
    /// <summary>
    /// Optional; when set, it is asked on close for the card's current x so the card returns to
    /// where the carousel now shows it.
    /// </summary>
    private CarrouselMenu          _menu;
    /// <summary>
    /// Card's world position after the z shift in AnimateIn; it is the target when the card returns
    /// on close.
    /// </summary>
    private Vector3                _cardPosition;
    /// <summary>
    /// Where the card was when it was hidden; the dialog starts from here, and the card reappears
    /// here on close.
    /// </summary>
    private Vector3                _cachedPosition;
    private Vector3                _cardScale;
    private Vector3                _cardRotation;

    protected CardView _cardView;
    protected AudioClip _closeSfx;

    public AudioClip OpenSfx;
    public DialogHandler OnBeforeClose;

    public override void Load()
    {
        // Always throws; callers must use Load(CardView, CarrouselMenu) so the card and menu are
        // bound.
        throw new Exception("This MonoBehaviour does not support calling Load method without parameters");
    }

    public void Load(CardView cardView, CarrouselMenu menu = null)
    {
        // Base loading runs before the card and menu fields are set.
        base.Load();

        _cardView = cardView;
        _menu     = menu;
    }

    public CardView CardView
    {
        get { return _cardView; }
        set
        {
            // Assigning null destroys the current card's GameObject; assigning another card only
            // swaps the reference.
            if (value == null && _cardView != null)
            {
               Destroy(_cardView.gameObject);
            }
            _cardView = value;
        }
    }

    public override void AnimateIn()
    {
        // The dialog starts with zero width and stays that way until the card animation hands
        // over.
        transform.localScale = new Vector3(0.0f, 0.5f, 1.0f);
        if (_cardView != null)
        {
            // Shifts the card −10 on z for the whole time the dialog is open; the end of the card
            // close path shifts it back by +10.
            _cardView.transform.Translate(0.0f, 0.0f, -10.0f);
            _cardPosition   = _cardView.transform.position;
            _cardScale      = _cardView.transform.localScale;
            _cardRotation   = _cardView.transform.rotation.eulerAngles;

            _cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(Vector3.zero, 0.5f)));
            _cardView.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(Help.ScreenCenter.x,Help.ScreenCenter.y,_cardView.transform.position.z, 0.5f)));
            // Runs alongside the 0.5 s rotate and move. The collapse takes only 0.3 s, so the card
            // is hidden before its move ends, at a point that may not be the centre yet.
            _cardView.RunAction(new ActionSequence(new ActionCallFunc( delegate{ 
                    if (OpenSfx == null) OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
                    SoundManager.Instance.PlaySfx(OpenSfx); }),
                                                       new ActionEaseExponentialIn(new ActionScaleTo(0.0f, 2.0f, 0.3f, Axes.All)),                                                      
                                                       new ActionCallFunc( delegate{  
                                                           _cardView.gameObject.SetActive(false);
                                                           // Because of that early hide, the dialog starts at
                                                           // the card's position at that moment and then moves
                                                           // to the centre over 0.2 s. Base AnimateIn runs only
                                                           // once it arrives.
                                                           _cachedPosition = _cardView.transform.position;
                                                           transform.position = _cachedPosition;
                                                           RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1.0f, 0.2f, Axes.All)));
                                                           RunAction(new ActionSequence(
                                                                      new ActionPositionTo(Help.ScreenCenter, 0.2f),
                                                                      new ActionCallFunc(delegate {base.AnimateIn(); })));
                                                       })
                           ));
        }
        else
        {
            if (OpenSfx == null) OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
            SoundManager.Instance.PlaySfx(OpenSfx);
            transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            // The card-less path starts the dialog 0.6 screen widths to the left of the parent.
            transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0.0f, 0.0f);
            RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1.0f, 0.5f, Axes.All),
                                                                                          new ActionPositionTo(Help.ScreenCenter,
                        0.5f))),new ActionCallFunc(delegate {base.AnimateIn(); })));
        }
    }

    public override void FastAnimateIn()
    {
        if (OpenSfx == null) OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
        SoundManager.Instance.PlaySfx(OpenSfx);
        transform.localScale    = new Vector3(0.0f, 1.0f, 1.0f);
        // The fast path enters from the right instead, at 0.6 screen widths.
        transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0.0f, 0.0f);

        RunAction(
            new ActionSequence(
                new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1.0f, 0.5f, Axes.All), new ActionPositionTo(Help.ScreenCenter, 0.5f))),
                new ActionCallFunc(delegate
                    {
                        base.FastAnimateIn();
                        // Invoked once, then cleared so a later open does not fire it again.
                        if (OnOpened != null)
                        {
                            OnOpened();
                            OnOpened = null;
                        }
                    })
            )
        );
    }

    public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        if (_closeSfx == null) _closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");
        SoundManager.Instance.PlaySfx(_closeSfx);
        // The card animation runs only when the dialog will be destroyed and a card exists; every
        // other close just slides the dialog away.
        if ((afterClose == CloseBehavior.Destroy) && (_cardView != null))
        {
            _cardView.gameObject.SetActive(true);
            // Resets the card to no rotation, the spot where it vanished and a collapsed scale,
            // ready to grow back.
            _cardView.transform.rotation = Quaternion.Euler(Vector3.zero);
            _cardView.transform.position = _cachedPosition;
            _cardView.transform.localScale = new Vector3(0.0f, 2.0f, 0.0f);

            float cardposx;
            // Only x is taken from the menu; y and z keep the values saved in AnimateIn.
            if (_menu != null && _menu.GetPositionOf(_cardView, out cardposx))
                _cardPosition.x = cardposx;
            
            // Moves the dialog toward the card's target at the same time as it shrinks.
            RunAction(new ActionEaseExponentialIn(new ActionPositionTo(_cardPosition, 0.5f)));
            RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(0.0f, 0.5f, 0.2f, Axes.All)),
                new ActionCallFunc(delegate
                {
                    // Starts only after the dialog has shrunk: the card then restores its
                    // rotation, scale and position.
                    _cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(_cardRotation, 0.5f)));
                    _cardView.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(_cardScale, 0.2f, Axes.All)));
                    _cardView.RunAction(new ActionSequence(
                               new ActionPositionTo(_cardPosition, 0.2f), new ActionCallFunc(delegate
                                          {
                                                               _cardView.transform.Translate(0.0f, 0.0f, 10.0f);
                                                               // Base close runs only after the card has finished
                                                               // its move.
                                                               base.AnimateOut(afterClose);
                                          })));
                })));
        }
        else
        {
            // Shrinks while moving 0.6 screen widths to the right of where it is now.
            RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(0.0f, 1.0f, 0.5f, Axes.All),
                new ActionPositionBy(Help.TargetScreenSize.x * 0.6f, 0.0f, 0.0f, 0.5f))), new ActionCallFunc(delegate{base.AnimateOut(afterClose); })));
        }

    }

    public override void FastAnimateOut(CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
    {
        // Base is always told JustShowNext, whatever afterClose is. This method destroys the
        // dialog itself at the end of both paths.
        base.FastAnimateOut(Dialog.CloseBehavior.JustShowNext);
        transform.Translate(0.0f, 0.0f, -10.0f);
        if ((afterClose == CloseBehavior.Destroy) && (_cardView != null))
        {
            _cardView.gameObject.SetActive(true);
            _cardView.transform.rotation = Quaternion.Euler(Vector3.zero);
            _cardView.transform.position = _cachedPosition;
            _cardView.transform.localScale = new Vector3(0.0f, 2.0f, 0.0f);

            float cardposx;
            if (_menu != null && _menu.GetPositionOf(_cardView, out cardposx))
                _cardPosition.x = cardposx;

            // Both actions wait 0.2 s before they start.
            RunAction(new ActionSequence(new ActionDelay(0.2f),new ActionEaseExponentialIn(new ActionPositionTo(_cardPosition, 0.5f))));
            RunAction(new ActionSequence( new ActionDelay(0.2f),new ActionEaseExponentialIn(new ActionScaleTo(0.0f, 0.5f,0.2f, Axes.All)), new ActionCallFunc(delegate
                {
                    _cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(_cardRotation, 0.5f)));
                    _cardView.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(_cardScale, 0.2f, Axes.All)));
                    _cardView.RunAction(new ActionSequence(new ActionPositionTo(_cardPosition, 0.2f),
                        new ActionCallFunc(delegate { _cardView.transform.Translate(0.0f, 0.0f, 10.0f); })));
                    // Runs as soon as the card's actions have been started, without waiting for
                    // them to finish.
                    Destroy(gameObject);
                })));
        }
        else
        {
            RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(0.0f, 1.0f, 0.5f, Axes.All),
                new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0.0f, 0.0f), 0.5f))),
                new ActionCallFunc(delegate { Destroy(gameObject); })));
        }
    }

    protected override void OnClosing(DialogResult result)
    {
        // Invoked once and cleared before the base closing logic runs.
        if (OnBeforeClose != null)
        {
            OnBeforeClose(result);
            OnBeforeClose = null;
        }
        base.OnClosing(result);
    }
}
