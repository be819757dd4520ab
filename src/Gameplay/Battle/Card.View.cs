/*
 * Creates and drives the CardView of a card: it makes or reuses the view, refreshes it, animates a
 * melee hit and fades the view out when the card is destroyed.
 */
using System;
using Alpha;
using UnityEngine;

// The view parts of the card model (Model/Card.cs): the CardView of a card and its battle animations.
public partial class Card
{
    public CardView CreateView(bool preview, bool available = true, int layer = 0)
    {
        CardView view = new GameObject(Data.Type.ToString()).AddComponent<CardView>();
        // Card is set before Load because the view reads its Card while building its parts.
        view.Card = this;
        view.Load(available);
        view.Layer = layer;
        View = view;
        return view;
    }

    public CardView ForceView()
    {
        CardView view = View as CardView;
        return view != null ? view : CreateView(false);
    }

    partial void ViewChanged()
    {
        CardView view = View as CardView;
        if (view != null)
        {
            view.Refresh();
        }
    }

    partial void HitView(IUnit target, Func<HitResult> strike, Action<bool> done, ref bool animated)
    {
        KGUI view = View;
        if (view == null || target.View == null)
        {
            return;
        }
        // Setting animated to true tells the caller that this view owns the timing; it stays false
        // when either view is missing.
        animated = true;
        Vector3 home = view.transform.position;
        Vector3 to = target.View.transform.position;
        HitResult result = HitResult.AllAlive;
        view.RunAction(new ActionSequence(
            new ActionEaseExponentialIn(new ActionPositionTo(new Vector3(to.x, to.y, home.z - 1f), 0.2f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                // Damage lands at the moment of contact, between the lunge and the return; done
                // later reports whether the target died.
                result = strike();
            }),
            new ActionEaseExponentialOut(new ActionPositionTo(home, 0.2f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                if (done != null)
                {
                    done(result == HitResult.EnemyDead || result == HitResult.BothDead);
                }
            })));
    }

    partial void DestroyView()
    {
        KGUI view = View;
        // View is cleared first so later lookups no longer find the fading view, which fades after
        // 0.45 s over 0.2 s and is then destroyed.
        View = null;
        if (view == null)
        {
            return;
        }
        view.RunAction(new ActionSequence(new ActionDelay(0.45f), new ActionOpacityTo(0f, 0.2f), new ActionDestroy(view.gameObject)));
    }
}
