/*
 * Shows a short, self-dismissing splash for a faction audience: a title, a stripe controller built
 * from a prefab, a header with the faction name in lower case, and the icon passed in by the
 * caller. Create builds all of these, takes root control and starts AnimateIn. The header's action
 * sequence ends by calling the parameterless Destroy, so the splash closes on a timer rather than
 * on input. When the stripes finish animating out, the splash either runs the callback stored by
 * Close or opens a new QuestionControl for the faction, and then destroys itself.
 */
#region Using Directives

using Alpha;
using UnityEngine;

#endregion

public class Splash : KGUI, IGameState
{
    #region Variables Declaration (private)

    KText _title;
    SplashController _controller;
    KSprite _icon;
    Faction _faction;
    string _sfxPath;
    bool _animateIcon;
    /// <summary>
    /// Stays null unless Close is called; when set, it runs instead of loading the next question
    /// and re-enabling touch.
    /// </summary>
    System.Action _replacement;

    #endregion

    #region Variables Declaration (public)

    public KText Header;

    #endregion

    #region Functions (public)

    public void Create(Region region, Faction faction, KSprite icon, string sfx)
    {
        _faction = faction;
        _sfxPath = sfx;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.FontPath = "Fonts/MyriadPro";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _title.FontSize = 30;
        _title.Text = LangLibrary.GetText("Action.Audience");
        // Starts fully transparent so AnimateIn can fade it in to opaque black.
        _title.Color = new Color(0, 0, 0, 0);
        _title.transform.localPosition = new Vector3(0, 300, -0.3f);

        _controller = (Instantiate(Resources.Load<GameObject>("Prefabs/Splash")) as GameObject).GetComponent<SplashController>();
        _controller.transform.parent = transform;
        _controller.transform.localPosition = new Vector3(0, -300, 0);

        Header = new GameObject("Header").AddComponent<KText>();
        Header.transform.parent = transform;
        Header.FontPath = "Fonts/Rodchenko";
        Header.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        Header.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        Header.FontSize = 40;
        Header.Text = _faction.Name.ToLower();
        Header.Color = Palette.WhiteTransparent;
        Header.transform.localPosition = new Vector3(0, -125, -0.3f);

        _icon = icon;
        _icon.transform.parent = transform;
        // Offsets the icon by -5.5 on z in its own space, much further along negative z than the
        // texts at -0.3.
        _icon.transform.Translate(0, 0, -5.5f);

        Gameplay.Instance.RootControl = this;
        IsLocked = true;
        AnimateIn();
    }

    #endregion

    #region Functions (private)

    void AnimateIn()
    {
        _controller.AnimateIn(null);

        _title.RunAction(new ActionColorTo(Color.black, 0.3f));
        // Header timing: 0.3 s wait, 0.3 s fade in, 0.5 s hold, then Destroy, so the splash starts
        // closing about 1.1 s after Create.
        Header.RunAction(new ActionSequence(new ActionDelay(0.3f), new ActionColorTo(Color.white, 0.3f), new ActionDelay(0.5f),
            new ActionCallFunc(arg => Destroy())));

        // A custom sound is fetched as a clip and played with the extra flag; otherwise the
        // default stripes-in sound plays, and only in that case does Destroy play the matching
        // stripes-out sound.
        if (!string.IsNullOrEmpty(_sfxPath))
        {
            var clip = SoundManager.Instance.GetClip(_sfxPath);
            SoundManager.Instance.PlaySfx(clip, true);
        }
        else
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_in");
        }
    }

    void LoadNextQuestion(Faction faction)
    {
        var questionControl = new GameObject("Question").AddComponent<QuestionControl>();
        questionControl.transform.parent = Gameplay.Instance.transform;
        questionControl.LoadNew(faction);
    }

    void Destroy()
    {
        Animations.Void(_icon);
        _title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
        Header.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));

        _controller.AnimateOut(() =>
        {
            if (_replacement != null)
            {
                _replacement();
                // Passing the GameObject selects Unity's Object.Destroy, not this class's
                // parameterless Destroy method.
                Destroy(gameObject);
                return;
            }
            LoadNextQuestion(_faction);
            
            SceneController.Instance.TouchEnabled = true;
            Destroy(gameObject);
        });

        if (string.IsNullOrEmpty(_sfxPath))
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_out");
        }
    }

    #endregion

    #region KGUI

    public override void Close(System.Action callBack)
    {
        // Only records the callback and does not shorten the timed sequence; the callback runs
        // once the stripes finish animating out.
        _replacement = callBack;
    }

    #endregion

    #region IGameState

    /// <summary>
    /// The splash persists nothing; both IGameState methods are empty.
    /// </summary>
    public void SaveState(GameSession session)
    {

    }

    public void LoadState(GameSession session)
    {

    }

    #endregion
}
