using System;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;

// Tutorial steps: a bubble with the text "Tutorial.Text<id>", shown one at a time over the screen, optionally with the
// pointing hand (which stays after the step: callers remove it with TutorialHand.DestroyHand). Tapping the bubble or the
// back key dismisses the step and shows the next. Whether a step is due is decided by the callers (flags in Player).
public class TutorialControl : MonoBehaviour, IBackCatcher
{
    private const float Z = -25f;

    private class Step
    {
        public int Id;
        public bool Flip;
        public Vector3? HandPosition;
        public bool Tap;
        public Action OnShow;
        public Action OnClose;
        public UnityEngine.Object Screen;

        // The screen the step points at or acts on is gone.
        public bool Orphaned
        {
            get { return !ReferenceEquals(Screen, null) && Screen == null; }
        }
    }

    private static TutorialControl _instance;

    private readonly Queue<Step> _steps = new Queue<Step>();
    private Step _current;
    private KGUI _bubble;

    public static TutorialControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("TutorialControl").AddComponent<TutorialControl>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    // onClose runs when the player dismisses the step.
    public void AddStep(int id, Action onClose = null)
    {
        AddStep(id, false, null, false, null, onClose);
    }

    // onShow runs when the step appears, onClose when the player dismisses it.
    public void AddStep(int id, Action onShow, Action onClose)
    {
        AddStep(id, false, null, false, onShow, onClose);
    }

    public void AddStep(int id, Vector3 handPosition, bool tap = false, Action onClose = null)
    {
        AddStep(id, false, handPosition, tap, null, onClose);
    }

    // flip mirrors the hand; tap makes the hand tap instead of pointing.
    public void AddStep(int id, bool flip, Vector3? handPosition = null, bool tap = false, Action onShow = null, Action onClose = null)
    {
        Step step = new Step { Id = id, Flip = flip, HandPosition = handPosition, Tap = tap, OnShow = onShow, OnClose = onClose };
        if (handPosition != null || onShow != null || onClose != null || CurrentScreen is WorldMap)
        {
            step.Screen = CurrentScreen;
        }
        _steps.Enqueue(step);
        if (_current == null)
        {
            ShowNext();
        }
    }

    public System.Action OnBackButtonPressed
    {
        get { return _current != null ? (System.Action)Close : null; }
    }

    // The game screen shown now (map, audience, army hall...), if any.
    internal static UnityEngine.Object CurrentScreen
    {
        get { return Gameplay.Instance != null ? Gameplay.Instance.RootControl as UnityEngine.Object : null; }
    }

    // The bubble goes with the scene (or dialog) it was placed in: the steps left belong to that screen, so they are dropped.
    // A step that points at or acts on a game screen (hand, callbacks), or is shown on the map, goes with that screen, and
    // its hand too.
    private void Update()
    {
        if (_current != null && _bubble == null)
        {
            _steps.Clear();
            _current = null;
            BackButtonHelper.Instance.Free(this);
        }
        else if (_current != null && _current.Orphaned)
        {
            Destroy(_bubble.gameObject);
            _bubble = null;
            ShowNext();
        }
        TutorialHand.DestroyOrphaned();
    }

    // Puts a tutorial control over the open dialogs, or else into the current scene, at a world position.
    internal static void Place(KGUI control, Vector3 position)
    {
        DialogsPool dialogs = SceneController.Instance.DialogsPool;
        if (dialogs.Count > 0)
        {
            control.transform.parent = dialogs.Root;
            control.Layer = Layers.Dialog1;
        }
        else
        {
            control.transform.parent = GameObject.Find("SceneRoot").transform;
        }
        control.transform.position = position;
    }

    private void ShowNext()
    {
        while (_steps.Count > 0 && _steps.Peek().Orphaned)
        {
            _steps.Dequeue();
        }
        if (_steps.Count == 0)
        {
            _current = null;
            BackButtonHelper.Instance.Free(this);
            return;
        }

        _current = _steps.Dequeue();
        _bubble = CreateBubble(_current);
        BackButtonHelper.Instance.Add(this);

        if (_current.HandPosition != null)
        {
            TutorialHand.Show(_current.HandPosition.Value, null, 0, _current.Tap, _current.Flip);
        }
        if (_current.OnShow != null)
        {
            _current.OnShow();
        }
    }

    private void Close()
    {
        if (_bubble != null)
        {
            Destroy(_bubble.gameObject);
        }
        _bubble = null;

        if (_current.OnClose != null)
        {
            _current.OnClose();
        }
        ShowNext();
    }

    // The bubble: the step's text on a white panel, above or below the hand; a tap anywhere on the screen dismisses it.
    private KGUI CreateBubble(Step step)
    {
        KGUI bubble = new GameObject("Tutorial").AddComponent<KGUI>();
        float y = step.HandPosition != null && step.HandPosition.Value.y < Help.ScreenCenter.y ? Help.ScreenSize.y * 0.7f : Help.ScreenSize.y * 0.3f;
        Place(bubble, new Vector3(Help.ScreenCenter.x, y, Z));

        KText text = new GameObject("Text").AddComponent<KText>();
        text.transform.parent = bubble.transform;
        text.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        text.Layer = bubble.Layer;
        text.SortingOrder = 2;
        text.FontPath = "Fonts/MyriadPro";
        text.FontSize = 30;
        text.Color = Palette.AlmostBlack;
        text.MaxWidth = Help.ScreenSize.x * 0.8f;
        text.Text = LangLibrary.GetText("Tutorial.Text" + step.Id);
        text.Load();

        KSlicedSprite back = new GameObject("Back").AddComponent<KSlicedSprite>();
        back.transform.parent = bubble.transform;
        back.transform.localPosition = Vector3.zero;
        back.Layer = bubble.Layer;
        back.SortingOrder = 1;
        back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        back.Size = new Vector2(Help.ScreenSize.x * 0.9f, text.Size.y + 60f);

        BoxCollider2D screen = bubble.gameObject.AddComponent<BoxCollider2D>();
        screen.size = Help.TargetScreenSize;
        screen.offset = new Vector2(0f, Help.ScreenCenter.y - y);
        bubble.gameObject.AddComponent<TapGesture>().StateChanged += (object sender, GestureStateChangeEventArgs e) =>
        {
            if (e.State == Gesture.GestureState.Ended && _bubble == bubble)
            {
                Close();
            }
        };
        bubble.Load();
        return bubble;
    }
}
