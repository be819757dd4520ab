/*
 * Shows a reward or result dialog with a red sliced background, an icon, a caption, body text and
 * one button. Each of the four static factories creates a GameObject and calls Load(onClose) to
 * build the shared layout. The factory then fills in the icon, caption and text for its case:
 * money for a region, a coins icon with a tilted value badge for the world, a scenario win, or a
 * scenario defeat without confetti. AnimateIn scales the background in, spawns confetti at the
 * icon unless disabled, and half a second later moves it 25 units further along z. Pressing the
 * button passes DefaultCloseAnswer to OnCloseHandler, and OnDestroy moves leftover confetti to
 * layer 0.
 */
using System;
using UnityEngine;
using Alpha;
using SmartLocalization;

public class RewardDialog : BaseAnimationDialog
{
	protected KSlicedSprite _back;
	protected DialogButton _button;
	protected KSprite _sprite;
	protected KText _caption;
	protected KText _text;
	
	private GameObject _confetti;
	private bool _playConfetti = true;
	
	public RewardDialog() { }
	
	public static RewardDialog CreateRegionInvadedReward(int value, DialogHandler onClose = null)
	{
		RewardDialog instance = (new GameObject("RewardDialog")).AddComponent<RewardDialog>();
		// Load has to come first because it creates _sprite, _caption and _text, which are set
		// right after.
		instance.Load(onClose);
		
		instance._sprite.Load("Atlases/Dialogs/Dialogs", "MoneyBigIcon");
		instance._caption.Text = LangLibrary.GetText("RewardDialog.RegionInvadedCaption").ToUpper();
		// The amount is formatted with Help.FormatMoney and then put into the localized format
		// string.
		instance._text.Text= string.Format(LangLibrary.GetText("RewardDialog.RegionInvadedText"), Help.FormatMoney(value));

		return instance;
	}
	
	public static RewardDialog CreateWorldInvadedReward(int value, DialogHandler onClose = null)
	{
		RewardDialog instance = (new GameObject("RewardDialog")).AddComponent<RewardDialog>();
		instance.Load(onClose);
			
		instance._sprite.Load("Atlases/Dialogs/Dialogs", "CoinsBigIcon");
		instance._caption.Text = LangLibrary.GetText("RewardDialog.WorldInvadedCaption").ToUpper();
		instance._text.Text = LangLibrary.GetText("RewardDialog.WorldInvadedText");

		// Награда
		var valueRect = new GameObject("rect").AddComponent<RectMesh>();
		KText valueText= new GameObject("text").AddComponent<KText>();
		valueText.gameObject.layer = Layers.Dialog1;
		valueText.transform.parent = valueRect.transform;
		valueText.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		valueText.FontPath = "Fonts/Rodchenko";
		valueText.FontSize = 30;
		valueText.Color = Color.black;
		// The badge shows the raw integer, unlike the region case, which formats it as money.
		valueText.Text = value.ToString();
		valueText.Load();
		
		// The badge is the text size plus 50 by 40 of padding, so a 60x30 label gives a 110x70
		// green rectangle.
		valueRect.Build(valueText.Size + new Vector2(50f, 40f), Palette.MoneyGreen);
		valueRect.gameObject.layer = Layers.Dialog1;
		// The badge is parented to the icon at (100, 40) and turned -30 degrees, so it moves with
		// the icon.
		valueRect.transform.parent = instance._sprite.transform;
		valueRect.transform.localPosition = new Vector3(100f, 40f, 0.1f);
		valueRect.transform.localRotation = Quaternion.Euler(0f, 0f, -30f);

		return instance;
	}

	public static RewardDialog CreateScenarioWin(DialogHandler onClose = null)
	{
		RewardDialog instance = (new GameObject("RewardDialog")).AddComponent<RewardDialog>();
		instance.Load(onClose);
		
		instance._sprite.Load("Atlases/Dialogs/Dialogs", "ScenarioWin");
		// The win dialog uses the region-invaded caption key.
		instance._caption.Text = LangLibrary.GetText("RewardDialog.RegionInvadedCaption").ToUpper();
		instance._text.Text= LangLibrary.GetText("Scenario.Win");

		return instance;
	}

	public static RewardDialog CreateScenarioDefeat(DialogHandler onClose = null)
	{
		RewardDialog instance = (new GameObject("RewardDialog")).AddComponent<RewardDialog>();
		instance.Load(onClose);
		
		instance._sprite.Load("Atlases/Dialogs/Dialogs", "BattleLost");
		// The defeat icon is shifted 160 units down from where Load placed it.
		instance._sprite.transform.Translate(0f, -160f, 0f);
		instance._caption.Text = LangLibrary.GetText("Battle.LooseTitle").ToUpper();
		instance._text.Text= LangLibrary.GetText("Scenario.Loose");
		instance._button.Text = LangLibrary.GetText("Revolution.Result");

		// With this false, AnimateIn never spawns confetti, so _confetti stays null and the later
		// translate and OnDestroy both skip it.
		instance._playConfetti = false;

		return instance;
	}
	
	public void Load(DialogHandler onClose = null)
	{
		base.Load();
		
		Layer = Layers.Dialog1;
		
		// _size is set before any child is placed, because every position and size below is
		// derived from 520 by 620.
		_size = new Vector2(520f, 620f);
		
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();		
		_back.transform.parent = transform;
		_back.gameObject.layer = Layers.Dialog1;
		_back.Load("Atlases/Dialogs/Dialogs", "RedBack");
		_back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		_back.Size = new Vector2(_size.x, _size.y);
		
		_button = new GameObject("button").AddComponent<DialogButton>();
		_button.transform.parent = transform;
		_button.gameObject.layer = Layers.Dialog1;
		_button.Load(LangLibrary.GetText("RewardDialog.TakeReward"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
		
		_button.OnPressed += (object sender, EventArgs e) => OnCloseHandler(DefaultCloseAnswer);
		// The button's y is (-620 + button height) * 0.5 + 40, so an 80-unit button sits at -230,
		// 40 units above the bottom edge.
		_button.transform.localPosition = new Vector3(0, (-_size.y + _button.Size.y) * 0.5f + 20f + 20f, -0.2f);
		
		_sprite = new GameObject("icon").AddComponent<KSprite>();
		_sprite.transform.parent = transform;
		// The icon's y is 310 - 100 = 210, near the top of the dialog.
		_sprite.transform.localPosition = new Vector3(0, _size.y * 0.5f - 100f, -0.2f);
		_sprite.gameObject.layer = Layers.Dialog1;
		
		_caption = new GameObject("caption").AddComponent<KText>();
		_caption.gameObject.layer = Layers.Dialog1;
		_caption.transform.parent = transform;
		_caption.transform.localPosition = new Vector3(0f, 0f, -4f);
		_caption.FontPath = "Fonts/Rodchenko";
		_caption.FontSize = 40;
		_caption.Color = Color.white;

		_text = new GameObject("text").AddComponent<KText>();
		_text.gameObject.layer = Layers.Dialog1;
		_text.transform.parent = transform;
		_text.transform.localPosition = new Vector3(0f, -95f, -2f);
		_text.FontPath = "Fonts/MyriadPro";
		_text.FontSize = 26;
		_text.Color = Color.white;
		// Body text wraps at 80% of the width, which is 416 units.
		_text.MaxWidth = _size.x * 0.8f;
		
		// The caller's handler is added last, after the button's close call is wired to
		// OnCloseHandler.
		if (onClose != null)
			OnCloseHandler += onClose;
	}
	
	public override void AnimateIn()
	{
		// The background eases to full scale over 0.7 seconds, and only then is the confetti
		// created at the icon's position, 3 units back on z.
		_back.RunAction(new ActionSequence(
			new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.7f, Axes.All)),
			new ActionCallFunc(fu =>
			{
				if (!_playConfetti) return;
				
				_confetti = Instantiate(Resources.Load<GameObject>("Particles/Confetti"));
				_confetti.transform.position = _sprite.transform.position + new Vector3(0, 0, 3f);
				_confetti.SetLayer(Layers.Dialog1);
			}),
			new ActionDelay(0.5f),
			new ActionCallFunc(fu =>
			{
				// A null check is needed because the callback before it may have returned without
				// spawning confetti.
				if (_confetti != null)
					_confetti.transform.Translate(0f, 0f, -25f);
			})
		));

		// The background sequence is queued before base.AnimateIn runs.
		base.AnimateIn();
	}
	
	protected override void OnDestroy()
	{
		if (_confetti != null)
			_confetti.SetLayer(0);

		base.OnDestroy();
	}
}
