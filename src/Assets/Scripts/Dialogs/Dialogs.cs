/*
 * Builds each in-game popup by calling PopupDialog.Show with localized title and text keys, an art
 * name and the caller's DialogHandler, then loading the YesButton and, for two-choice popups, the
 * NoButton with a label, a price resource and a color. Every factory calls Sort once the buttons
 * are loaded, sometimes passing one extra widget such as a CreateHint hint, a tip text or an audio
 * control. Color, size and position tweaks are applied only after Sort. Some factories add
 * OnCloseHandler or OnOpened delegates that log analytics or add a tutorial step, and NoMoney
 * reads and sets a flag on the real player to pick its tutorial variant.
 */
using System;
using Alpha;
using UnityEngine;



/// <summary>
/// Reasons a revolution popup can be shown; Revolution maps each value to a text-key suffix.
/// NoMoney is pinned to 0, so LostCapital is 1 and WasKilled is 2.
/// </summary>
public enum RevolutionReason
{
    NoMoney = 0,
    LostCapital,
    WasKilled,
}

public static class Dialogs
{
    /// <summary>
    /// Literal label for single-button notices, passed to DialogButton.Load as is, without a
    /// LangLibrary lookup.
    /// </summary>
    public const string OK = "ok";

    /// <summary>
    /// Builds a hint with an icon to the left of a black label, both children of a sliced sprite
    /// sized around them. The icon moves left by half the label width plus 10, and the label moves
    /// right by half the icon width plus 10, which centers the pair with a 20-unit gap. For a
    /// 60-wide icon and a 200-wide label, the icon ends at x -110, the label at x 40, and the
    /// background is 330 wide and the icon height plus 40 tall.
    /// </summary>
    private static KGUI CreateHint(string icon, string text)
    {
        var go = new GameObject("Hint");
        var indicator  = go.AddComponent<KSlicedSprite>(); 
        indicator.Load("Atlases/Gameplay/Gameplay", "DialogHint");
        indicator.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        var ico = new GameObject("Icon").AddComponent<KSprite>();
        ico.transform.parent = indicator.transform;;
        // Icon and label go on Layers.Dialog1 with SortingOrder 1 and a negative local z, placing
        // them in front of the background sprite.
        ico.gameObject.layer = Layers.Dialog1;
        ico.SortingOrder = 1;
        ico.transform.localPosition = new Vector3(0,0,-0.1f);
        ico.Load("Atlases/Gameplay/Gameplay", icon);
        
        var label = new GameObject("Text").AddComponent<KText>();
        label.transform.parent = indicator.transform;
        label.gameObject.layer = Layers.Dialog1;
        label.SortingOrder = 1;
        label.transform.localPosition = new Vector3(0,-5,-4);
        label.FontPath = "Fonts/Rodchenko";
        label.FontSize =45;
        label.Text = text;
        label.Color = Color.black;
        // Load comes after every text setting, and label.Size is read only after it for the layout
        // below.
        label.Load();

        ico.transform.Translate(label.Size.x * -.5f - 10, 0, 0);
        label.transform.Translate(ico.Size.x * .5f + 10, 0, 0);

        // Padding adds 70 units of width beyond the icon and label, and 40 of height beyond the
        // icon; the label's height is not used.
        indicator.Size = new Vector2(ico.Size.x + label.Size.x + 70, ico.Size.y + 40);
        return indicator;    
    }


    

    /// <summary>
    /// Logout confirmation with an empty title; after Sort the back takes Palette.Facebook and the
    /// title, text and close button turn white.
    /// </summary>
    public static PopupDialog FbLogout(DialogHandler callBack)
    {
        
        // The fifth argument is true in every factory here that also loads a NoButton.
        var dialog = PopupDialog.Show(string.Empty, LangLibrary.GetText("Logout.Text"), "FbLogout",callBack,true);
        dialog.NoButton.Load(LangLibrary.GetText("Message.No"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        dialog.YesButton.Load(LangLibrary.GetText("Message.Yes"), DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.Sort();

        dialog.Back.Color = Palette.Facebook;
        dialog.Title.Color = Color.white;
        dialog.Text.Color = Color.white;
        dialog.CloseButton.NormalColor = Color.white;
        dialog.CloseButton.Color = Color.white;
        return dialog;
    }
    

    public static PopupDialog Build(Building building,DialogHandler callBack)
    {
        // Title, text and click sound all derive from building.KeyName; a KeyName of Mill gives
        // Mill.Title, Mill.Text and Audio/SFX/build_Mill.
        var dialog = PopupDialog.Show(LangLibrary.GetText(building.KeyName+".Title"), LangLibrary.GetText(building.KeyName+".Text"), building.KeyName, callBack);
        dialog.YesButton.Load(LangLibrary.GetText("Building.Buy"), DialogButton.Resource.Money, GameConst.BUILDING_MONEY_COST);
        dialog.YesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/build_" + building.KeyName);
        
        dialog.Sort();

        // Analytics records the building only on a Positive result; other closes are not logged.
        dialog.OnCloseHandler += delegate(DialogResult res) {
            if (res==DialogResult.Positive)
                AnalyticsHelper.Instance.LogBuildingEvent(building);
        };

        return dialog;
    }

    public static PopupDialog BuyMayor(DialogHandler callBack)
    {
        // Two purchase routes: the NoButton pays in stars, and the YesButton pays in money and
        // shows only its price, with no label text.
        var dialog = PopupDialog.Show(LangLibrary.GetText("Mayor.Title"), LangLibrary.GetText("Mayor.BuyText"), "Mayor", callBack,true);
        dialog.NoButton.Load(LangLibrary.GetText("Mayor.BuyButton"),DialogButton.Resource.Stars , GameConst.MAYOR_STARS_COST);
        dialog.YesButton.Load(string.Empty,DialogButton.Resource.Money, GameConst.MAYOR_MONEY_COST);
        // The hint shows GameConst.MAYOR_LENGTH followed by the localized word for turns.
        dialog.Sort(CreateHint("TimerHint", string.Format("{0} {1}",GameConst.MAYOR_LENGTH,LangLibrary.GetText("Mayor.Turns") )));
        

        // Unlike Build, every close is logged, with true passed only for a Positive result.
        dialog.OnCloseHandler += delegate(DialogResult res) {
            AnalyticsHelper.Instance.LogHireEvent(HireTarget.Mayor,res == DialogResult.Positive);
        };

        return dialog;
    }

    

    public static PopupDialog LeaveRegion(DialogHandler callBack)
    {
             
        // Passes true as the eighth argument, as UseConsul and PopularPassion also do; each of the
        // three uses lowercase yes/no buttons at SMALL_SIZE.
        var dialog = PopupDialog.Show(LangLibrary.GetText("Leave.Title"), LangLibrary.GetText("Leave.Text"), "LeaveRegion", callBack,true,null,null,true);
        dialog.NoButton.Load(LangLibrary.GetText("Game.NoAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.Red);
        dialog.NoButton.Size = DialogButton.SMALL_SIZE;
        dialog.YesButton.Load(LangLibrary.GetText("Game.YesAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.YesButton.Size = DialogButton.SMALL_SIZE;

        dialog.Sort();
        return dialog;
    }

    public static PopupDialog Sabotage(Faction faction, DialogHandler callBack, int who = -1)
    {
        // GetGroupText gets the faction and who (default -1) and fills the placeholder in
        // Sabotage.Text; the sound path goes in as the seventh argument.
        var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Sabotage"), string.Format(LangLibrary.GetText("Sabotage.Text"), LangLibrary.GetGroupText(faction,who)), "Sabotage", callBack,false,null,"Audio/SFX/sabotage");

        dialog.YesButton.Load(OK, DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.Sort();
        return dialog;
       
    }
    public static PopupDialog ScenaliosLocked(DialogHandler callBack = null)
    {
        
        // The art name is empty, and callBack defaults to null when the caller omits it.
        var dialog = PopupDialog.Show(LangLibrary.GetText("MainMenu.Scenarios"), LangLibrary.GetText("Scenarios.Locked"), string.Empty, callBack);

        dialog.YesButton.Load(OK, DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.Sort();
        return dialog;

    }
    public static PopupDialog Assasination(Faction faction, DialogHandler callBack, bool home = false, int who = -1)
    {
        // home picks the guarded-home text key over the general one; both are formatted with the
        // same group text.
        var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Attempt"), 
            string.Format(LangLibrary.GetText(home ? "Attempt.HomeTextGuard":"Attempt.Text"),
            LangLibrary.GetGroupText(faction,who)), "Attempt", callBack,false,null,"Audio/SFX/event_attempt");

        dialog.YesButton.Load(OK, DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.Sort();
        return dialog;
    }
    public static PopupDialog AssasinationFatal(Faction faction, DialogHandler callBack,  int who = -1)
    {
        // In this variant the player can decline with the NoButton or hire security for stars with
        // the YesButton.
        var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Attempt"), 
            string.Format(LangLibrary.GetText("Attempt.HomeTextYou"), LangLibrary.GetGroupText(faction,who)), "Attempt", callBack,true,null,"Audio/SFX/event_attempt");

        dialog.NoButton.Load(LangLibrary.GetText("Message.No"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.YesButton.Load(LangLibrary.GetText("Manage.HireSecurity"), DialogButton.Resource.Stars, GameConst.SECURITY_STARS_COST);
        // The YesButton becomes at least BIG_SIZE.x wide and exactly BIG_SIZE.y tall; a 180-wide
        // button with BIG_SIZE.x of 250 grows to 250, while a 300-wide one stays 300.
        dialog.YesButton.Size = new Vector2(Mathf.Max( dialog.YesButton.Size.x, DialogButton.BIG_SIZE.x), 
                                            DialogButton.BIG_SIZE.y );
        dialog.Sort();
        return dialog;
    }

    public static PopupDialog Revolution(RevolutionReason reason, DialogHandler callBack)
    {
        // Requests leaders data with a null callback before the dialog is built; nothing here
        // waits for it.
        Facebook.Unity.FBHelper.LoadLeadersData(null);
        string txt = string.Empty;
        // Each reason maps to a suffix appended to Revolution.Text. A value not listed keeps the
        // suffix empty, so the lookup uses Revolution.Text itself.
        switch (reason)
        {
            case RevolutionReason.LostCapital:
                txt = "LostCapital";
                break;
            case RevolutionReason.NoMoney:
                txt = "NoMoney";
                break;
            case RevolutionReason.WasKilled:
                txt = "Killed";
                break;
        }
        var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Revolution"), LangLibrary.GetText("Revolution.Text"+txt), "Revolution", callBack,false,Color.white,"Audio/SFX/event_revolt");

        dialog.YesButton.Load(LangLibrary.GetText("Revolution.Result"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        
        


        // After Sort, the red background is applied, the back loses 50 units of height, the title
        // font is set to 60 and the panel moves 30 units up.
        dialog.Sort();

        Help.ApplyRedBackground(dialog);
        dialog.Back.Size -=new Vector2(0,50);

        dialog.Title.Label.FontSize = 60;
        dialog.Panel.transform.Translate(0,30,0);

        return dialog;
    }
    public static PopupDialog UseConsul(DialogHandler callBack)
    {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Consul.Title"), LangLibrary.GetText("Consul.UseText"), "Consul", callBack,true,null,null,true);
        
        dialog.NoButton.Load(LangLibrary.GetText("Game.NoAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.Red);
        dialog.NoButton.Size = DialogButton.SMALL_SIZE;
        dialog.YesButton.Load(LangLibrary.GetText("Game.YesAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.YesButton.Size = DialogButton.SMALL_SIZE;

        dialog.YesButton.ClickSfx =  SoundManager.Instance.GetClip("Audio/SFX/use_hint");

        dialog.Sort();

        // Consul dialogs shown while the construction tutorial is enabled are not logged.
        if (!Player.RealPlayer.ConstructionTutorialEnabled)
        { 
                dialog.OnCloseHandler+= (res) =>AnalyticsHelper.Instance.LogConsulDialogEvent(res == DialogResult.Positive);
        }
        return dialog;
    }

    public static PopupDialog BuyConsul(DialogHandler callBack)
    {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Consul.BuyTitle"), LangLibrary.GetText("Consul.BuyText"), "Consul", callBack);
        dialog.YesButton.Load(LangLibrary.GetText("Consul.BuyButton"), DialogButton.Resource.Stars, GameConst.CONSUL_STARS_COST);

           // The hint reads a plus sign followed by GameConst.CONSULS_IN_PACK.
           dialog.Sort(CreateHint("ConsulToBuy",string.Format("+{0}",GameConst.CONSULS_IN_PACK)));
        return dialog;
    }

    public static PopupDialog NoMoney(int multiplier, DialogHandler callBack)
    {
      // The first no-money event for the real player shows the tutorial variant instead. The flag
      // is set before that dialog is built, so later calls reach the paid dialog for as long as
      // the flag is kept.
      if (!Player.RealPlayer.UnclesMoneyUsed)
      {
        Player.RealPlayer.UnclesMoneyUsed = true;
        return NoMoneyTutor(multiplier, callBack);
      }
        var dialog = PopupDialog.Show(LangLibrary.GetText("NoMoney.Title"), LangLibrary.GetText("NoMoney.Text"), "NoMoney", callBack);
        // multiplier scales both sides of the offer: with 3, the star cost is 3 ×
        // MONEY_PACK_STARS_COST and the hint shows plus the formatted 3 × MONEY_IN_PACK.
        dialog.YesButton.Load(LangLibrary.GetText("NoMoney.ButtonText"), DialogButton.Resource.Stars, GameConst.MONEY_PACK_STARS_COST*multiplier);
          dialog.Sort(CreateHint("MoneyToBuy",string.Format("+{0}",Help.FormatMoney(GameConst.MONEY_IN_PACK*multiplier))));
        return dialog;
    }

    /// <summary>
    /// Tutorial variant with the same money hint but only an OK button. It adds tutorial step 67
    /// once the dialog opens, and it disables and hides the close button so that button cannot be
    /// used.
    /// </summary>
    private static PopupDialog NoMoneyTutor(int multiplier, DialogHandler callBack)
    {
      var dialog = PopupDialog.Show(LangLibrary.GetText("NoMoney.Title"),
                                    LangLibrary.GetText("Tutorial.Text67"),
                                    "Bank", callBack);
      dialog.YesButton.Load(OK, 
                            DialogButton.Resource.None,
                            -1,
                            Palette.MoneyGreen);

      dialog.Sort(CreateHint("MoneyToBuy", string.Format("+{0}",Help.FormatMoney(GameConst.MONEY_IN_PACK * multiplier))));
      dialog.OnOpened += () =>
      {
        TutorialControl.Instance.AddStep(67);
      };
      dialog.CloseButton.State = KButton.States.Disabled;
      dialog.CloseButton.GetComponent<Renderer>().enabled = false;
      return dialog;
    }

    public static PopupDialog BuySecurity(DialogHandler callBack)
    {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Security.Title"), LangLibrary.GetText("Security.Text"), "Security", callBack);
        dialog.YesButton.Load(string.Empty, DialogButton.Resource.Money, GameConst.SECURITY_MONEY_COST);

        dialog.Sort();
        dialog.OnCloseHandler += delegate(DialogResult res) {
            AnalyticsHelper.Instance.LogHireEvent(HireTarget.Security,res == DialogResult.Positive);
        };
        return dialog;
    }

    public static PopupDialog PopularPassion(Faction faction, DialogHandler callBack, int who = -1)
    {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Passion.Title"), 
            string.Format(LangLibrary.GetText("Passion.Text"), LangLibrary.GetGroupText(faction, who)),
            "Passion", callBack,true,null,"Audio/SFX/crowd_demonstration",true);
        dialog.NoButton.Load(LangLibrary.GetText("Game.NoAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.Red);
        dialog.NoButton.Size = DialogButton.SMALL_SIZE;
        // Each answer plays its own sound: protest for no, cheer for yes.
        dialog.NoButton.ClickSfx =  SoundManager.Instance.GetClip("Audio/SFX/event_protest");

        dialog.YesButton.Load(LangLibrary.GetText("Game.YesAnswer").ToLower(), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.YesButton.Size = DialogButton.SMALL_SIZE;
        dialog.YesButton.ClickSfx =  SoundManager.Instance.GetClip("Audio/SFX/crowd_cheer");

        dialog.Sort();
        return dialog;
    }

  public static PopupDialog StartWar(Faction faction, DialogHandler callBack)
  {
    var dialog = PopupDialog.Show(LangLibrary.GetText("War.Title"), 
                                  string.Format(LangLibrary.GetText("War.Text"), faction.Name),
                                  "War", callBack, true, Color.white, "Audio/SFX/event_war_start");

    // A close without a button press reports DialogResult.Positive to the handlers; the star-paid
    // missiles option sits on the NoButton.
    dialog.DefaultCloseAnswer = DialogResult.Positive;
    dialog.NoButton.Load(LangLibrary.GetText("War.Missiles"), 
                         DialogButton.Resource.Stars,
                         GameConst.REMOVE_WAR_STARS_COST);
    dialog.NoButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/suppression_of_uprising");
    dialog.YesButton.Load(LangLibrary.GetText("War.Defence"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
    

    dialog.Sort();

    Help.ApplyRedBackground(dialog);

    return dialog;
  }

  public static PopupDialog WarDefeat(Faction faction, Region region, DialogHandler callBack)
  {
    var dialog = PopupDialog.Show(LangLibrary.GetText("War.DefeatTitle"),
                                  string.Format(LangLibrary.GetText("War.DefeatText"), faction.Name, region.Name),
                                  "WarDefeat", callBack, false, Color.white, "Audio/SFX/event_war_lost");
    
    dialog.YesButton.Load(OK, DialogButton.Resource.None, -1, Palette.MoneyGreen);
    
    dialog.Sort();

    Help.ApplyRedBackground(dialog);

    return dialog;
  }

  public static PopupDialog WarVictory(Faction faction, DialogHandler callBack)
  {
    var dialog = PopupDialog.Show(LangLibrary.GetText("War.VictoryTitle"),
                                  string.Format(LangLibrary.GetText("War.VictoryText"), faction.Name),
                                  "BattleWin", callBack, false, Color.white, "Audio/SFX/event_war_won");

    dialog.YesButton.Load(OK, DialogButton.Resource.None, -1, Palette.MoneyGreen);
    dialog.Sort();

    Help.ApplyRedBackground(dialog);
    // After Sort, the art drops by half its own height, the back loses 100 units of height and the
    // panel moves 50 units up.
    dialog.Art.transform.Translate(0,dialog.Art.Size.y * -.5f, 0);
    dialog.Back.Size -= new Vector2(0, 100);
    dialog.Panel.transform.Translate(0,50,0);

    return dialog;
  }
  public static PopupDialog Cataclysm( DialogHandler callBack)
  {
      var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Cataclysm"),
                                    LangLibrary.GetText("Cataclysm.Text"),
                                    "Cataclysm", callBack, false, Palette.Cataclysm,"Audio/SFX/cataclysm_noise");

      dialog.YesButton.Load(OK,
                            DialogButton.Resource.None, 
                            -1, 
                            Palette.MoneyGreen);

      // The tip is a separate text built here, wrapped to 80% of the art width and handed to Sort
      // as the extra widget; its z is pushed to -4 only after Sort.
      var tiptext = new GameObject("Text").AddComponent<KText>();
      tiptext.FontPath = "Fonts/Rodchenko";
      tiptext.FontSize =24;
      // Cataclysm.Tip is formatted with the single value 1.
      tiptext.Text = string.Format(LangLibrary.GetText("Cataclysm.Tip"), 1);
      tiptext.MaxWidth = dialog.Art.Size.x * .8f;
      tiptext.Load();
      dialog.Sort(tiptext);

      tiptext.transform.Translate(0,0,-4);
      return dialog;
  }

  public static PopupDialog Plague(DialogHandler callBack)
  {
      var dialog = PopupDialog.Show(LangLibrary.GetText("Action.Plague"),
                                    LangLibrary.GetText("Plague.Text"),
                                    "Plague", callBack, false, Palette.Plague,"Audio/SFX/epidemy");

      dialog.YesButton.Load(OK,
                            DialogButton.Resource.None, 
                            -1, 
                            Palette.MoneyGreen);

      // Same tip construction as Cataclysm, with the Plague.Tip format filled by 1, 3 and 5.
      var tiptext = new GameObject("Text").AddComponent<KText>();
      tiptext.FontPath = "Fonts/Rodchenko";
      tiptext.FontSize =24;
      tiptext.Text = string.Format(LangLibrary.GetText("Plague.Tip"),1,3,5);
      tiptext.MaxWidth = dialog.Art.Size.x * .8f;
      tiptext.Load();
      dialog.Sort(tiptext);

      tiptext.transform.Translate(0,0,-4);
      return dialog;
  }

  public static PopupDialog RateIt(DialogHandler callBack)
  {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Rate.Title"), LangLibrary.GetText("Rate.Text"), "RateStars", callBack, true);
        dialog.NoButton.Load(LangLibrary.GetText("Rate.NoAnswer"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        dialog.YesButton.Load(LangLibrary.GetText("Rate.YesAnswer"),DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.Sort();

       // After Sort the back takes Palette.Rate, and the title and close button turn white.
       dialog.Back.Color = Palette.Rate;
       dialog.Title.Color =Color.white;

       dialog.CloseButton.NormalColor = Color.white;
       dialog.CloseButton.Color = Color.white;
        return dialog;
  }
    public static PopupDialog ExitGame(DialogHandler callBack)
    {
        // The audio control is built before the dialog, put on the dialog layer with its text
        // hidden, and passed to Sort as the extra widget.
        var audioctrl =AudioControl.Create(160);
        audioctrl.SortingOrder = 1;
        audioctrl.Layer = Layers.Dialog1;
        audioctrl.Load();
        audioctrl.HideText();

        var dialog = PopupDialog.Show(LangLibrary.GetText("Game.ExitTitle"), LangLibrary.GetText("Game.Exit"), "ExitGame", callBack, true);
        dialog.NoButton.Load(LangLibrary.GetText("Game.NoAnswer"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        dialog.YesButton.Load(LangLibrary.GetText("Game.YesAnswer"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.Sort( audioctrl );
        dialog.Back.Color = Palette.Rate;
        dialog.Title.Color =Color.white;
        dialog.CloseButton.NormalColor = Color.white;
        dialog.CloseButton.Color = Color.white;

        // After Sort, the message text and the audio control swap places: the text moves 30 units
        // below the control's position, and the control moves 20 units below the text's old
        // position.
        var tpos = dialog.Text.transform.localPosition;
        dialog.Text.transform.localPosition = audioctrl.transform.localPosition.Translate(0, -30);
        audioctrl.transform.localPosition = tpos.Translate(0, -20);
        return dialog;
    }
    public static PopupDialog StartGame(GameSession.Type game,DialogHandler callBack)
    {
        // The title depends on the session type, with Scenario or else the campaign text. The
        // ExitGame art is reused, the NoButton starts a new game and the YesButton continues.
        var dialog = PopupDialog.Show(LangLibrary.GetText(game==GameSession.Type.Scenario?"Dialog.Scenario":"MainMenu.Campaign"), 
            LangLibrary.GetText("Game.Start"), "ExitGame", callBack, true);
        dialog.NoButton.Load(LangLibrary.GetText("Game.StartNew"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        dialog.YesButton.Load(LangLibrary.GetText("Game.Continue"),DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.YesButton.Size = new Vector2(Mathf.Max( dialog.YesButton.Size.x, DialogButton.BIG_SIZE.x), 
                                            DialogButton.BIG_SIZE.y );

        dialog.Sort();

        dialog.Back.Color = Palette.Rate;
        dialog.Title.Color =Color.white;
        dialog.CloseButton.NormalColor = Color.white;
        dialog.CloseButton.Color = Color.white;

        // The text wrap width is set to 80% of the back width, read after Sort.
        dialog.Text.MaxWidth=dialog.Back.Size.x * 0.8f;
        return dialog;
    }
    public static PopupDialog ResetGame(DialogHandler callBack)
    {
        var dialog = PopupDialog.Show(LangLibrary.GetText("Settings.ResetHints"), 
            LangLibrary.GetText("Tutorial.Reset"), "ExitGame", callBack, true);
        // The labels are crossed: the NoButton shows Message.Yes in blue, and the YesButton shows
        // Message.No in green.
        dialog.NoButton.Load(LangLibrary.GetText("Message.Yes"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        dialog.YesButton.Load(LangLibrary.GetText("Message.No"),DialogButton.Resource.None, -1, Palette.MoneyGreen);

        dialog.YesButton.Size = new Vector2(Mathf.Max( dialog.YesButton.Size.x, DialogButton.BIG_SIZE.x), 
            DialogButton.BIG_SIZE.y );

        dialog.Sort();

        dialog.Back.Color = Palette.Rate;
        dialog.Title.Color =Color.white;
        dialog.CloseButton.NormalColor = Color.white;
        dialog.CloseButton.Color = Color.white;

        dialog.Text.MaxWidth=dialog.Back.Size.x * 0.8f;
        return dialog;
    }
   
}
