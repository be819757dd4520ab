/*
 * The HUD's central button plays one of three roles, Army, Map or EndTurn, each drawn with the
 * sprite "<Type>Button". A press disables it and leaves the current screen. Army opens the army
 * hall once the root screen has closed and turns the button into Map. Map and EndTurn exit to the
 * world map, and EndTurn also ends the turn for the last audience region. Show and Hide animate
 * the horizontal scale, and SetType squeezes the button to zero width, swaps the type, then widens
 * it again.
 */
using System;
using Alpha;
using UnityEngine;

public class CentralButton : KSpriteButton
{
    public enum Types
    {
        Army,
        Map,
        EndTurn
    }

    /// <summary>
    /// Re-shows both HUD panels and tells listeners the consul state: Normal when BrokersBoard can
    /// open, Disabled otherwise. It does nothing without Gameplay.
    /// </summary>
    public static Action RestoreUI = delegate
    {
        if (Gameplay.Instance != null)
        {
            Gameplay.Instance.ShowTopPanel();
            Gameplay.Instance.ShowBottomPanel();
            Events.Instance.Raise(new ConsulStateEvent(true, BrokersBoard.IsAbleToOpen ? States.Normal : States.Disabled));
        }
    };

    /// <summary>
    /// True only while the type is EndTurn, as set by ApplyType.
    /// </summary>
    public bool NextTurn;

    /// <summary>
    /// Updated only when the type becomes EndTurn while a region is active; otherwise it keeps its
    /// last value, starting at -1.
    /// </summary>
    public int LastAudienceRegion = -1;

    private Types _type;
    /// <summary>
    /// Set by Hide and cleared by either Show; while set, SetType changes the type without
    /// animating.
    /// </summary>
    private bool _hidden;

    public void Load(Types type)
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = SpriteFor(type);
        Load();
        ApplyType(type);
        OnPressed += OnCentralPressed;
    }

    private static string SpriteFor(Types type)
    {
        return type.ToString() + "Button";
    }

    private void ApplyType(Types type)
    {
        _type = type;
        NextTurn = type == Types.EndTurn;
        if (NextTurn && GameSession.Current.ActiveRegion != null)
        {
            LastAudienceRegion = GameSession.Current.ActiveRegion.Id;
        }
        NormalSpritePath = SpriteFor(type);
        State = State;
    }

    private void ResetPosition()
    {
        // Recentres horizontally only; y and z are kept.
        transform.position = new Vector3(Help.ScreenCenter.x, transform.position.y, transform.position.z);
    }

    public void Show()
    {
        _hidden = false;
        // Stopping actions cancels a Hide or SetType still in progress. This overload keeps the
        // type and State as they are.
        StopAllActions();
        ResetPosition();
        gameObject.SetActive(true);
        RunAction(new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1f, 1f, 1f), 0.3f)));
    }

    public void Show(Types type, Action onShown)
    {
        ApplyType(type);
        // Unlike the plain Show, this one also re-enables the button, and onShown runs only after
        // the 0.3 s growth ends.
        State = States.Normal;
        _hidden = false;
        StopAllActions();
        ResetPosition();
        gameObject.SetActive(true);
        RunAction(new ActionSequence(
            new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1f, 1f, 1f), 0.3f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                if (onShown != null)
                {
                    onShown();
                }
            })));
    }

    public void Hide(Action done = null)
    {
        _hidden = true;
        StopAllActions();
        // Only the x scale shrinks, so the button collapses to a vertical line; the object stays
        // active.
        RunAction(new ActionSequence(
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0f, 1f, 1f), 0.3f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                if (done != null)
                {
                    done();
                }
            })));
    }

    public void SetType(Types type, Action done = null)
    {
        SetType(type, done, true);
    }

    // A hidden button only takes the new type; it shows again with Show.
    private void SetType(Types type, Action done, bool tutorialLockAllowed)
    {
        if (_hidden)
        {
            ApplyType(type);
            if (done != null)
            {
                done();
            }
            return;
        }
        // The button stays Disabled while it shrinks and regrows. The new type is applied at zero
        // width, halfway through.
        State = States.Disabled;
        StopAllActions();
        RunAction(new ActionSequence(
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0f, 1f, 1f), 0.2f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                ApplyType(type);
            }),
            new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1f, 1f, 1f), 0.2f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                // The Map button is left Disabled while the session is in the Army state, the war
                // tutorial is on and the home-invasion tutorial is not. The Army press passes
                // false, so that swap never locks.
                bool tutorialLock = tutorialLockAllowed && type == Types.Map && GameSession.Current.State == GameSession.States.Army
                    && Player.RealPlayer.WarTutorialEnabled && !Player.RealPlayer.HomeInvasionTutorialEnabled;
                State = tutorialLock ? States.Disabled : States.Normal;
                if (done != null)
                {
                    done();
                }
            })));
    }

    private void OnCentralPressed(object sender, EventArgs e)
    {
        Gameplay gameplay = Gameplay.Instance;
        switch (_type)
        {
        case Types.Army:
        {
            State = States.Disabled;
            IGameState root = gameplay.RootControl;
            // As in Help.ExitToMap, RootControl is cleared before the old screen closes.
            gameplay.RootControl = null;
            Action open = delegate
            {
                ArmyHall hall = new GameObject("Army").AddComponent<ArmyHall>();
                hall.transform.parent = gameplay.transform;
                hall.transform.position = Help.ScreenCenter;
                hall.LoadManage();
            };
            // The swap to Map starts at once, in parallel with the root screen closing.
            SetType(Types.Map, null, false);
            if (root != null)
            {
                root.Close(open);
            }
            else
            {
                open();
            }
            break;
        }
        case Types.Map:
            State = States.Disabled;
            Help.ExitToMap();
            break;
        case Types.EndTurn:
            State = States.Disabled;
            // NextTurn is true here, since the type is EndTurn.
            Help.ExitToMap(NextTurn, LastAudienceRegion);
            break;
        }
    }
}
