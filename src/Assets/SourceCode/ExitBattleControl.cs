/*
 * Builds a bottom battle menu: a dark red panel holding a prompt text, an exit button and an
 * autobattle button, with a rotated "..." tab above it. Pressing the tab calls OpenOrClose, which
 * slides the panel up with Open or down with Close. While the panel is open, the tab's collider is
 * stretched over the whole screen, so a tap anywhere presses the tab and closes the panel.
 * AnimateIn and AnimateOut slide the panel in from below the screen and back out, for example when
 * a battle starts or ends. Load must run before any of these methods, since they use the panel and
 * the collider it creates.
 */
using UnityEngine;
using System;
using Alpha;

public class ExitBattleControl : KGUI
{
	KMesh _back;
	KText _text;
	
	public KSpriteButton OpenButton;
	public DialogButton ExitButton;
	public DialogButton AutobattleButton;

	bool _opened = false;
	public bool Opened { get {return _opened;} }


	BoxCollider2D _collider;
	
	public override void Load()
	{
		//Back
		_back = new GameObject("Back").AddComponent<KMesh>();
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(0f,-137,-0.1f);
		_back.Load(new Vector2(Help.TargetScreenSize.x,270f),Palette.DarkRed);
		_back.ActionsLocalMode = true;

		//CLick to menu
		OpenButton = new GameObject("OpenButton").AddComponent<KSpriteButton>();
		OpenButton.transform.parent = _back.transform;
		OpenButton.transform.localPosition = new Vector3(0f,165f,0.1f);
		OpenButton.transform.Rotate(0f,0f,-90f);
		OpenButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		OpenButton.NormalSpritePath = "QuestButton";
		OpenButton.NormalColor = OpenButton.DisabledColor = Palette.DarkRed;
		OpenButton.FontPath = "Fonts/MyriadPro";
		OpenButton.FontSize = 115;
		OpenButton.Text = "...";
		OpenButton.Load();
		OpenButton.Label.transform.Translate(0f,40f,0f);
		OpenButton.Label.Color = Palette.Red;
		OpenButton.OnPressed += (object sender, EventArgs e)=>{OpenOrClose(null);};

		//TO CITY
		_text = new GameObject("Text").AddComponent<KText>();
		_text.transform.parent = _back.transform;
		_text.transform.localPosition = new Vector3(0f,-35f,-0.1f);
		_text.FontPath = "Fonts/MyriadPro";
		_text.FontSize = 36;
		_text.MaxWidth = Help.TargetScreenSize.x * 0.9f;
		_text.Color = Color.white;
		_text.Text = LangLibrary.GetText("Battle.ExitText");
		_text.Load();

		//GO TO CITY
		ExitButton = new GameObject("ExitButton").AddComponent<DialogButton>();
		ExitButton.transform.parent = _back.transform;
		ExitButton.transform.localPosition = new Vector3(0f,60f,-0.1f);
		ExitButton.Load(LangLibrary.GetText("Battle.Exit"),DialogButton.Resource.None,-1,Palette.ButtonsBlue);
		ExitButton.Size = new Vector2(280f,76f);
		ExitButton.Label.MaxWidth = ExitButton.Size.x;

		//AUTOBATTLE
		AutobattleButton = new GameObject("AutoBattleButton").AddComponent<DialogButton>();
		AutobattleButton.transform.parent = _back.transform;
		AutobattleButton.transform.localPosition = new Vector3(0f,60f,-0.1f);
		AutobattleButton.Load(LangLibrary.GetText("Battle.Auto"),DialogButton.Resource.None,-1,Palette.MoneyGreen);
		AutobattleButton.Size = new Vector2(280f,76f);
		AutobattleButton.Label.MaxWidth = AutobattleButton.Size.x;

		// Both buttons start at x 0, so each is moved by half the other's width plus a 10 gap:
		// with 280-wide buttons, exit ends up at -150 and autobattle at +150.
		ExitButton.transform.Translate(AutobattleButton.Size.x * -0.5f - 10f,0f,0f);
		AutobattleButton.transform.Translate(ExitButton.Size.x * 0.5f + 10f,0f,0f);



		// Collider of the tab button; Open and Close resize it to switch between tab-only and
		// full-screen hit areas.
		_collider = OpenButton.GetComponent<BoxCollider2D>();

		base.Load();
	}

	public void OpenOrClose(System.Action callback)
	{
		if(_opened)
			Close(callback);
		else
			Open(callback);
	}

	public void Open(System.Action callback = null)
	{
		_opened = true;
		// The tab is rotated -90 degrees, so its local x axis runs vertically; the screen height
		// (plus 500) goes on x and the width on y, making the collider cover the whole screen.
		_collider.size = new Vector2(Help.TargetScreenSize.y + 500,Help.TargetScreenSize.x);
		_collider.offset = new Vector2(-Help.ScreenCenter.y + 250,0);

		// Slides the panel up to y 100 over 0.3 seconds, then runs the callback if one was given.
		this._back.RunAction(new ActionSequence(new ActionEaseBackIn(new ActionPositionTo(0,100,-0.1f,.3f)),new ActionCallFunc(fu=>{if(callback!=null)callback();})));
	}

	public override void Close(System.Action callback)
	{
		_opened = false;
		
		// Shrinks the hit area back to the tab alone so taps elsewhere reach other controls again.
		_collider.size = OpenButton.Size;
		_collider.offset = Vector2.zero;

		this._back.RunAction(new ActionSequence(new ActionEaseBackIn(new ActionPositionTo(0,-135,-0.1f,.3f)),new ActionCallFunc(fu=>{if(callback!=null)callback();})));
	}

	public void AnimateIn(float delay = 0f)
	{
		// The tab stays disabled while the panel slides in and is enabled by the final step of the
		// sequence, so it cannot be opened mid-animation.
		OpenButton.State = KButton.States.Disabled;
		this._back.transform.localPosition = new Vector3(0f,-235,0f);
		this._back.RunAction(new ActionSequence(
			new ActionDelay(delay),
			new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(0,-137,0f),0.5f)),
			new ActionCallFunc(argh=>OpenButton.State = KButton.States.Normal)
		));
	}

	public void AnimateOut(float delay = 0f)
	{
		// Leaves the tab's state unchanged; the panel just slides to the same off-screen y of -235
		// that AnimateIn starts from.
		this._back.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(0,-235,0f),0.5f))));
	}
}
