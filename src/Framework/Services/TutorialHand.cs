using Alpha;
using UnityEngine;

// The tutorials' pointing hand: points at, taps on or drags between places of the screen. One hand at a time; showing
// a new one replaces the old one. repeats <= 0: the gesture goes on until DestroyHand; else the hand goes after that many.
public static class TutorialHand
{
    private const float Z = -30f;
    private const float MOVE_TIME = 0.8f;
    private const float PRESS_TIME = 0.2f;

    private static KSprite _hand;
    private static Object _screen;

    public static void ShowHand(Vector3 position, int repeats = 0, bool tap = false)
    {
        Show(position, null, repeats, tap, false);
    }

    public static void ShowHand(Vector3 from, Vector3 to, int repeats, bool tap)
    {
        Show(from, to, repeats, tap, false);
    }

    public static void DestroyHand()
    {
        if (_hand != null)
        {
            Object.Destroy(_hand.gameObject);
        }
        _hand = null;
    }

    // A hand shown over a game screen goes with it.
    internal static void DestroyOrphaned()
    {
        if (_hand != null && !ReferenceEquals(_screen, null) && _screen == null)
        {
            DestroyHand();
        }
    }

    internal static void Show(Vector3 from, Vector3? to, int repeats, bool tap, bool flip)
    {
        DestroyHand();
        _screen = TutorialControl.CurrentScreen;

        Vector3 start = new Vector3(from.x, from.y, Z);
        Vector3? end = to == null ? (Vector3?)null : new Vector3(to.Value.x, to.Value.y, Z);

        _hand = new GameObject("TutorialHand").AddComponent<KSprite>();
        TutorialControl.Place(_hand, start);
        _hand.Load("Atlases/Gameplay/Gameplay", "TutorialHand");
        if (flip)
        {
            _hand.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }

        if (repeats <= 0)
        {
            _hand.RunAction(new ActionRepeatForever(Gesture(start, end, tap)));
            return;
        }

        ActionFiniteTime[] sequence = new ActionFiniteTime[repeats + 1];
        for (int i = 0; i < repeats; i++)
        {
            sequence[i] = Gesture(start, end, tap);
        }
        KSprite hand = _hand;
        sequence[repeats] = new ActionCallFunc(target =>
        {
            if (_hand == hand)
            {
                DestroyHand();
            }
        });
        _hand.RunAction(new ActionSequence(sequence));
    }

    // One gesture: a drag from the start to the end (pressing first when tap), a tap, or a bob pointing at the start.
    private static ActionInterval Gesture(Vector3 start, Vector3? end, bool tap)
    {
        if (end != null)
        {
            return new ActionSequence(new ActionCallFunc(target => target.Position = start), Press(tap),
                                      new ActionPositionTo(end.Value, MOVE_TIME), new ActionDelay(0.3f));
        }
        if (tap)
        {
            return new ActionSequence(Press(true), new ActionDelay(0.4f));
        }
        return new ActionSequence(new ActionPositionBy(new Vector3(0f, -15f, 0f), 0.4f), new ActionPositionBy(new Vector3(0f, 15f, 0f), 0.4f));
    }

    private static ActionInterval Press(bool tap)
    {
        if (!tap)
        {
            return new ActionDelay(PRESS_TIME);
        }
        return new ActionSequence(new ActionScaleTo(0.8f, PRESS_TIME), new ActionScaleTo(1f, PRESS_TIME));
    }
}
