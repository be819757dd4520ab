/*
 * Keeps one quest button alive across scene loads. The first read of Instance creates a GameObject
 * marked DontDestroyOnLoad and builds a hidden button on it. Pressing the button shows today's
 * quest in a popup, or a tutorial step on the first press. ShowButton and HideButton toggle the
 * button, and the _visible flag tells a late hide animation whether a show came in meanwhile.
 */
using System;
using Alpha;
using UnityEngine;

// The quest button that lives across scenes (main menu and gameplay).
public class QuestControl : MonoBehaviour
{
    private static QuestControl _instance;

    private KSpriteButton _button;
    private bool _visible;

    public static QuestControl Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("QuestControl");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<QuestControl>();
                _instance.Load();
            }
            return _instance;
        }
    }

    public bool ButtonVisible
    {
        get { return _visible; }
    }

    private void Load()
    {
        _button = new GameObject("QuestControlButton").AddComponent<KSpriteButton>();
        _button.transform.parent = transform;
        // Anchored 60 units in from the right edge of the target screen area, at a fixed height of
        // 260.
        _button.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x - 60f, 260f, -10f);
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "QuestIcon";
        _button.Load();
        _button.OnPressed += OnButtonPressed;
        _button.gameObject.SetActive(false);
    }

    // Today's quest and how far it has come; the first time, a tutorial step tells what quests are.
    private void OnButtonPressed(object sender, EventArgs e)
    {
        if (Player.RealPlayer.QuestsTutorialEnabled)
        {
            // The flag is cleared before the step is added, so the tutorial appears only once;
            // ShowQuest is handed to the step instead of running here.
            Player.RealPlayer.QuestsTutorialEnabled = false;
            TutorialControl.Instance.AddStep(11, ShowQuest);
            return;
        }
        ShowQuest();
    }

    private void ShowQuest()
    {
        QuestManager quests = QuestManager.Instance;
        // Refreshed on every press so the popup reflects current progress; progress 3 with target
        // 5 reads "3 / 5".
        quests.RefreshQuests();
        string progress = quests.Done ? LangLibrary.GetText("Quest.Done") : string.Format("{0} / {1}", quests.Progress, quests.Target);
        PopupDialog dialog = PopupDialog.Show(LangLibrary.GetText("Quest.Title"), quests.Description + "\n" + progress, "QuestIcon", null, false);
        dialog.YesButton.Load(LangLibrary.GetText(Dialogs.OK), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.Sort();
        SceneController.Instance.DialogsPool.ShowDialog(dialog);
    }

    public void ShowButton(bool animate)
    {
        // A session running a scenario never shows the button, so the call hides it instead.
        if (GameSession.Current != null && GameSession.Current.Scenario != null)
        {
            HideButton();
            return;
        }
        _visible = true;
        _button.StopAllActions();
        _button.gameObject.SetActive(true);
        _button.State = KButton.States.Normal;
        if (animate)
        {
            Animations.HorizontalFlipIn(_button);
        }
        else
        {
            // Without animation the scale is reset directly, since an earlier flip-out may have
            // left the button collapsed.
            _button.Scale = new Vector3(1f, 1f, 1f);
        }
    }

    public void HideButton(bool animate = false)
    {
        _visible = false;
        _button.StopAllActions();
        _button.State = KButton.States.Disabled;
        if (animate)
        {
            Animations.HorizontalFlipOut(_button, 0f, delegate
            {
                // A ShowButton call during the flip-out sets _visible again, and this check keeps
                // the button active in that case.
                if (!_visible)
                {
                    _button.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            _button.gameObject.SetActive(false);
        }
    }

    public void UpdateLocalization(bool animate)
    {
    }
}
