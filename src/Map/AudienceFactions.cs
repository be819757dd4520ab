/*
 * Builds the audience screen for the session's active region. It holds a title, the buildings
 * panel, six faction buttons and, depending on whether this is the home region, either a security
 * button or mayor and leave buttons. Every widget goes into _items: its order drives the staggered
 * flip-in and flip-out, and the GameObject names let the tutorials and RemoveItem find buttons.
 * After the widgets animate in, unread region news is queued as dialogs and one-time tutorials are
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audience in an owned region: choose the faction to receive, manage the buildings, the mayor or the security,
/// leave the region. Shows the region's news first.
/// </summary>
public class AudienceFactions : KGUI, IGameState
{
    /// <summary>
    /// Size of a faction button. The manage buttons reuse its width, and positions add a 10-unit
    /// gap.
    /// </summary>
    private static readonly Vector2 BUTTON_SIZE = new Vector2(290, 125);

    private Region _region;
    private KText _title;
    private BuildingsStatus _buildings;
    /// <summary>
    /// Holds the title, then the faction buttons, then the manage buttons. Close destroys the
    /// screen from the last item's callback, so the list must not be empty; the title always keeps
    /// it filled.
    /// </summary>
    private List<KGUI> _items = new List<KGUI>();

    public override void Load()
    {
        _region = GameSession.Current.ActiveRegion;
        bool home = _region == GameSession.Current.World.Home;

        GameSession.Current.State = GameSession.States.Audience;
        Gameplay.Instance.RootControl = this;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0, 360, -0.1f);
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 40;
        _title.Color = Palette.AlmostBlack;
        _title.Text = _region.Name.ToLower();
        _title.Load();
        _items.Add(_title);

        _buildings = new GameObject("Buildings").AddComponent<BuildingsStatus>();
        _buildings.transform.parent = transform;
        _buildings.Load(_region, true);
        _buildings.transform.localPosition = new Vector3(0, 270, -0.1f);

        for (int i = 0; i < 6; i++)
        {
            Faction faction = _region.Factions[GameConst.FACTIONS_ORDER[i]];

            FactionButton button = new GameObject(faction.KeyName).AddComponent<FactionButton>();
            button.transform.parent = transform;
            // Two columns and three rows. Even indices sit at x -150 and odd ones at 150; the rows
            // are at y 140, 5 and -130, a step of 135.
            button.transform.localPosition = new Vector3((i % 2 == 0 ? -0.5f : 0.5f) * (BUTTON_SIZE.x + 10), 140 - (i / 2) * (BUTTON_SIZE.y + 10), -0.1f);
            button.Load(faction, BUTTON_SIZE);
            // The button is declared inside the loop, so each handler captures its own button.
            button.OnPressed += (sender, e) => OnFactionSelected(button);
            _items.Add(button);
        }

        // Security appears only in the home region, until it is bought. Mayor appears only in
        // other regions, while no mayor term is left.
        if (home)
        {
            if (!GameSession.Current.SecurityBought)
                AddManageButton("Security", LangLibrary.GetText("Security.Title"), Palette.SecurityButton, -1, OnSecurity);
        }
        else
        {
            if (_region.MayorLeft <= 0)
                AddManageButton("Mayor", LangLibrary.GetText("Mayor.Title"), Palette.ButtonsBlue, -1, OnMayor);

            // Side -1 is the left slot and 1 the right, so Leave sits to the right of Mayor at y
            // -290.
            AddManageButton("Leave", LangLibrary.GetText("Leave.Title"), Palette.DarkRed, 1, OnLeave);
        }

        base.Load();
        AnimateIn();
        ShowNews();
        ShowTutorials();
    }

    /// <summary>
    /// First audiences after the main tutorial explain the buildings, the guards, the mayor and an attempt on a life
    /// </summary>
    void ShowTutorials()
    {
        Alpha.Player player = Alpha.Player.RealPlayer;
        // No audience tutorial is added while the main tutorial runs. Each later flag is cleared
        // before its step, so every step shows once.
        if (player.MainTutorialEnabled)
            return;

        if (player.ConstructionTutorialEnabled)
        {
            player.ConstructionTutorialEnabled = false;
            TutorialControl.Instance.AddStep(7, _buildings.transform.position, false, TutorialHand.DestroyHand);
        }

        // The button is found by its GameObject name, so this step appears only when it was
        // created, that is in the home region with security not yet bought.
        KGUI security = _items.Find(i => i != null && i.name == "Security");
        if (security != null && player.SecurityTutorialEnabled)
        {
            player.SecurityTutorialEnabled = false;
            TutorialControl.Instance.AddStep(8, security.transform.position, false, TutorialHand.DestroyHand);
        }

        KGUI mayor = _items.Find(i => i != null && i.name == "Mayor");
        if (mayor != null && player.MayorTutorialEnabled)
        {
            player.MayorTutorialEnabled = false;
            TutorialControl.Instance.AddStep(9, mayor.transform.position, false, TutorialHand.DestroyHand);
        }

        if (player.AttemptTutorialEnabled && _region.Events.Exists(e => e.Type == RegionEvent.Types.AssassinationWarning))
        {
            player.AttemptTutorialEnabled = false;
            TutorialControl.Instance.AddStep(10);
        }
    }

    void AddManageButton(string name, string text, Color color, int side, System.Action onPressed)
    {
        KSimpleButton button = new GameObject(name).AddComponent<KSimpleButton>();
        button.transform.parent = transform;
        button.transform.localPosition = new Vector3(side * 0.5f * (BUTTON_SIZE.x + 10), -290, -0.1f);
        button.NormalColor = color;
        button.FontPath = "Fonts/MyriadPro";
        button.FontSize = 28;
        button.Text = text;
        button.Size = new Vector2(BUTTON_SIZE.x, 80);
        button.Load();
        button.OnPressed += (sender, e) =>
        {
            if (!IsLocked)
                onPressed();
        };
        _items.Add(button);
    }

    /// <summary>
    /// Popups of what happened in the region since the last visit
    /// </summary>
    void ShowNews()
    {
        bool home = _region == GameSession.Current.World.Home;
        // Iterates over a copy because the dialog callbacks remove events from the region's list.
        RegionEvent[] events = _region.Events.ToArray();

        for (int i = 0; i < events.Length; i++)
        {
            RegionEvent ev = events[i];
            if (ev.WasNoticed)
                continue;

            // A negative faction index means the event has no faction.
            Faction faction = ev.Faction >= 0 ? _region.Factions[ev.Faction] : null;
            PopupDialog dialog = null;

            switch (ev.Type)
            {
                case RegionEvent.Types.Sabotage:
                    dialog = Dialogs.Sabotage(faction, res => _region.Events.Remove(ev));
                    break;
                case RegionEvent.Types.Assassination:
                    dialog = Dialogs.Assasination(faction, res => _region.Events.Remove(ev), home);
                    break;
                case RegionEvent.Types.WarVictory:
                    dialog = Dialogs.WarVictory(faction, res => _region.Events.Remove(ev));
                    break;
                case RegionEvent.Types.Cataclysm:
                    dialog = Dialogs.Cataclysm(null);
                    break;
                case RegionEvent.Types.Plague:
                    dialog = Dialogs.Plague(null);
                    break;
            }

            // Event types with no dialog stay unmarked and are skipped again next time.
            if (dialog == null)
                continue;

            ev.WasNoticed = true;
            Alpha.SceneController.Instance.DialogsPool.ShowDialog(dialog);
        }
    }

    void OnFactionSelected(FactionButton button)
    {
        // IsLocked blocks repeated faction and manage presses while the screen is closing.
        if (IsLocked)
            return;

        IsLocked = true;
        Alpha.SceneController.Instance.TouchEnabled = false;

        // The icon is created without a parent, so it outlives the Destroy(gameObject) in Close.
        // It is handed to the Splash at the faction button's icon position.
        KSprite icon = new GameObject("FactionIcon").AddComponent<KSprite>();
        icon.Load("Atlases/Gameplay/Gameplay", button.Faction.KeyName + "Small");
        icon.transform.position = button.Icon.transform.position;

        // The faction is read before Close so the callback does not reach into the destroyed
        // button.
        Faction faction = button.Faction;
        Close(() =>
        {
            Splash splash = new GameObject("Splash").AddComponent<Splash>();
            splash.transform.parent = Gameplay.Instance.transform;
            splash.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.5f);
            splash.Create(_region, faction, icon, null);
        });
    }

    void OnMayor()
    {
        Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuyMayor(res =>
        {
            // Жёлтая кнопка - за звёзды, зелёная - за деньги: обе нанимают мэра
            if (res != DialogResult.Positive && res != DialogResult.Negative)
                return;

            // A positive MayorLeft also keeps the Mayor button from being created on the next
            // audience.
            _region.MayorLeft = GameConst.MAYOR_LENGTH;
            Alpha.Player.RealPlayer.MayorsHired++;
            RemoveItem("Mayor");
        }));
    }

    void OnSecurity()
    {
        Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuySecurity(res =>
        {
            if (res != DialogResult.Positive)
                return;

            // Once this is set, Load no longer creates the Security button for this session.
            GameSession.Current.SecurityBought = true;
            Alpha.Player.RealPlayer.SecurityHired++;
            RemoveItem("Security");
        }));
    }

    void OnLeave()
    {
        Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.LeaveRegion(res =>
        {
            if (res != DialogResult.Positive)
                return;

            // Locks the screen, then marks the region lost and records its view id in the session
            // for the map before returning there.
            IsLocked = true;
            _region.Lost();
            Alpha.Player.RealPlayer.RegionsLeaved++;
            GameSession.Current.MapRegionLost = _region.ViewId;
            Help.ExitToMap();
        }));
    }

    void RemoveItem(string name)
    {
        KGUI item = _items.Find(i => i != null && i.name == name);
        if (item == null)
            return;

        // The item leaves the list before its flip-out, so Close and later lookups skip an item
        // that is about to be destroyed.
        _items.Remove(item);
        Animations.HorizontalFlipOut(item, 0, () => Destroy(item.gameObject));
    }

    void AnimateIn()
    {
        _buildings.AnimateIn(0.1f);
        for (int i = 0; i < _items.Count; i++)
        {
            bool last = i == _items.Count - 1;
            // Items flip in 0.05 s apart after 0.1 s, and only the last one's callback turns touch
            // back on. With nine items, the last starts at 0.5 s.
            Animations.HorizontalFlipIn(_items[i], 0.1f + i * 0.05f, !last ? (System.Action)null : () =>
            {
                Alpha.SceneController.Instance.TouchEnabled = true;
            });
        }
    }

    public override void Close(System.Action callBack)
    {
        IsLocked = true;
        _buildings.AnimateOut(0);

        for (int i = 0; i < _items.Count; i++)
        {
            bool last = i == _items.Count - 1;
            // Flip-outs are staggered 0.03 s apart. The last item's callback destroys the screen
            // and then runs callBack.
            Animations.HorizontalFlipOut(_items[i], i * 0.03f, !last ? (System.Action)null : () =>
            {
                Destroy(gameObject);
                if (callBack != null)
                    callBack();
            });
        }
    }

    public void SaveState(GameSession session)
    {
    }

    public void LoadState(GameSession session)
    {
        // Load reads GameSession.Current and its active region, not the session passed here.
        Load();
    }
}
