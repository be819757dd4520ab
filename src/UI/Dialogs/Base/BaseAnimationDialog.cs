/*
 * Gives dialogs a shared stretch-and-slide animation with sounds. AnimateIn, FastAnimateIn and
 * AnimateOut run their tween first and call the base Dialog method only when it ends.
 * FastAnimateOut calls the base at once and destroys the object after its tween. Open and close
 * clips load on first use and stay cached in the fields.
 */
using System;
using Alpha;
using UnityEngine;

public class BaseAnimationDialog : Dialog
{
    protected AudioClip openSfx;
    protected AudioClip closeSfx;

    public override void AnimateIn()
    {
        if (openSfx == null)
        {
            openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
        }
        SoundManager.Instance.PlaySfx(openSfx);
        // Starts with zero x scale, 0.6 target-screen widths left of the origin, then scales up
        // and moves to the screen center together over 0.5 s.
        transform.localScale = new Vector3(0, 1, 1);
        transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0);
        RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1, 0.5f), new ActionPositionTo(Help.ScreenCenter, 0.5f))),
           new ActionCallFunc(delegate(IActionTarget arg)
           {
               base.AnimateIn();
           })));
    }

    public override void FastAnimateIn()
    {
        if (openSfx == null)
        {
            openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
        }
        SoundManager.Instance.PlaySfx(openSfx);
        transform.localScale = new Vector3(0, 1, 1);
        // Same as AnimateIn, but enters from the right.
        transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0);
        RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1, 0.5f), new ActionPositionTo(Help.ScreenCenter, 0.5f))),
          new ActionCallFunc(delegate(IActionTarget arg)
           {
               base.FastAnimateIn();
           })));
    }


    public override void AnimateOut(CloseBehavior afterClose=CloseBehavior.Destroy)
    {
        if (closeSfx == null)
        {
            closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");
        }
        SoundManager.Instance.PlaySfx(closeSfx);
        // Collapses while moving 0.6 screen widths to the right.
        RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(0, 1, 0.5f), new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0), 0.5f))),
            new ActionCallFunc(delegate(IActionTarget arg)
            {
                base.AnimateOut(afterClose);
            })));
    }

    public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        // The base always gets JustShowNext whatever afterClose says, and no close sound plays;
        // the object slides left and then destroys itself.
        base.FastAnimateOut(CloseBehavior.JustShowNext);
        RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(0, 1, 0.5f), new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0), 0.5f))),
            new ActionCallFunc(delegate(IActionTarget arg)
            {
                UnityEngine.Object.Destroy(gameObject);
            })));
    }
}
