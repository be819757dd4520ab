/*
 * Builds the main menu's front page in code when the page wakes, and wires each button's press
 * handler. The page has a top row of icon buttons, a logo, large Campaign and Scenarios buttons,
 * and a Facebook button. Presses either switch pages through the inherited `_mm`, show a dialog,
 * or start or load a game session. OnEnterTransitionComplete animates the buttons created in
 * Awake, so it relies on Awake having run first. Facebook login state is shown by a child sprite
 * named "V" on the Facebook button; the logged-out path finds that sprite by the same name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alpha;

public class MMGeneralPage : MMPage
{
	MainMenuLogo 		_logo;
	KSpriteButton		_btnAchievements;
	/// <summary>
	/// Stays null when the application is already rated, so later code must null-check it.
	/// </summary>
	KSpriteButton		_btnRate;
	KSpriteButton 		_btnStatistic;
	KSpriteButton 		_btnOptions;
	KSkewedSimpleButton	_btnCampaign;
	KSkewedSimpleButton _btnScenarios;
	KSpriteButton 		_btnFb;

	void Awake()
	{
		// A session still current when the menu opens is saved and then dropped, so the menu
		// starts with no current session.
		if(GameSession.Current != null)
		{
			GameSession.Current.Save();
			GameSession.Current = null;
		}

		// Spacing centres the top row. When rated there are three buttons: dx is width/4, and they
		// sit at center-dx, center and center+dx. When not rated there are four: dx is width/5.5,
		// and they sit at center-1.5dx, -0.5dx, +0.5dx and +1.5dx.
		float dx = Help.ScreenSize.x/(Player.RealPlayer.IsApplicationRated ? 4f : 5.5f);
		Vector3 p;
		p.x = Help.ScreenCenter.x - (Player.RealPlayer.IsApplicationRated ? dx : 1.5f * dx);
		p.y = _guiTopLevel;
		p.z = 0;
		
		_btnAchievements = new GameObject("AchievementsButton").gameObject.AddComponent< KSpriteButton >();
		_btnAchievements.transform.parent = transform;
		_btnAchievements.transform.localPosition = p;
		_btnAchievements.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnAchievements.NormalSpritePath = "Achievements";
		_btnAchievements.NormalColor = Color.white;
		_btnAchievements.Load();
		_btnAchievements.OnPressed += (sender, e)=>{_mm.SwithToPage(MainMenuPages.Achievements); };
		// p.x advances by dx after each top-row button; Options is last, so nothing advances after
		// it.
		p.x += dx;
		
		if(!Player.RealPlayer.IsApplicationRated)
		{
			_btnRate = new GameObject("RateButton").gameObject.AddComponent< KSpriteButton >();
			_btnRate.transform.parent = transform;
			_btnRate.transform.localPosition = p;
			_btnRate.CollectionPath = "Atlases/MainMenu/MainMenu";
			_btnRate.NormalSpritePath = "Rate";
			_btnRate.NormalColor = Palette.FreeYellow;
			_btnRate.Load();
			// Only a Positive answer marks the app as rated and opens the store review page. The
			// button itself stays until the page is built again.
			_btnRate.OnPressed += (sender, e)=>{ 
				SceneController.Instance.DialogsPool.ShowDialog(Dialogs.RateIt((res)=>{
					if(res == DialogResult.Positive)
					{
						Player.RealPlayer.IsApplicationRated = true;
						string url = AppProfile.Instance.GetApplicationReviewPageUrl(AppUrlType.UrlType_AppStore, null);
						Application.OpenURL(url);
					}}));
			};
			p.x += dx;
		}
		
		_btnStatistic = new GameObject("StatisticButton").gameObject.AddComponent< KSpriteButton >();
		_btnStatistic.transform.parent = transform;
		_btnStatistic.transform.localPosition = p;
		_btnStatistic.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnStatistic.NormalSpritePath = "Stats";
		_btnStatistic.NormalColor = Color.white;
		_btnStatistic.Load();
		_btnStatistic.OnPressed += (sender, e)=>{_mm.SwithToPage(MainMenuPages.Statistic); };
		p.x += dx;
		
		_btnOptions = new GameObject("OptionsButton").gameObject.AddComponent< KSpriteButton >();
		_btnOptions.transform.parent = transform;
		_btnOptions.transform.localPosition = p;
		_btnOptions.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnOptions.NormalSpritePath = "Settings";
		_btnOptions.NormalColor = Color.white;
		_btnOptions.Load();
		_btnOptions.OnPressed += (sender, e)=>{_mm.SwithToPage(MainMenuPages.Options); };

		// The two-argument Vector3 constructor leaves z at 0; the logo and lower buttons are laid
		// out downward from this point.
		p = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y - 40f);
		
		_logo = GameObject.Instantiate(Resources.Load< MainMenuLogo >("Prefabs/MainMenuLogo"));
		_logo.transform.parent = transform;
		_logo.transform.localPosition = Help.Translate(p, 0, 0, -1);
		
		// The button width equals the logo width, so the offset on the next lines is zero and x
		// stays at the screen center.
		Vector2 btnSize = new Vector2(_logo.Size.x, 80);
		p.y -= 110;
		p.x = p.x - (_logo.Size.x - btnSize.x) * 0.5f;
		
		_btnCampaign = new GameObject("Campaign").gameObject.AddComponent<KSkewedSimpleButton>();
		_btnCampaign.transform.parent = transform;
		_btnCampaign.transform.localPosition = p;
		_btnCampaign.Size = btnSize;
		_btnCampaign.Skew = new Vector2(0, 0.12f);
		_btnCampaign.NormalColor = Color.yellow;
		_btnCampaign.FontPath = "Fonts/Rodchenko";
		_btnCampaign.FontSize = 40;
		_btnCampaign.TextColor = Color.black;
		_btnCampaign.Text = LangLibrary.GetText("MainMenu.Campaign");
		_btnCampaign.Load();
		// Nudges the label down 3 units and 4 units along -z in the label's own space.
		_btnCampaign.Label.transform.Translate(0, -3, -4);

		// With no saved "session" file, a new session starts at once. Otherwise the dialog
		// decides: Cancel does nothing, Negative starts a fresh session, and any other result
		// loads the saved campaign.
		_btnCampaign.OnPressed += (sender, args)=>{
				if(StorageOld.FileExists("session"))
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.StartGame(GameSession.Type.Campaign, (DialogResult res)=>
					{
						if(res == DialogResult.Cancel)
						{
							return;
						}
					
						if(res == DialogResult.Negative)
						{
							GameSession.Current = new GameSession();
							StartGame();
						}
						else
						{
							GameSession.Load(GameSession.Type.Campaign);					
						}
					}));
				}
				else
				{
					GameSession.Current = new GameSession();
					StartGame();
				}};
		
		// Places Scenarios directly below Campaign, exactly one button height lower.
		p.y -= btnSize.y;
		
		_btnScenarios = new GameObject("Scenarios").gameObject.AddComponent<KSkewedSimpleButton>();
		_btnScenarios.transform.parent = transform;
		_btnScenarios.transform.localPosition = p;
		_btnScenarios.Size = btnSize;
		_btnScenarios.Skew = new Vector2(0, 0.12f);
		_btnScenarios.NormalColor = Palette.Facebook;
		_btnScenarios.FontPath = "Fonts/Rodchenko";
		_btnScenarios.FontSize = 40;
		_btnScenarios.Text = LangLibrary.GetText("MainMenu.Scenarios");
		_btnScenarios.Load();
		_btnScenarios.Label.transform.Translate(0, -3, -4);

		// Scenarios stay locked until AudienceTutorialStep reaches 2. After that a saved
		// "scenario" file triggers the same kind of dialog, but Negative opens the scenario list
		// page instead of starting play.
		_btnScenarios.OnPressed += (sender, e)=>{
				if(Player.RealPlayer.AudienceTutorialStep < 2)
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.ScenaliosLocked());
				}
				else if(StorageOld.FileExists("scenario"))
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.StartGame(GameSession.Type.Scenario, (res)=>
					{
							if(res == DialogResult.Cancel)
							{
								return;
							}
							
							if(res == DialogResult.Negative)
								_mm.SwithToPage(MainMenuPages.Scenarios);
							else
								GameSession.Load(GameSession.Type.Scenario);
					}));
				}
				else
				{
					_mm.SwithToPage(MainMenuPages.Scenarios);
				}};
		
		// The Facebook button is loaded before it is positioned because its Size is read for the x
		// position below.
		_btnFb = new GameObject("Fb").gameObject.AddComponent< KSpriteButton >();
		_btnFb.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnFb.NormalSpritePath = "Fb1";
		_btnFb.NormalColor = Color.white;
		_btnFb.PressedColor = Palette.Teal;
		_btnFb.Load();
		
		p.y -= 130;
		// Example: a logo 400 wide and a Facebook button 100 wide put x at center-150.
		p.x = Help.ScreenCenter.x - (_logo.Size.x - _btnFb.Size.x) * 0.5f;
		_btnFb.transform.parent = transform;
		_btnFb.transform.localPosition = p;
		
		_btnFb.OnPressed += OnFbButtonPressed;
		UpdateFbStatus(false, true);
		
		// The lock is shown while scenarios are locked, and also while the unlock animation is
		// still pending, so the lock can then be animated away.
		KSprite lockmark = null;
		if(Player.RealPlayer.AudienceTutorialStep < 2 || Player.RealPlayer.ScenariosUnlockAnimation)
		{
			lockmark = new GameObject("Lock").AddComponent< KSprite >();
			lockmark.transform.parent = _btnScenarios.transform;
			lockmark.transform.localPosition = new Vector3(-206, -28, -2);
			lockmark.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			lockmark.Load("Atlases/MainMenu/MainMenu", "lock");
		}
		// The flag is cleared first so the unlock effect plays only once. The lock is removed, the
		// button pulses its colour forever, and a sound plays.
		if(Player.RealPlayer.AudienceTutorialStep >= 2 && Player.RealPlayer.ScenariosUnlockAnimation)
		{
			Player.RealPlayer.ScenariosUnlockAnimation = false;
			
			if(lockmark != null)
			{
				Animations.Void(lockmark, 0.5f);
			}
			
			_btnScenarios.RunAction(
				new ActionRepeatForever(
					new ActionSequence(
						false, 
						new ActionEaseExponentialIn(new ActionColorBy(new Color(0.1f, 0.1f, 0.1f), 0.3f)),
						new ActionEaseExponentialOut(new ActionColorTo(Palette.Facebook, 0.3f))
					)));
			
			SoundManager.Instance.PlaySfx("Audio/SFX/achievement");
		}
		
		if(AppProfile.Instance.IsFree)
		{
			StartCoroutine(ShowCrossPromo());
		}
	}
	
	/// <summary>
	/// The scene translator gets 1 when no session is current and 0 otherwise.
	/// </summary>
	public static void StartGame()
	{
		SoundManager.Instance.StopMusic();
		SceneTranslatorManager.Instance.SwitchScene("Gameplay", new VerticalSceneTranslator(GameSession.Current == null ? 1f : 0f));
	}
	
	internal protected override void OnEnterTransitionComplete (bool effect)
	{
		// The logo animates each time the page finishes entering, whether or not effect is set.
		_logo.RunAction(new ActionEaseExponentialInOut(_logo.CreateActionValueTo(1, 0.8f)));
		
		if(effect)
		{
			// Two separate staggers run here. The top row bubbles at 0.1, 0.2, 0.3 (plus 0.4 when
			// Rate exists), and the lower column restarts at 0.1, 0.2, 0.3.
			float delay = 0;
			Animations.MMBubble(_btnAchievements, delay += 0.1f);
			
			if(_btnRate != null)
			{
				Animations.MMBubble(_btnRate, delay += 0.1f);
			}
			
			Animations.MMBubble(_btnStatistic, delay += 0.1f);
			Animations.MMBubble(_btnOptions, delay += 0.1f);
			
			delay = 0f;
			Animations.MMBubble(_btnCampaign, delay += 0.1f);
			Animations.MMBubble(_btnScenarios, delay += 0.1f);
			Animations.MMBubble(_btnFb, delay += 0.1f);
		}
		
		base.OnEnterTransitionComplete (effect);
	}
	
	/// <summary>
	/// Waits 2 seconds, then builds the promo button only if it is still queued when the wait ends.
	/// </summary>
	IEnumerator ShowCrossPromo()
	{
		yield return new WaitForSeconds(2f);
		if(!Alpha.Player.RealPlayer.CrossyMazeQueued)
			yield break;
		
		KSpriteButton btn = new GameObject("CrossyMaze").AddComponent< KSpriteButton >();
		btn.CollectionPath = "Atlases/MainMenu/MainMenu";
		btn.NormalSpritePath = "CrossyMaze";
		btn.Load();
		btn.transform.parent = transform;
		// A press clears the queue flag and opens the store page. It then disables the button,
		// shrinks it to zero and destroys it, so it cannot be pressed twice.
		btn.OnPressed += (sender, args)=>{ 
			
			Alpha.Player.RealPlayer.CrossyMazeQueued = false;
			Application.OpenURL(AppProfile.Instance.GetApplicationPageUrl(AppUrlType.UrlType_AppStore, "com.example.fiftycolors")); 
			
			btn.StopAllActions();
			btn.State = KButton.States.Disabled;
			btn.RunAction(new ActionSequence(
				new ActionEaseExponentialOut(new ActionScaleTo(0, 0.5f)),
				new ActionDestroy(btn)
				));
		};
		
		KText txt = new GameObject("Text").AddComponent< KText >();
		txt.transform.parent = btn.transform;
		txt.transform.localPosition = new Vector3(-48f, -65f, -1f);
		txt.transform.localRotation = Quaternion.Euler(0, 0, 7);
		txt.FontPath = "Fonts/Rodchenko";
		txt.FontSize = 24;
		txt.Color = Color.white;
		txt.Text = "MORE FUN!";
		txt.Load();
		
		// Near the bottom right: half a button width plus 100 in from the right edge, and half a
		// button height plus 50 up.
		Vector3 p = new Vector3(Help.TargetScreenMax.x - btn.Size.x * 0.5f - 100, btn.Size.y * 0.5f + 50, -1);
		
		// Starts at zero scale and grows elastically to full size. The pulse starts only after
		// that growth finishes, through the callback.
		btn.transform.localScale = new Vector3(0, 0, 0);
		btn.transform.localPosition = p;
		btn.RunAction(new ActionSequence(
					new ActionEaseElasticOut(new ActionScaleTo(1f, 0.5f), Mathf.PI * 0.25f),
					new ActionCallFunc((IActionTarget target)=>{
						btn.RunAction(RuntimeTools.CreatePulseAction(0, 0, 0));
					})
					));
	}
	
	internal protected override void OnBackButtonPressed (MainMenuController mm)
	{
		// Back on the front page quits the application instead of navigating.
		Application.Quit();
	}

	protected override void OnFbLoggedIn(bool animate)
	{
		// The name "V" is what OnFbLoggedOut searches for, so the two must match.
		KSprite drop = new GameObject("V").AddComponent< KSprite >();
		drop.transform.parent = _btnFb.transform;
		drop.transform.localPosition = new Vector3(0, -45, -1);
		drop.Load("Atlases/MainMenu/MainMenu", "Connected");
		if(animate)
		{
			Animations.DropDown(drop);
		}
	}
	
	protected override void OnFbLoggedOut(bool animate)
	{
		// If no "V" sprite exists, there is nothing to remove.
		Transform t = _btnFb.transform.Find("V");
		if(t == null)
		{
			return;
		}
		
		KSprite v = t.GetComponent< KSprite >();
		
		if(animate)
		{
			// When animated, the sprite is destroyed only after its fade finishes, inside the
			// callback.
			Animations.FadeOut(v, 0, 2, ()=>{
				GameObject.Destroy(v.gameObject);
			});
		}
		else
		{
			GameObject.Destroy(v.gameObject);
		}
	}
}
