/*
 * Builds the main-menu page for choosing a scenario, showing one ScenarioView at a time. Arrow
 * buttons step through Scenarios.All, and a back button returns to the general page. On wake it
 * opens the first scenario after index 0 that the player has not completed, falling back to index
 * 0. Choosing the shown scenario fades out the page controls, plays the scenario's comic and then
 * starts a new game session for it.
 */
using System;
using Alpha;
using UnityEngine;

public class MMScenariosPage : MMPage
{
    private ScenarioView _view;
    private Scenario _scenario;
    private KSpriteButton _rArrow;
    private KSpriteButton _lArrow;

    private void Awake()
    {
        // The search starts at index 1, so entry 0 is shown only when every later scenario is
        // completed.
        for (var i = 1; i < Scenarios.All.Length; i++)
        {
            if (!Player.RealPlayer.IsScenarioCompleted(Scenarios.All[i]))
            {
                _scenario = Scenarios.All[i];
                LoadScenarioDialog(Animation.None);
                break;
            }
        }

        if (_scenario == null)
        {
            _scenario = Scenarios.All[0];
            LoadScenarioDialog(Animation.None);
        }

        var header = CreateHeader(LangLibrary.GetText("MainMenu.Scenarios"));
        header.transform.Translate(0, 100, 0);

        _rArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
        _rArrow.transform.parent = transform;
        _rArrow.transform.position = new Vector3(Help.TargetScreenSize.x - 23.0f, Help.ScreenCenter.y, -0.1f);
        _rArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
        _rArrow.NormalSpritePath = "ArrowRight";
        _rArrow.Load();
        _rArrow.OnPressed += (object sender, EventArgs e) =>
        {
            // The new index is the current Id plus 2, wrapping to 0 once it reaches the array
            // length.
            var newId = _scenario.Id + 2;
            if (newId >= Scenarios.All.Length)
                newId = 0;

            _scenario = Scenarios.All[newId];
            LoadScenarioDialog(Animation.Left);
        };

        _lArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
        _lArrow.transform.parent = transform;
        _lArrow.transform.position = new Vector3(Help.TargetScreenZero.x + 23.0f, Help.ScreenCenter.y, -0.1f);
        _lArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
        _lArrow.NormalSpritePath = "ArrowLeft";
        _lArrow.Load();
        _lArrow.OnPressed += (object sender, EventArgs e) =>
        {
            // The new index is the current Id, with a negative value wrapping to the last entry.
            var newId = _scenario.Id;
            if (newId < 0)
                newId = Scenarios.All.Length - 1;

            _scenario = Scenarios.All[newId];
            LoadScenarioDialog(Animation.Right);
        };

        var backButton = CreateBackButton();
        backButton.OnPressed += (sender, e) =>
        {
            _mm.SwithToPage(MainMenuPages.General);
        };
    }

    /// <summary>
    /// With animation and an existing view, touch is disabled while the old view slides out in the
    /// given direction. Touch is re-enabled when the new view finishes sliding in. With
    /// Animation.None no animation runs and touch input is left unchanged.
    /// </summary>
    private void LoadScenarioDialog(Animation animation)
    {
        if (animation != Animation.None && _view != null)
        {
            SceneController.Instance.TouchEnabled = false;
            _view.AnimateOut(animation == Animation.Left, null);
        }

        // The callback given to ScenarioView.Load dismisses the view, disables and fades out both
        // arrows and the back button, and retitles the header. It then shows the scenario's comic;
        // when the comic completes, a GameSession is built for this scenario, its OnStart hook
        // runs if set, and the game starts.
        _view = ScenarioView.Load(_scenario, () =>
        {
            _view.AnimateOut();
            _rArrow.State = KButton.States.Disabled;
            _lArrow.State = KButton.States.Disabled;
            _rArrow.RunAction(new ActionOpacityTo(0.0f, 0.3f));
            _lArrow.RunAction(new ActionOpacityTo(0.0f, 0.3f));
            BackButton.State = KButton.States.Disabled;
            Animations.HorizontalFlipOut(BackButton, 0);
            // The header fades out over 0.4 seconds, swaps to the scenario name at font size 40
            // while invisible, then fades back in.
            Header.RunAction(new ActionSequence(
                new ActionOpacityTo(0.0f, 0.4f),
                new ActionCallFunc(f => {
                    Header.Text = _scenario.Name;
                    Header.FontSize = 40;
                }),
                new ActionOpacityTo(1.0f, 0.4f)));

            var comix = ScenarioComix.Show(_scenario, () =>
            {
                GameSession.Current = new GameSession(_scenario);
                if (_scenario.OnStart != null)
                    _scenario.OnStart();
                    
                MMGeneralPage.StartGame();
            });

            comix.transform.parent = transform;
        }, false);

        _view.gameObject.SetLayer(0, true);
        _view.transform.parent = transform;
        _view.transform.position = Help.ScreenCenter;

        if (animation != Animation.None)
        {
            _view.AnimateIn(animation == Animation.Left, () =>
            {
                SceneController.Instance.TouchEnabled = true;
            });
        }
    }

    /// <summary>
    /// Left and Right choose the slide direction; None is used for the first view, which appears in
    /// place.
    /// </summary>
    private enum Animation
    {
        Left,
        Right,
        None
    }
}
