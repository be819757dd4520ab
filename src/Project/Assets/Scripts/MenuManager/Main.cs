/*
 * Runs the main menu scene. On wake it shows the version label at the bottom left, opens the
 * General page, starts the menu music and registers itself for back button presses. It may also
 * start a cross-promo coroutine, and the static flag stops that from happening again once it has
 * run or the menu has been destroyed. SwithToPage creates the requested page and, after the first
 * page, slides the old page out and the new one in over 0.5 seconds while the map background
 * offset is animated along with them. During that slide _inSwitchAction makes back button presses
 * do nothing.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class MainMenuController : MapAsBackground, IBackCatcher
{
	MMPage				_currentPageObject;

	KText				_txtVersion;
	bool				_inSwitchAction;

	protected override void Awake()
	{		
		_txtVersion = new GameObject("version").AddComponent<KText>();
		_txtVersion.transform.parent = transform;
		_txtVersion.FontPath = "Fonts/MyriadPro";
		_txtVersion.FontSize = 22;
		_txtVersion.Text = "v" + AppProfile.Instance.ProductVersion;
		_txtVersion.Load();
		
		Vector3 p = Help.ScreenSize;
		// Puts the label's centre half its size plus 10 units in from the left edge of the target
		// screen and from the bottom.
		p.x = _txtVersion.Size.x * 0.5f + 10f + Help.TargetScreenZero.x;
		p.y = _txtVersion.Size.y * 0.5f + 10f;
		_txtVersion.transform.localPosition = p;

		SwithToPage(MainMenuPages.General);
		
		base.Awake();
		
		SoundManager.Instance.PlayMusic("Audio/BGM/menu_theme");		
		Help.QuestControlButtonVisible(true);

		BackButtonHelper.Instance.Add(this);
		
		Alpha.Player.RealPlayer.CurrentState = Alpha.Player.SessionState.MainMenu;
		
		// The promo needs a free build, at least one played turn and no no-ads purchase, and it
		// runs only while the static flag is still set.
		if(_showCrossPromo && GameConfigService.ShowTapdaqOnStart && AppProfile.Instance.IsFree && Alpha.Player.RealPlayer.TotalTurns > 0 && !Alpha.Player.RealPlayer.IsNoAdsPurchased)
		{
			_bootupCrossPromo = StartCoroutine(ShowBootupCrossPromo());
		}
	}
	
	protected override void OnDestroy()
	{
		BackButtonHelper.Instance.Free(this);
		base.OnDestroy();
		
		// The flag is static, so menu instances created later will not start the promo.
		_showCrossPromo = false;
		if(_bootupCrossPromo != null)
		{
			StopCoroutine(_bootupCrossPromo);
		}
	}

	Coroutine			_bootupCrossPromo;
	static bool			_showCrossPromo = true;
	IEnumerator ShowBootupCrossPromo()
	{
		// Loads the interstitial first and shows it two seconds later.
		AdHelper.LoadCrossPromoInterstitial();
		yield return new WaitForSeconds(2f);
		_showCrossPromo = false;		
		AdHelper.ShowCrossPromoInterstitial();
	}

	public void SwithToPage(MainMenuPages page)
	{
		MMPage p = null;
		Vector2 dv = Vector2.zero;
		Vector3 start = Vector3.zero;
		switch(page)
		{
		case MainMenuPages.General:
			p = new GameObject("MenuPage").AddComponent<MMGeneralPage>();
			start = Vector3.zero;
			// The General page enters from the side the map is currently offset toward; for
			// example, an offset x of -200 gives start.x = -screen width. Because dv stays zero,
			// the map offset is animated back to zero.
			if(_mapZeroPositionOffest.x < 0)
			{
				start.x = -Help.TargetScreenSize.x;
			}
			else if(_mapZeroPositionOffest.x > 0)
			{
				start.x = Help.TargetScreenSize.x;
			}
			if(_mapZeroPositionOffest.y < 0)
			{
				start.y = -Help.TargetScreenSize.y;
			}
			else if(_mapZeroPositionOffest.y > 0)
			{
				start.y = Help.TargetScreenSize.y;
			}
			// Only the z component is kept as the page's final depth, through ActionPositionTo.
			start.z = -5;
			
			_txtVersion.StopAllActions();
			_txtVersion.RunAction(new ActionEaseExponentialIn(new ActionOpacityTo(1, 0.5f)));
			
			break;
		case MainMenuPages.Achievements:
			p = new GameObject("MenuPage").AddComponent<MMAchievementsPage>();
			start = new Vector3(-Help.TargetScreenSize.x, 0, 0);
			dv = new Vector2(200, 0);
			
			_txtVersion.StopAllActions();
			_txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
			break;
		case MainMenuPages.Statistic:
			p = new GameObject("MenuPage").AddComponent<MMStatisticPage>();
			start = new Vector3(0, Help.TargetScreenSize.y, 0);
			dv = new Vector2(0, -200);
			
			_txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
			break;
		case MainMenuPages.Scenarios:
			p = new GameObject("MenuPage").AddComponent<MMScenariosPage>();
			start = new Vector3(0, -Help.TargetScreenSize.y, 0);
			dv = new Vector2(0, 200);
			
			_txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
			break;
		case MainMenuPages.Options:
			p = new GameObject("MenuPage").AddComponent<MMOptionsPage>();
			start = new Vector3(Help.TargetScreenSize.x, 0, 0);
			dv = new Vector2(-200, 0);
			
			_txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
			break;
		}

		p.Load(this);
		
		// The first page is placed at once, with no animation, and is told its entry was immediate
		// (true).
		if(_currentPageObject == null)
		{
			_currentPageObject = p;
			_currentPageObject.transform.parent = transform;
			_currentPageObject.transform.localPosition = new Vector3(0, 0, start.z);
			_currentPageObject.OnEnterTransitionComplete(true);
		}
		else
		{
			// Touch input is turned off while the pages move.
			SceneController.Instance.TouchEnabled = false;
			// The old page moves by -start, the opposite way from where the new page enters, and
			// is then destroyed.
			_currentPageObject.RunAction(
				new ActionSequence(
					new ActionEaseExponentialInOut(new ActionPositionBy(-start, 0.5f)),
					new ActionDestroy(_currentPageObject.gameObject)
				));
			_inSwitchAction = true;
			
			_currentPageObject = p;
			_currentPageObject.transform.parent = transform;
			_currentPageObject.transform.localPosition = start;
			_currentPageObject.RunAction(new ActionSequence(
				new ActionEaseExponentialInOut(new ActionPositionTo(0, 0, start.z, 0.5f)),
				new ActionCallFunc(
					(target)=>
					{
						// This reads the field when the slide ends, so it refers to the page that
						// was current at that moment.
						_currentPageObject.OnEnterTransitionComplete(false);
						_inSwitchAction = false;
					})
				));
			
			// Shifts the background by dv, which is 200 units toward the side the new page came
			// from.
			RunAction(new ActionEaseExponentialInOut(new ActionMapZeroPositionOffestTo(this, dv, 0.5f)));
		}
	}
	
	public System.Action OnBackButtonPressed
	{
		get
		{
			// A new closure is returned on each read. Presses are ignored during a switch or
			// before any page exists.
			return ()=>
			{
				if(_inSwitchAction || _currentPageObject == null)
					return;
	
				_currentPageObject.OnBackButtonPressed(this);
			};
		}
	}
}
