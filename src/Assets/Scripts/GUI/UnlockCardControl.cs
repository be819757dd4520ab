/*
 * Builds a dialog page that offers to unlock one faction card and reports the player's choice
 * through ClosePressed. Load(faction) builds a background holding a close button, a spinning ray
 * burst with the card in front of it, a caption and two purchase buttons, then adds a banner below
 * the background. The close button and the back button report Cancel, both purchase buttons report
 * Positive, and the banner reports Negative. The page acts on none of these results itself, so its
 * owner decides what each one means.
 */
using UnityEngine;
using Alpha;
using System;

public class UnlockCardControl : DialogPage
{
	/// <summary>
	/// Parent of the close button, rays, card, caption and purchase buttons; its size of 532 by 660
	/// also becomes this page's _size.
	/// </summary>
	private KSprite _back;
	private KSpriteButton _close;
	private RadialRaysMesh _rays;
	private CardView _card;
	private DialogButton _coinsButton;
	private DialogButton _moneyButton;
	private KSlicedButtonEx _moreCards;

	/// <summary>
	/// Receives Cancel, Positive or Negative; each caller checks for null, so presses on a page
	/// with no subscriber are ignored.
	/// </summary>
	public System.Action<DialogResult> ClosePressed;

	/// <summary>
	/// Throws so that the page can only be built through Load(Faction), which needs the faction to
	/// build the card.
	/// </summary>
	public override void Load ()
	{
		throw new Exception("This MonoBehaviour does not support calling Load method without parameters");
	}

	public void Load (Faction faction)
	{
		base.Load ();

		_back = new GameObject ("Background").AddComponent<KSlicedSprite> ();
		_back.Layer = Dialog.LAYER;
		_back.Load ("Atlases/Dialogs/Dialogs", "RedBack");
		_back.transform.parent = transform;
		_back.transform.localPosition = Vector3.zero;
		_back.Size = _size = new Vector2 (532, 660);

		_close = new GameObject ("CloseButton").AddComponent<KSpriteButton> ();
		_close.transform.parent = _back.transform;
		_close.Layer = Dialog.LAYER;
		_close.NormalColor = Color.black;
		_close.PressedColor = Color.white;
		_close.CollectionPath = "Atlases/Gameplay/Gameplay";
		_close.NormalSpritePath = "CloseButton";
		_close.Load ();
		// Puts the button inside the top-right corner: with a 532 by 660 background, x is 266
		// minus the button width and y is 330 - 5 minus the button height; z -0.2 draws it in
		// front of the background.
		_close.transform.localPosition = new Vector3 (_size.x * 0.5f - _close.Size.x, _size.y * 0.5f - 5f - _close.Size.y, -0.2f);
		_close.OnPressed += ((sender, e) => {
			if (ClosePressed != null) {
				ClosePressed(DialogResult.Cancel);
			};
		});

		_rays = RadialRaysMesh.Create ();
		_rays.gameObject.layer = Dialog.LAYER;
		_rays.transform.parent = _back.transform;
		_rays.transform.localPosition = new Vector3(0, 90, -0.1f);
		// Half the background width, so each ray is 266 units long.
		_rays.RayLenght = _size.x * 0.5f;
		_rays.GradientShift = 0.35f;
		_rays.Color = Color.yellow;
		_rays.Load ();
		// Turns -90 degrees every 2.5 seconds without end, so one full turn takes 10 seconds.
		_rays.RunAction (new ActionRepeatForever (new ActionRotateBy (new Vector3 (0, 0, -90), 2.5f)));

		_card = new GameObject ("card").AddComponent<CardView> ();
		_card.Layer = Dialog.LAYER;
		_card.Load (faction, true);
		_card.transform.parent = _back.transform;
		// Centers the card on the rays and 0.1 further toward negative z so it draws over them.
		_card.transform.localPosition = Help.Translate(_rays.transform.localPosition, 0, 0, -0.1f);	

		KText text = new GameObject ("captionText").AddComponent<KText> ();
		text.gameObject.layer = Dialog.LAYER;
		text.transform.parent = _back.transform;
		text.transform.localPosition = new Vector3(0, -60, -0.2f);
		text.FontPath = "Fonts/Rodchenko";
		text.FontSize = 30;
		text.Color = Color.white;
		text.Text = LangLibrary.GetText ("UnlockCardDialog.Text");

		_moneyButton = new GameObject ("UnlockForMoney").AddComponent<DialogButton> ();
		_moneyButton.Layer = Dialog.LAYER;
		_moneyButton.transform.parent = _back.transform;
		_moneyButton.transform.localPosition = new Vector3(0, -260, -0.2f);
		_moneyButton.Load (string.Empty, DialogButton.Resource.Money, GameConst.CARD_UNLOCK_MONEY_COST);
		// Both purchase buttons report Positive, so a subscriber cannot tell from the result which
		// resource was chosen.
		_moneyButton.OnPressed += (sender, e) => {
			if (ClosePressed != null)
			{
				ClosePressed(DialogResult.Positive);
			}
			// The jingle plays after ClosePressed returns, whatever the subscriber did.
			SoundManager.Instance.PlaySfx("Audio/SFX/one_card_jingle", false);
		};

		_coinsButton = new GameObject ("UnlockForStars").AddComponent<DialogButton> ();
		_coinsButton.Layer = Dialog.LAYER;
		_coinsButton.transform.parent = _back.transform;
		_coinsButton.transform.localPosition = new Vector3(0, -170, -0.2f);
		_coinsButton.Load (LangLibrary.GetText ("UnlockCardDialog.Unlock"), DialogButton.Resource.Stars, GameConst.CARD_UNLOCK_STARS_COST);
		_coinsButton.OnPressed += (sender, e) => {
			if (ClosePressed != null)
			{
				ClosePressed(DialogResult.Positive);
			}
			SoundManager.Instance.PlaySfx("Audio/SFX/one_card_jingle", false);
		};

		// resize to required width
		_coinsButton.Size = _moneyButton.Size;

		CreateMoreCardsButton ();
	}

	void CreateMoreCardsButton ()
	{
		// The banner is parented to this page rather than to the background, so this 90-unit
		// upward shift does not move it.
		_back.transform.localPosition = new Vector3 (0, 90);
		_moreCards = new GameObject ("moreCards").AddComponent<KSlicedButtonEx> ();
		_moreCards.Layer = Dialog.LAYER;
		_moreCards.transform.parent = this.transform;
		// Centres the banner 340 units below the page origin, which is half the background height
		// of 330 plus 10.
		_moreCards.transform.localPosition = new Vector3 (0, -_back.Size.y * 0.5f - 10, -0.05f);
		_moreCards.CollectionPath = "Atlases/Dialogs/Dialogs";
		_moreCards.NormalSpritePath = "moreCardsBanner";
		_moreCards.FontPath = "Fonts/Rodchenko";
		_moreCards.Text = LangLibrary.GetText ("Cards.GetMore");
		_moreCards.TextColor = Palette.AlmostBlack;
		_moreCards.FontSize = 42;
		_moreCards.Load ();
		// Moves the banner label 75 units down inside the banner.
		_moreCards.Label.transform.Translate (0, -75, 0);
		_moreCards.BorderTop = 0.98f;
		_moreCards.BorderBottom = 0.0f;
		_moreCards.Size = new Vector2 (557, 230);
		_moreCards.OnPressed += (sender, e) => {
			if (ClosePressed != null) {
				ClosePressed(DialogResult.Negative);
			};
		};
	}

	/// <summary>
	/// Left empty: the owning dialog places and animates this page.
	/// </summary>
	protected internal override void Show (bool animate = true)
	{

	}

	public CardView CardView
	{
		get { return _card; }
	}

	#region implemented abstract members of DialogPage

	/// <summary>
	/// The hardware back button gives the same Cancel result as the close button.
	/// </summary>
	protected internal override void OnBackButtonPressed ()
	{
		if (ClosePressed != null) {
			ClosePressed (DialogResult.Cancel);
		}
	}

	#endregion
}
